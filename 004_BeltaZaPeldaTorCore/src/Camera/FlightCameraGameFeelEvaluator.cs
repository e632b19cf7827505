using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Camera;

/// <summary>
/// Pure mathematical evaluator computing zero-allocation cinematic camera effects.
/// Respects determinism by taking the exact fixed-step tick delta time and pure physics state as parameters.
/// </summary>
public static class FlightCameraGameFeelEvaluator
{
    private const float StandardGravity = 9.80665f;

    /// <summary>
    /// Main update evaluator. Advances the immutable view state to its successor with zero GC allocations.
    /// </summary>
    public static FlightCameraEffectsState Advance(
        in FlightCameraEffectsConfig config,
        in FlightCameraEffectsState currentState,
        Vector3 currentVelocity,
        bool isBoosting,
        float deltaTimeSeconds)
    {
        // Speed is the full velocity magnitude, so any direction of travel counts toward FOV and
        // speed lines.
        float speedMps = currentVelocity.Length();

        // 1. Compute FOV Kick target & apply damping
        float nextFov = ComputeFovKick(
            in config,
            currentState.CurrentFovDegrees,
            speedMps,
            isBoosting,
            deltaTimeSeconds);

        // 2. Compute Speed Lines target & apply damping
        float nextSpeedLines = ComputeSpeedLinesIntensity(
            in config,
            currentState.SpeedLinesIntensity,
            speedMps,
            isBoosting,
            deltaTimeSeconds);

        // 3. Compute High-G Rumble target & apply damping
        float nextRumble = ComputeHighGRumbleIntensity(
            in config,
            currentState.HighGRumbleIntensity,
            currentVelocity,
            currentState.PreviousVelocity,
            isBoosting,
            deltaTimeSeconds);

        // 4. Decay near-miss shudder
        float nextNearMissEnergy = currentState.NearMissShudderEnergy > 0.001f
            ? currentState.NearMissShudderEnergy * MathF.Exp(-config.NearMissDecaySpeed * deltaTimeSeconds)
            : 0.0f;

        // 5. Advance elapsed once and evaluate the bounded shake displacements.
        float nextElapsed = currentState.ElapsedSeconds + deltaTimeSeconds;
        // Shakes use the already advanced elapsed time and this tick's rumble and decayed energy,
        // so the offsets match the returned state.
        ComputeShakes(
            in config,
            nextRumble,
            nextNearMissEnergy,
            currentState.NearMissDirection,
            nextElapsed,
            out Vector3 nextPos,
            out Quaternion nextRot);

        // Current velocity is stored as PreviousVelocity so the next tick's rumble can derive
        // acceleration from the difference.
        return new FlightCameraEffectsState(
            nextFov,
            nextSpeedLines,
            nextRumble,
            nextNearMissEnergy,
            nextPos,
            nextRot,
            currentState.NearMissDirection,
            currentVelocity,
            nextElapsed);
    }

    /// <summary>
    /// Computes target FOV based on speed/boost state, with exponential damping.
    /// </summary>
    public static float ComputeFovKick(
        in FlightCameraEffectsConfig config,
        float currentFov,
        float speedMps,
        bool isBoosting,
        float dt)
    {
        // When cruise is not below max speed, the division would be by zero or negative, so
        // normalized speed is held at 0.
        float cruiseSpeedMps = config.CruiseSpeedThresholdMps;
        float normalizedSpeed = cruiseSpeedMps < config.MaxSpeedMps
            ? Math.Clamp((speedMps - cruiseSpeedMps) / (config.MaxSpeedMps - cruiseSpeedMps), 0.0f, 1.0f)
            : 0.0f;

        // Boosting targets the maximum FOV expansion. Cruise scales smoothly.
        float boostFactor = isBoosting ? 1.0f : 0.0f;
        // Boost forces full expansion; otherwise speed scales it, e.g. base 70, max 90 at half
        // normalized speed targets 80.
        float targetFov = config.BaseFovDegrees + (config.MaxBoostFovDegrees - config.BaseFovDegrees) 
            * MathF.Max(boostFactor, normalizedSpeed);

        // Frame-rate independent smoothing: alpha = 1 - e^(-k*dt), so two half steps land where
        // one full step does; dt of 0 leaves the FOV unchanged.
        float alpha = 1.0f - MathF.Exp(-config.FovKickDampingSpeed * dt);
        return currentFov + (targetFov - currentFov) * alpha;
    }

