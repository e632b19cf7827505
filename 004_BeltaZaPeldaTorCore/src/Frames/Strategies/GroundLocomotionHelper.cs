/*
 * Provides the two ground-mode steps of the hybrid strategy. The descent runs the normal flight
 * step, then forces the frame downward at a fixed rate without passing the ground height. The taxi
 * replaces flight physics with yaw-only heading integration, energy drain or regeneration, and
 * horizontal velocity moved toward a throttle-derived target, with height locked to the sensed
 * ground. The taxi's heading and first-grounded flag belong to the caller and are passed by
 * reference.
 */
namespace BeltaZa.PeldaTor.Core.Frames.Strategies;

using System;
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Simulation;

/// <summary>Pure static helper library containing reusable deterministic ground motion math.</summary>
public static class GroundLocomotionHelper
{
    public const float DefaultGroundModeDescentRateMetersPerSec = 16f;

    /// <summary>Computes a linear aerial descent toward the ground, never dropping below the ground height.</summary>
    public static FlightKinematics StepGroundModeDescent(
        DeterministicFlightStepper aerialStepper,
        in FlightKinematics currentState,
        in FlightInput sanitizedInput,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        float descentRateMetersPerSec = DefaultGroundModeDescentRateMetersPerSec)
    {
        // A null stepper throws before any state is advanced.
        ArgumentNullException.ThrowIfNull(aerialStepper);

        FlightKinematics state = aerialStepper.AdvanceKinematics(in currentState, in sanitizedInput, fixedDeltaTimeSeconds);

        // Height is lowered from the stepped result, not the incoming state, and floored at ground
        // height. With a rate of 16, a 0.02 s tick and ground at 10 m, a stepped height of 10.2
        // becomes max(10, 9.88) = 10.
        float clampedY = MathF.Max(
            groundContact.GroundHeightMeters,
            state.Position.Y - (descentRateMetersPerSec * fixedDeltaTimeSeconds));

        // Vertical speed is capped at minus the rate, so a climbing +5 becomes -16 while a faster
        // fall is kept. X and Z come straight from the flight step.
        var clampedVelocity = new Vector3(
            state.LinearVelocity.X,
            MathF.Min(state.LinearVelocity.Y, -descentRateMetersPerSec),
            state.LinearVelocity.Z);

        return state with
        {
            Position = new Vector3(state.Position.X, clampedY, state.Position.Z),
            LinearVelocity = clampedVelocity
        };
    }

