using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Resolves spawn position coordinates for combat drones based on their operational domain (Aerial or Ground).
/// Enforces domain collision bounds: ground units match terrain height, while aerial units maintain
/// a guaranteed airspace clearance margin above ground elevation.
/// </summary>
public static class MobSpawnPositionResolver
{
    /// <summary>
    /// Default guaranteed flight clearance altitude above terrain ground elevation for aerial mobs (50 meters).
    /// </summary>
    public const float MinimumAerialSpawnAltitudeAboveGroundMeters = 50.0f;

    /// <summary>
    /// Resolves target spawn position based on domain queries against dynamic terrain elevation.
    /// </summary>
    /// <param name="archetype">The target archetype classification of the mob being spawned.</param>
    /// <param name="targetPosition">The requested raw spawn center coordinate (X, Z target, target Y hint).</param>
    /// <param name="groundElevationMeters">The absolute Y ground elevation at requested (X, Z) from dynamic terrain height sensor.</param>
    /// <returns>The final clearance-bound world-space spawn coordinate.</returns>
    public static Vector3 ResolveSpawnPosition(
        MobArchetype archetype,
        Vector3 targetPosition,
        float groundElevationMeters)
    {
        // Ground units ignore the requested Y completely, while aerial units keep it only if it is
        // above the clearance floor.
        if (archetype.IsGroundUnit())
        {
            // Ground units MUST sit exactly on the physical terrain ground surface.
            return new Vector3(targetPosition.X, groundElevationMeters, targetPosition.Z);
        }
        else
        {
            // Aerial units require a minimum clearance from ground elevation.
            // Compute absolute minimum spawn altitude and clamp requested altitude to enforce this floor.
            float minimumAbsoluteAltitude = groundElevationMeters + MinimumAerialSpawnAltitudeAboveGroundMeters;
            // Example: ground at 120 m and a requested Y of 140 m gives 170 m. A requested Y of
            // 300 m stays at 300 m.
            float clampedY = MathF.Max(targetPosition.Y, minimumAbsoluteAltitude);

            return new Vector3(targetPosition.X, clampedY, targetPosition.Z);
        }
    }

    /// <summary>
    /// Resolves ground elevation dynamically via an injected sensor implementation and computes domain-bound spawn coordinates.
    /// </summary>
    public static Vector3 ResolveSpawnPosition(
        MobArchetype archetype,
        Vector3 targetPosition,
        IGroundContactSensor? groundSensor,
        float fallbackGroundElevationMeters = 0.0f)
    {
        // Without a sensor, or when it returns float.MinValue as its no-hit value, the caller's
        // fallback elevation (0 by default) is used.
        float resolvedElevation = fallbackGroundElevationMeters;

        if (groundSensor != null)
        {
            var groundSample = groundSensor.SampleGround(targetPosition);
            // Only a sample greater than float.MinValue is accepted, so that value works as a "no
            // ground found" sentinel.
            if (groundSample.GroundHeightMeters > float.MinValue)
            {
                resolvedElevation = groundSample.GroundHeightMeters;
            }
        }

        return ResolveSpawnPosition(archetype, targetPosition, resolvedElevation);
    }

    /// <summary>
    /// Calculates absolute altitude clearance of an entity's world position above the terrain ground.
    /// </summary>
    public static float CalculateAltitudeAboveGround(Vector3 worldPosition, float groundElevationMeters)
    {
        return worldPosition.Y - groundElevationMeters;
    }

    /// <summary>
    /// Validates whether an assigned spawn position is mathematically safe and correctly bound
    /// relative to the archetype's physical execution domain.
    /// </summary>
    public static bool IsSpawnPositionValid(
        MobArchetype archetype,
        Vector3 spawnPosition,
        float groundElevationMeters,
        float toleranceMeters = 0.05f)
    {
        float altitudeAboveGround = CalculateAltitudeAboveGround(spawnPosition, groundElevationMeters);

        if (archetype.IsGroundUnit())
        {
            // Ground units must be within ±tolerance of the terrain, so both floating and buried
            // positions fail.
            return MathF.Abs(altitudeAboveGround) <= toleranceMeters;
        }
        else
        {
            // Aerial units only need to reach the 50 m floor, less the tolerance, so 49.95 m still
            // passes by default. There is no upper limit.
            return altitudeAboveGround >= (MinimumAerialSpawnAltitudeAboveGroundMeters - toleranceMeters);
        }
    }
}