    /// <summary>
    /// Computes target Speed Line intensity based on velocity magnitude.
    /// </summary>
    public static float ComputeSpeedLinesIntensity(
        in FlightCameraEffectsConfig config,
        float currentIntensity,
        float speedMps,
        bool isBoosting,
        float dt)
    {
        float cruiseSpeedMps = config.CruiseSpeedThresholdMps;
        float normalizedSpeed = cruiseSpeedMps < config.MaxSpeedMps
            ? Math.Clamp((speedMps - cruiseSpeedMps) / (config.MaxSpeedMps - cruiseSpeedMps), 0.0f, 1.0f)
            : 0.0f;

        // Below cruise speed the lines target 0; boosting always targets full intensity regardless
        // of speed.
        float targetIntensity = isBoosting ? 1.0f : (speedMps > cruiseSpeedMps ? normalizedSpeed : 0.0f);
        float alpha = 1.0f - MathF.Exp(-config.SpeedLinesDampingSpeed * dt);
        return currentIntensity + (targetIntensity - currentIntensity) * alpha;
    }

    /// <summary>
    /// Computes target High-G Rumble intensity by summing lateral acceleration turn stress and base boost rumble.
    /// </summary>
    public static float ComputeHighGRumbleIntensity(
        in FlightCameraEffectsConfig config,
        float currentRumble,
        Vector3 currentVelocity,
        Vector3 previousVelocity,
        bool isBoosting,
        float dt)
    {
        // Compute lateral acceleration turn stress in G units
        float turnStressG = 0.0f;
        // A near-zero dt is skipped so the velocity difference is not divided into a huge spurious
        // acceleration.
        if (dt > 0.0001f)
        {
            Vector3 accel = (currentVelocity - previousVelocity) / dt;
            float currentSpeedSq = currentVelocity.LengthSquared();
            // Below 1 m/s the heading is too unreliable to normalize, so turn stress stays 0.
            if (currentSpeedSq > 1.0f)
            {
                Vector3 headingDir = Vector3.Normalize(currentVelocity);
                float tangentialComponent = Vector3.Dot(accel, headingDir);
                // Removing the along-heading part leaves only sideways acceleration, so
                // straight-line thrust or braking adds no turn rumble.
                Vector3 lateralAccel = accel - (tangentialComponent * headingDir);
                // Converted to G, e.g. 19.6 m/s² sideways gives about 2 G.
                turnStressG = lateralAccel.Length() / StandardGravity;
            }
        }

        // Contribution from turning
        float turnContribution = config.MaxTurnGForce > config.MinTurnGForce
            ? Math.Clamp((turnStressG - config.MinTurnGForce) / (config.MaxTurnGForce - config.MinTurnGForce), 0.0f, 1.0f)
            : 0.0f;

        // Base boosting rumble contribution
        float boostContribution = isBoosting ? config.BoostRumbleIntensity : 0.0f;

        // Combine and clamp 0..1
        float targetRumble = Math.Clamp(turnContribution + boostContribution, 0.0f, 1.0f);

        float alpha = 1.0f - MathF.Exp(-config.RumbleDampingSpeed * dt);
        return currentRumble + (targetRumble - currentRumble) * alpha;
    }