    /// <summary>Deterministically advances ground tread motion on the horizontal plane at the sensed ground height.</summary>
    public static FlightKinematics StepGroundTaxi(
        in FlightHullProfile profile,
        ref float groundHeadingYawRad,
        ref bool wasGroundedPreviousTick,
        in FlightKinematics currentState,
        in FlightInput sanitizedInput,
        in GroundContactSample groundContact,
        float maxReverseSpeedMetersPerSec,
        float fixedDeltaTimeSeconds)
    {

        // Seed heading from airship forward projection upon entering ground transition
        if (!wasGroundedPreviousTick)
        {
            // The heading is seeded only on the first grounded tick. A forward of (0, 0, -1) gives
            // Atan2(0, 1) = 0, matching the -Z body forward used below. A forward that is nearly
            // vertical falls back to yaw 0.
            var flatForward = new Vector3(currentState.Forward.X, 0f, currentState.Forward.Z);
            groundHeadingYawRad = flatForward.LengthSquared() > 1e-6f
                ? MathF.Atan2(-flatForward.X, -flatForward.Z)
                : 0f;

            wasGroundedPreviousTick = true;
        }

        // Combine steering ring and yaw override into a bounded turn intent
        float rawTurnIntent = DeterministicMath.ClampSymmetricUnit((-sanitizedInput.SteeringRingOffset.X) + sanitizedInput.YawOverrideAxis);
        float yawRateCmdRadPerSec = rawTurnIntent * profile.MaxYawRateRadPerSec;

        // Wrap Euler heading to bounded [-PI, PI] range to preserve float-precision determinism over extended sessions
        groundHeadingYawRad = MathF.IEEERemainder(groundHeadingYawRad + (yawRateCmdRadPerSec * fixedDeltaTimeSeconds), MathF.PI * 2f);
        // The orientation is yaw only, so any pitch or roll carried in from flight is dropped on
        // the first taxi tick.
        var nextOrientation = Quaternion.Normalize(Quaternion.CreateFromYawPitchRoll(groundHeadingYawRad, 0f, 0f));

        // Ground energy recovery pipeline
        float nextEnergy = currentState.SpecificEnergy;
        // Boosting requires the afterburner, no air brake, non-negative throttle and energy above
        // 1e-6. Otherwise energy regenerates up to the hull maximum, so holding the afterburner
        // with empty energy regenerates instead of draining.
        bool canBoostOnGround = sanitizedInput.IsAfterburnerActive &&
                                !sanitizedInput.IsAirBrakeActive &&
                                sanitizedInput.ThrottleAxis >= 0f &&
                                nextEnergy > 1e-6f;

        nextEnergy = canBoostOnGround
            ? MathF.Max(0f, nextEnergy - (profile.AfterburnerDrainPerSec * fixedDeltaTimeSeconds))
            : MathF.Min(profile.MaxSpecificEnergy, nextEnergy + (profile.SpecificEnergyRegenPerSec * fixedDeltaTimeSeconds));

        // Throttle & linear taxi velocity computation (flat XZ plane only)
        float targetGroundSpeed = ComputeTargetGroundSpeed(
            in profile,
            in sanitizedInput,
            maxReverseSpeedMetersPerSec,
            canBoostOnGround);

        // Reverse throttle gives a negative target speed, so the target velocity points opposite
        // the body forward.
        var taxiBodyForward = Vector3.Transform(-Vector3.UnitZ, nextOrientation);
        var targetHorizontalVelocity = taxiBodyForward * targetGroundSpeed;

        // The air brake swaps in the braking deceleration. The step passed to MoveTowards is that
        // rate times the tick, and the incoming vertical velocity is discarded.
        float linearAccel = sanitizedInput.IsAirBrakeActive ? profile.BrakingDecelerationMetersPerSecSq : profile.LinearAccelerationMetersPerSecSq;
        var nextHorizontalVelocity = DeterministicMath.MoveTowards(
            new Vector3(currentState.LinearVelocity.X, 0f, currentState.LinearVelocity.Z),
            targetHorizontalVelocity,
            linearAccel * fixedDeltaTimeSeconds);

        // Pointwise glued ground height lock
        var nextPosition = new Vector3(
            currentState.Position.X + (nextHorizontalVelocity.X * fixedDeltaTimeSeconds),
            groundContact.GroundHeightMeters,
            currentState.Position.Z + (nextHorizontalVelocity.Z * fixedDeltaTimeSeconds));

        // The tick advances by one, and angular velocity reports the commanded yaw rate about Y
        // only.
        return new FlightKinematics(
            Tick: currentState.Tick + 1u,
            Position: nextPosition,
            Orientation: nextOrientation,
            LinearVelocity: nextHorizontalVelocity,
            AngularVelocity: new Vector3(0f, yawRateCmdRadPerSec, 0f),
            SpecificEnergy: nextEnergy);
    }

    private static float ComputeTargetGroundSpeed(
        in FlightHullProfile profile,
        in FlightInput sanitizedInput,
        float maxReverseSpeedMetersPerSec,
        bool canBoost)
    {
        // Reverse throttle is checked before the air brake. With the strategy's 28 m/s, throttle
        // -0.5 targets -14 m/s even while braking. Boost then targets afterburner speed regardless
        // of throttle, and otherwise throttle scales cruise speed.
        if (sanitizedInput.ThrottleAxis < 0f)
        {
            return sanitizedInput.ThrottleAxis * maxReverseSpeedMetersPerSec;
        }

        if (sanitizedInput.IsAirBrakeActive)
        {
            return 0f;
        }

        if (canBoost)
        {
            return profile.AfterburnerSpeedMetersPerSec;
        }

        return sanitizedInput.ThrottleAxis * profile.CruiseSpeedMetersPerSec;
    }
}
