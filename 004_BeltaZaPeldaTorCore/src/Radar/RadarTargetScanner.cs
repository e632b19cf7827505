using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Radar;

/// <summary>
/// Branchless radar target candidate geometry and target filter validation table.
/// Translates world coordinates, factions, and visibility status into binary masks.
/// </summary>
public static class RadarTargetScanner
{
    /// <summary>
    /// Evaluates target candidacy using a space-aware forward distance-and-cone filter.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsTargetValid(
        Vector3 craftPosition,
        Vector3 craftForward,
        in TargetCandidate candidate,
        in AdvancedRadarSpec spec)
    {
        // 1. Basic physical validation
        bool isAlive = candidate.IsActive && !candidate.HasActiveFlares;
        bool noIFrames = !candidate.IsInInvulnerabilityFrames;

        // 2. Distance validation using squared length to prevent expensive sqrt
        Vector3 toTarget = candidate.Position - craftPosition;
        float distSqr = toTarget.LengthSquared();

        float maxRangeSqr = spec.MaxLockRange * spec.MaxLockRange;
        // Targets closer than one unit are rejected, which also keeps the normalisation below from
        // dividing by zero or a tiny length.
        bool isWithinRange = distSqr <= maxRangeSqr && distSqr >= 1.0f;

        // 3. Field of view validation
        if (!isWithinRange) return false;

        // The square root is taken only after the range test passes, so out-of-range candidates
        // skip it.
        float distance = MathF.Sqrt(distSqr);
        Vector3 dirToTarget = toTarget / distance;

        float dot = Vector3.Dot(craftForward, dirToTarget);
        // Clamping guards Acos against dot products drifting just outside [-1, 1], which would
        // give NaN and fail the cone test.
        float coneDeclination = MathF.Acos(Math.Clamp(dot, -1.0f, 1.0f));

        // The cone angle is a half-angle from the forward axis; this assumes craftForward is unit
        // length, otherwise the dot is scaled.
        bool withinConeAngle = coneDeclination <= spec.LockOnConeAngleRad;

        // Liveness and invulnerability are computed before the early range exit but only decide
        // the result here.
        return isAlive && noIFrames && withinConeAngle;
    }
}
