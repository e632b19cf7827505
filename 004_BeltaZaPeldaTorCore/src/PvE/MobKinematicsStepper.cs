using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Pure, stateless physics stepper executing deterministic Newtonian motion steps for NPC drones.
/// Calculates exact velocity deltas and rotational steps to match physical MobFlightProfile constraints.
/// </summary>
public static class MobKinematicsStepper
{
    /// <summary>
    /// Steps mob kinematics forward by one physics tick (dt),
    /// applying acceleration limits, velocity caps, and angular rotation limiters.
    /// </summary>
    public static void StepKinematics(
        in MobFlightProfile profile,
        Vector3 currentPos,
        Quaternion currentRot,
        Vector3 currentVel,
        Vector3 desiredVel,
        Vector3 desiredFacingDir,
        float dt,
        out Vector3 newPos,
        out Quaternion newRot,
        out Vector3 newVel)
    {
        // Velocity is stepped before position so that the position update uses this tick's limited
        // velocity. For example, at 100 m/s with dt 0.02 the mob moves 2 m.
        newVel = StepLinearVelocity(profile, currentVel, desiredVel, dt);
        // Orientation is stepped on its own and does not steer the velocity. A mob can therefore
        // be moving in a different direction from where it faces.
        newRot = StepOrientation(profile, currentRot, desiredFacingDir, dt);
        // This is explicit Euler integration using the new velocity. A larger dt gives
        // proportionally larger jumps, with no check against collision.
        newPos = currentPos + newVel * dt;
    }

    /// <summary>
    /// Steps linear velocity components towards desired velocity subject to profile speed caps and acceleration limits.
    /// </summary>
    private static Vector3 StepLinearVelocity(
        in MobFlightProfile profile,
        Vector3 currentVel,
        Vector3 desiredVel,
        float dt)
    {
        // Stationary profiles such as the flak turret have a max speed of 0, so they are pinned to
        // zero velocity whatever velocity was requested.
        if (profile.MaxSpeedMps <= 0f)
        {
            return Vector3.Zero;
        }

        // 1. Clamp desired velocity magnitude to absolute maximum speed
        float desiredMag = desiredVel.Length();
        // The 0.001 guard keeps the division away from a near-zero length. Example: a desired 350
        // m/s on a 175 m/s cap is scaled by 0.5.
        Vector3 clampedDesiredVel = (desiredMag > profile.MaxSpeedMps && desiredMag > 0.001f)
            ? desiredVel * (profile.MaxSpeedMps / desiredMag)
            : desiredVel;

        // 2. Calculate required acceleration delta to match clamped target
        var deltaVel = clampedDesiredVel - currentVel;
        float deltaMag = deltaVel.Length();

        // When the velocity is already within about 1 mm/s of the target, it snaps to the target.
        // This avoids endless tiny steps.
        if (deltaMag <= 0.001f)
        {
            return clampedDesiredVel;
        }

        // 3. Select appropriate rate limit (acceleration vs deceleration) based on alignment
        float dot = Vector3.Dot(deltaVel, currentVel);
        // If the change points with the current motion, the acceleration limit applies; otherwise
        // the usually higher deceleration limit applies. A mob starting from rest (dot = 0) counts
        // as accelerating.
        float rateLimit = dot >= 0f
            ? profile.LinearAccelerationMps2
            : profile.LinearDecelerationMps2;

        // Example: 80 m/s² at dt 0.02 allows a change of 1.6 m/s this tick.
        float maxAllowedDelta = rateLimit * dt;

        // 4. Integrate velocity limited by maximum change allowed this step
        if (deltaMag > maxAllowedDelta)
        {
            // The change is limited along the direction of the delta itself, not per axis, so the
            // path toward the target velocity stays straight.
            return currentVel + (deltaVel * (maxAllowedDelta / deltaMag));
        }

        return clampedDesiredVel;
    }

    /// <summary>
    /// Steps orientation rotation towards target facing vector using spherical linear interpolation (Slerp)
    /// clamped by maximum turn rate (radians per second).
    /// </summary>
    private static Quaternion StepOrientation(
        in MobFlightProfile profile,
        Quaternion currentRot,
        Vector3 desiredFacingDir,
        float dt)
    {
        // A near-zero facing request, or a profile with no turn rate, keeps the current rotation.
        // This also prevents normalizing a zero vector.
        if (desiredFacingDir.LengthSquared() < 0.001f || profile.MaxTurnRateRadPerSec <= 0f)
        {
            return currentRot;
        }

        var normalizedTarget = Vector3.Normalize(desiredFacingDir);
        
        // Current forward vector (-Z is standard forward in our right-handed coordinate system)
        var currentForward = Vector3.Transform(-Vector3.UnitZ, currentRot);
        
        // The dot product is clamped because float error can push it slightly past ±1, which would
        // make Acos return NaN.
        float dot = Math.Clamp(Vector3.Dot(currentForward, normalizedTarget), -1f, 1f);
        float angleRad = MathF.Acos(dot);

        var targetRot = CreateLookRotation(normalizedTarget);

        float maxStepRad = profile.MaxTurnRateRadPerSec * dt;

        // Example: at 2.4 rad/s and dt 0.02 the turn is limited to 0.048 rad per tick. A 0.48 rad
        // error takes about 10 ticks to close.
        if (angleRad > maxStepRad && angleRad > 0.001f)
        {
            // Slerp's t is a fraction of the quaternion arc, which matches the forward-vector
            // angle only when both rotations share the same roll. Because of that, the actual turn
            // per tick is approximate.
            float t = maxStepRad / angleRad;
            var stepped = Quaternion.Slerp(currentRot, targetRot, t);
            return Quaternion.Normalize(stepped);
        }

        // Within the step limit, the rotation snaps directly to the look rotation, which also
        // resets roll to the up-vector convention.
        return targetRot;
    }

    /// <summary>
    /// Creates an orientation quaternion representing a look-at direction target.
    /// </summary>
    public static Quaternion CreateLookRotation(Vector3 forward)
    {
        // The input must be non-zero. A zero vector normalizes to NaN and would propagate into the
        // resulting quaternion.
        var f = Vector3.Normalize(forward);
        
        // Use Z as up vector fallback if direction is nearly parallel to Y
        Vector3 upVector = MathF.Abs(f.Y) > 0.95f ? Vector3.UnitZ : Vector3.UnitY;

        // When the direction is nearly vertical, crossing it with Y would give a near-zero right
        // vector. Z is used as the up vector above |Y| 0.95 (about 72°) to keep the cross product
        // well defined.
        var right = Vector3.Normalize(Vector3.Cross(upVector, -f));
        var newUp = Vector3.Cross(-f, right);

        // The rows are right, up and back (+Z = -forward), so that transforming -UnitZ by the
        // result gives the forward vector.
        var rotationMatrix = new Matrix4x4(
            right.X, right.Y, right.Z, 0f,
            newUp.X, newUp.Y, newUp.Z, 0f,
            -f.X, -f.Y, -f.Z, 0f,
            0f, 0f, 0f, 1f);

        return Quaternion.CreateFromRotationMatrix(rotationMatrix);
    }
}
