using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Deterministic collision primitives for the hostile combat loop: terrain clearance,
/// sphere-sphere separation and firing-cone checks. Closed-form math, no allocation.
/// </summary>
public static class MobCollisionMath
{
    /// <summary>
    /// Clamps a target position above the terrain altitude floor. When the position
    /// would land below <paramref name="minAltitudeMeters"/>, lifts it back to the floor and
    /// returns a velocity with the downward Y component zeroed. Horizontal velocity is preserved.
    /// </summary>
    public static void ClampTerrainClearance(
        Vector3 position,
        Vector3 velocity,
        float minAltitudeMeters,
        out Vector3 clampedPosition,
        out Vector3 deflectedVelocity)
    {
        // Upward or level velocity is kept as is; only the descending component is removed, so a
        // climbing mob is not slowed.
        if (position.Y < minAltitudeMeters)
        {
            clampedPosition = new Vector3(position.X, minAltitudeMeters, position.Z);
            deflectedVelocity = velocity.Y < 0f
                ? new Vector3(velocity.X, 0f, velocity.Z)
                : velocity;
        }
        else
        {
            clampedPosition = position;
            deflectedVelocity = velocity;
        }
    }

    /// <summary>
    /// Mob-on-mob sphere overlap pushback. Returns <c>true</c> when
    /// displacement applies. Both mobs shift along the radial vector between them by an equal
    /// half of the (radius_A + radius_B) deficit, in opposite directions.
    /// </summary>
    public static bool ResolveMobSeparation(
        Vector3 posA,
        float radiusA,
        Vector3 posB,
        float radiusB,
        out Vector3 displacementA,
        out Vector3 displacementB)
    {
        var delta = posA - posB;
        var distSq = delta.LengthSquared();
        var minDist = radiusA + radiusB;
        // Squared distances avoid a sqrt on the common no-overlap path. Touching spheres (distance
        // equal to the radius sum) count as separated.
        if (distSq >= minDist * minDist || minDist <= 0f)
        {
            displacementA = Vector3.Zero;
            displacementB = Vector3.Zero;
            return false;
        }
        var dist = MathF.Sqrt(distSq);
        // Coincident centres have no defined direction, so they are pushed apart along X. Example:
        // radii 1 and 1 at the same point give ±(1,0,0).
        var normalizedDelta = dist > MinEpsilon
            ? delta / dist
            : Vector3.UnitX;
        var penetration = minDist - dist;
        // Example: radii 2 and 3 with centres 4 apart give a penetration of 1, so each mob moves
        // 0.5 in opposite directions.
        var halfPen = normalizedDelta * (penetration * 0.5f);
        displacementA = halfPen;
        displacementB = -halfPen;
        return true;
    }

    /// <summary>
    /// Returns true when the direction to the target sits inside the mob's firing cone
    /// (<paramref name="maxConeAngleRad"/> from the mob's forward axis).
    /// </summary>
    public static bool IsWithinFiringCone(
        Vector3 forward,
        Vector3 directionToTarget,
        float maxConeAngleRad)
    {
        if (maxConeAngleRad <= 0f)
        {
            return false;
        }
        // A zero forward or target vector normalizes to NaN, and the comparison with NaN is false,
        // so the check reports outside the cone.
        var cosAngle = Vector3.Dot(Vector3.Normalize(forward), Vector3.Normalize(directionToTarget));
        // Cosine falls as the angle grows, so being inside the cone means cos(angle) >= cos(max)
        // for any max up to π.
        var clampedCos = MathF.Cos(maxConeAngleRad);
        return cosAngle >= clampedCos;
    }

    /// <summary>
    /// Returns the angle (radians) between the mob's forward axis and the
    /// direction to the target.
    /// </summary>
    public static float ComputeFiringConeAngleRad(Vector3 forward, Vector3 directionToTarget)
    {
        // Rounding can push the dot product of unit vectors slightly past ±1, and Acos would then
        // return NaN, so the value is clamped first.
        var cos = Math.Clamp(Vector3.Dot(Vector3.Normalize(forward), Vector3.Normalize(directionToTarget)), -1f, 1f);
        return MathF.Acos(cos);
    }

    private const float MinEpsilon = 1e-4f;
}
