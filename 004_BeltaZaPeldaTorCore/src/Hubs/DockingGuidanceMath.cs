using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Provides zero-allocation, headless vector interpolation and guidance calculations
/// for transitioning between flight zones and station landing pads.
/// </summary>
public static class DockingGuidanceMath
{
    /// <summary>
    /// This acceleration is in metres per second squared and caps the velocity change per tick; at
    /// dt 0.02 that is 4.4 m/s.
    /// </summary>
    private const float DefaultTractorAcceleration = 220.0f;
    /// <summary>
    /// Within this distance the ship snaps onto the target with zero velocity.
    /// </summary>
    private const float LandingToleranceMeters = 18.0f;

    /// <summary>
    /// Computes next position and velocity for gravity-tug magnetic tractor beam capture/landing.
    /// </summary>
    public static void StepTractorGuidance(
        Vector3 currentPos,
        Vector3 currentVel,
        Vector3 targetPadPos,
        float dt,
        float maxApproachSpeed,
        out Vector3 newPos,
        out Vector3 newVel,
        out bool reachedPad)
    {
        var toTarget = targetPadPos - currentPos;
        float distance = toTarget.Length();

        // Snapping here ends the approach exactly on target, instead of oscillating around it.
        if (distance <= LandingToleranceMeters)
        {
            newPos = targetPadPos;
            newVel = Vector3.Zero;
            reachedPad = true;
            return;
        }

        reachedPad = false;

        // Scale desired speed based on distance to pad
        float desiredSpeed = MathF.Min(maxApproachSpeed, MathF.Max(15.0f, distance * 2.5f));
        // Desired speed slows near the pad but never drops below 15. For example, at 20 m it is
        // 50, capped by maxApproachSpeed.
        var targetVelocity = distance > 0.001f ? toTarget * (desiredSpeed / distance) : Vector3.Zero;

        // Maneuver velocity toward target velocity using limited acceleration
        var velocityDelta = targetVelocity - currentVel;
        float maxDeltaMagnitude = DefaultTractorAcceleration * dt;
        float deltaLen = velocityDelta.Length();

        // The velocity change is limited to the acceleration budget for this tick; tiny deltas are
        // applied whole to avoid dividing by near zero.
        var stepDelta = deltaLen > maxDeltaMagnitude && deltaLen > 0.001f
            ? velocityDelta * (maxDeltaMagnitude / deltaLen)
            : velocityDelta;

        newVel = currentVel + stepDelta;
        // Position integrates the updated velocity (semi-implicit Euler).
        newPos = currentPos + newVel * dt;
    }

    /// <summary>
    /// Computes next position and velocity for high-velocity catapult launch departure.
    /// </summary>
    public static void StepCatapultLaunch(
        Vector3 currentPos,
        Vector3 currentVel,
        Vector3 exitPoint,
        float launchSpeed,
        float dt,
        out Vector3 newPos,
        out Vector3 newVel,
        out bool clearOfBay)
    {
        var toExit = exitPoint - currentPos;
        float distance = toExit.Length();

        // Within 2 m the launch completes. The exit direction falls back to current velocity, then
        // to +Z, when the offset is too short to normalise.
        if (distance <= 2.0f)
        {
            var directionOut = toExit.LengthSquared() > 0.001f
                ? Vector3.Normalize(toExit)
                : currentVel.LengthSquared() > 0.001f ? Vector3.Normalize(currentVel) : Vector3.UnitZ;

            newPos = exitPoint;
            newVel = directionOut * launchSpeed;
            clearOfBay = true;
            return;
        }

        clearOfBay = false;
        // This normalise is reached only when the distance is above 2, so it never divides by
        // zero.
        var direction = Vector3.Normalize(toExit);

        // Accelerate from current velocity toward maximum launch velocity along exit vector
        float targetSpeed = MathF.Min(launchSpeed, MathF.Max(currentVel.Length() + 90.0f * dt, 40.0f));
        if (targetSpeed * dt >= distance)
        {
            newPos = exitPoint;
            newVel = direction * launchSpeed;
            clearOfBay = true;
            return;
        }
        newVel = direction * targetSpeed;
        newPos = currentPos + newVel * dt;
    }
}
