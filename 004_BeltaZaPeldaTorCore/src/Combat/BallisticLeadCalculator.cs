using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Deterministic 3D ballistic lead point calculator for euclidean projectile interception,
/// modeling linear and constant acceleration trajectories using fixed-step Newton iterations.
/// </summary>
public static class BallisticLeadCalculator
{
    private const int MaxNewtonIterations = 3;

    /// <summary>
    /// Calculates target intercept lead point and expected time-of-flight.
    /// </summary>
    /// <param name="shooterPos">World position of shooting entity.</param>
    /// <param name="shooterVel">Translational velocity of shooting entity.</param>
    /// <param name="targetPos">World position of intended target.</param>
    /// <param name="targetVel">Translational velocity of target.</param>
    /// <param name="targetAccel">Acceleration vector of target (0 for linear velocity, non-zero for accelerated paths).</param>
    /// <param name="muzzleSpeed">Exit velocity of projectile in meters per second.</param>
    /// <param name="leadPointWorld">Output lead point coordinates.</param>
    /// <param name="timeOfFlightSeconds">Output predicted flight time in seconds.</param>
    /// <returns>True if an intercept estimate was computed; false if the muzzle speed is too low.</returns>
    public static bool TryCalculateLeadPoint(
        Vector3 shooterPos,
        Vector3 shooterVel,
        Vector3 targetPos,
        Vector3 targetVel,
        Vector3 targetAccel,
        float muzzleSpeed,
        out Vector3 leadPointWorld,
        out float timeOfFlightSeconds)
    {
        leadPointWorld = targetPos;
        timeOfFlightSeconds = 0.0f;

        // Speeds of 1 m/s or less are rejected so the first guess, distance over speed, stays
        // bounded.
        if (muzzleSpeed <= 1.0f)
        {
            return false;
        }

        Vector3 relPos = targetPos - shooterPos;
        Vector3 relVel = targetVel - shooterVel;
        Vector3 half_accel = targetAccel * 0.5f;

        float initialDist = relPos.Length();
        // Within 0.1 m the target is treated as already hit: true with zero flight time and the
        // current position.
        if (initialDist <= 0.1f)
        {
            return true;
        }

        // The first guess assumes a stationary target. Example: 600 m at 300 m/s starts at t = 2
        // s.
        float t = initialDist / muzzleSpeed;
        float speedSq = muzzleSpeed * muzzleSpeed;

        // Anytime 3-step Newton iteration to solve quartic ballistic intercept equation
        for (int iter = 0; iter < MaxNewtonIterations; iter++)
        {
            Vector3 d = relPos + (relVel * t) + (half_accel * (t * t));
            Vector3 dPrime = relVel + (targetAccel * t);

            float f = Vector3.Dot(d, d) - (speedSq * t * t);
            float fPrime = (2.0f * Vector3.Dot(d, dPrime)) - (2.0f * speedSq * t);

            if (MathF.Abs(fPrime) < 1e-5f)
            {
                break;
            }

            float delta = f / fPrime;
            // Time is kept at least 1 ms so Newton steps never go negative; after three steps the
            // last estimate is returned even if not converged.
            t = MathF.Max(0.001f, t - delta);

            if (MathF.Abs(delta) < 1e-3f)
            {
                break;
            }
        }

        timeOfFlightSeconds = t;
        // The lead point is built from target velocity, not relative velocity, giving the world
        // position the target will occupy at time t.
        leadPointWorld = targetPos + (targetVel * t) + (half_accel * (t * t));

        return true;
    }
}