    /// <summary>
    /// Computes procedural sum-of-sines drift displacement and rotation offsets.
    /// Evaluates strictly using the tick-stepped elapsed seconds to keep replays deterministic.
    /// </summary>
    public static void ComputeShakes(
        in FlightCameraEffectsConfig config,
        float rumbleIntensity,
        float nearMissEnergy,
        Vector3 nearMissDir,
        float elapsedSeconds,
        out Vector3 positionOffset,
        out Quaternion rotationOffset)
    {
        float t = elapsedSeconds;

        // Rumble drift (high-frequency)
        float px = (MathF.Sin(t * 33.7f) * 0.6f + MathF.Sin(t * 58.3f) * 0.4f) * config.MaxRumblePositionOffsetMeters * rumbleIntensity;
        // Weights in each axis sum to 1, so the drift stays within the configured maximum offset
        // times rumble intensity.
        float py = (MathF.Cos(t * 47.1f) * 0.6f + MathF.Sin(t * 66.4f) * 0.4f) * config.MaxRumblePositionOffsetMeters * rumbleIntensity;
        float pz = (MathF.Sin(t * 29.3f) * 0.7f + MathF.Cos(t * 47.2f) * 0.3f) * config.MaxRumblePositionOffsetMeters * rumbleIntensity;

        // Yaw, pitch and roll use distinct frequencies so the rotation shake does not move in
        // lockstep.
        float ry = MathF.Sin(t * 31.1f) * config.MaxRumbleRotationOffsetRad * rumbleIntensity;
        float rp = MathF.Cos(t * 41.3f) * config.MaxRumbleRotationOffsetRad * rumbleIntensity;
        float rr = MathF.Sin(t * 53.7f) * config.MaxRumbleRotationOffsetRad * rumbleIntensity;

        // Near-miss directional shudder
        if (nearMissEnergy > 0.001f)
        {
            // Energy below the same 0.001 threshold used by the decay is treated as finished, so
            // no shudder is added.
            float shudderOsc = MathF.Sin(t * 75.4f) * nearMissEnergy;
            Vector3 shudderOffset = nearMissDir * (shudderOsc * config.MaxNearMissShudderMeters);
            px += shudderOffset.X;
            py += shudderOffset.Y;
            pz += shudderOffset.Z;

            // Rotation shudder is along the near-miss direction as well
            rp += nearMissDir.Y * (shudderOsc * 0.02f);
            // A vertical flyby pitches the camera and a sideways one yaws it; roll is left to the
            // rumble only.
            ry += nearMissDir.X * (shudderOsc * 0.02f);
        }

        positionOffset = new Vector3(px, py, pz);
        // CreateFromYawPitchRoll takes yaw, pitch, roll in that order, matching ry, rp, rr.
        rotationOffset = Quaternion.CreateFromYawPitchRoll(ry, rp, rr);
    }

    /// <summary>
    /// Adds a transient near-miss shudder energy burst in the flyby direction, scaled by proximity.
    /// </summary>
    public static FlightCameraEffectsState InjectNearMiss(
        in FlightCameraEffectsState state,
        in FlightCameraEffectsConfig config,
        Vector3 flybyDirection,
        float proximityMeters)
    {
        // Proximity at the hit radius gives full energy and at the trigger radius falls to the
        // 0.15 floor, e.g. hit 5, trigger 25, proximity 15 gives 0.5.
        float harmlessRangeDiff = config.NearMissTriggerRadiusMeters - config.NearMissHitRadiusMeters;
        float coefficient = harmlessRangeDiff > 0.001f
            ? Math.Clamp(1.0f - (proximityMeters - config.NearMissHitRadiusMeters) / harmlessRangeDiff, 0.15f, 1.0f)
            : 1.0f;

        // A near-zero direction cannot be normalized, so the shudder falls back to straight up.
        Vector3 normalizedDir = flybyDirection.LengthSquared() > 0.001f
            ? Vector3.Normalize(flybyDirection)
            : Vector3.UnitY;

        // Max rather than sum, so repeated near misses never push energy above 1, while the newest
        // direction always wins.
        return state with
        {
            NearMissShudderEnergy = MathF.Max(state.NearMissShudderEnergy, coefficient),
            NearMissDirection = normalizedDir
        };
    }
}
