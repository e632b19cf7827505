using System.Numerics;
using BeltaZa.Framework.Math;

namespace BeltaZa.Framework.Netcode.LagCompensation;

/// <summary>
/// Deterministic, highly optimized mathematical stateless utility for validating client-requested
/// raycast hits against the authoritative server's historical world records.
/// Strictly avoids any heap allocations on the hot execution path.
/// </summary>
public static class LagCompensatedRaycastValidator
{
    /// <summary>
    /// Validates whether an incoming raycast packet from a client matches a clean historical hit
    /// inside the server's hitbox ring buffer, protecting against spoofed/speed-hacked ghost hits.
    /// </summary>
    /// <param name="serverTick">The current, latest authoritative simulation tick.</param>
    /// <param name="clientRenderedTick">The client simulation tick reported to the server.</param>
    /// <param name="rayOrigin">The reported world space raycast origin.</param>
    /// <param name="rayDirectionNormalized">The reported normalized raycast direction.</param>
    /// <param name="maxRangeMeters">The absolute maximum allowed engagement range.</param>
    /// <param name="targetEntityId">The target entity reported for collision testing.</param>
    /// <param name="history">The authoritative historical ring buffer.</param>
    /// <param name="impactPoint">Outputs the exact spatial impact surface coordinates if valid.</param>
    /// <param name="hitDistance">Outputs the measured raycast distance in meters if valid.</param>
    /// <param name="maxRewindTicks">The absolute clamp on rewind duration (defaults to 12 ticks ≈ 200ms).</param>
    /// <returns>True if the raycast strictly intersects the historic bounding volume within range; otherwise false.</returns>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="history"/> is null.</exception>
    public static bool TryValidateHit(
        uint serverTick,
        uint clientRenderedTick,
        in Vector3 rayOrigin,
        in Vector3 rayDirectionNormalized,
        float maxRangeMeters,
        uint targetEntityId,
        WorldHistoryRingBuffer history,
        out Vector3 impactPoint,
        out float hitDistance,
        uint maxRewindTicks = WorldHistoryRingBuffer.DefaultRewindTickClamp)
    {
        ArgumentNullException.ThrowIfNull(history);

        // 1. Clamp client-requested rewind tick to maximum valid historical boundaries
        uint effectiveHistoryTick = WorldHistoryRingBuffer.ClampRewindTick(serverTick, clientRenderedTick, maxRewindTicks);

        // 2. Retrieve the bounded state of the target entity at the clamped historical tick
        if (!history.TryGetEntityAtTick(effectiveHistoryTick, targetEntityId, out HistoricalHitboxSnapshot snapshot))
        {
            impactPoint = Vector3.Zero;
            hitDistance = 0f;
            return false;
        }

        // 3. Pure Zero-Allocation Hitbox Raycast Intersection (Bounding Sphere)
        Vector3 directionToTarget = snapshot.Position - rayOrigin;
        float distanceToTargetCenterSquared = Vector3.Dot(directionToTarget, directionToTarget);
        float hitRadiusSquared = snapshot.HitRadiusMeters * snapshot.HitRadiusMeters;

        // Check if shooter origin is already clipping inside the historical hitbox
        if (distanceToTargetCenterSquared <= hitRadiusSquared)
        {
            hitDistance = 0f;
            impactPoint = rayOrigin;
            return true;
        }

        float projectionParam = Vector3.Dot(directionToTarget, rayDirectionNormalized);

        // Fail-fast: Target behind ray or outside absolute range limit
        if (projectionParam < 0f || projectionParam > (maxRangeMeters + snapshot.HitRadiusMeters))
        {
            impactPoint = Vector3.Zero;
            hitDistance = 0f;
            return false;
        }

        // Pythagoras on the ray: squared center distance minus the squared projection gives the
        // squared miss distance from the sphere center.
        float distanceToClosestPointSquared = distanceToTargetCenterSquared - (projectionParam * projectionParam);

        if (distanceToClosestPointSquared > hitRadiusSquared)
        {
            impactPoint = Vector3.Zero;
            hitDistance = 0f;
            return false;
        }

        // 4. Calculate exact line segment entry distance
        float thresholdDistance = MathF.Sqrt(hitRadiusSquared - distanceToClosestPointSquared);
        // Entry distance is the projection minus the half-chord, e.g. projection 10 m, radius 1 m,
        // miss 0.6 m gives half-chord 0.8 m and entry at 9.2 m.
        float entryDistance = MathF.Max(0f, projectionParam - thresholdDistance);

        if (entryDistance > maxRangeMeters)
        {
            impactPoint = Vector3.Zero;
            hitDistance = 0f;
            return false;
        }

        // Valid historical hit confirmed.
        hitDistance = entryDistance;
        impactPoint = rayOrigin + (rayDirectionNormalized * entryDistance);
        return true;
    }

    /// <summary>
    /// Evaluates hits using sub-tick interpolated state and closest-point-of-approach (CPA) testing,
    /// accounting for variable shooter bullet flight time latency offset.
    /// </summary>
    public static bool TryValidateSubTickHit(
        uint serverTick,
        uint clientRenderedTick,
        SubTickFraction renderedSubTickAlpha,
        in Vector3 shooterPosition,
        in Vector3 shooterLinearVelocity,
        SubTickFraction shooterFireAlpha,
        in Vector3 rayDirectionNormalized,
        float maxRangeMeters,
        uint targetEntityId,
        WorldHistoryRingBuffer history,
        out Vector3 impactPoint,
        out float hitDistance,
        uint maxRewindTicks = WorldHistoryRingBuffer.DefaultRewindTickClamp,
        float fixedDeltaTimeSeconds = WorldHistoryRingBuffer.DefaultFixedDeltaTimeSeconds)
    {
        ArgumentNullException.ThrowIfNull(history);

        // 1. Clamp client rewind tick
        uint effectiveHistoryTick = WorldHistoryRingBuffer.ClampRewindTick(serverTick, clientRenderedTick, maxRewindTicks);

        // 2. Compensate shooter projection: project shooter origin back by (1 - shooterFireAlpha) elapsed seconds
        // to mirror the exact physical origin coordinate where the bullet entered the fixed-tick simulation frame.
        Vector3 compensatedShooterOrigin = shooterPosition - (shooterLinearVelocity * shooterFireAlpha.ToRemainingSeconds(fixedDeltaTimeSeconds));

        // 3. Sample historical target at exact rendered sub-tick fraction
        if (!history.TrySampleEntityAtSubTick(effectiveHistoryTick, renderedSubTickAlpha, targetEntityId, out HistoricalHitboxSnapshot interpolatedSnapshot, fixedDeltaTimeSeconds))
        {
            impactPoint = Vector3.Zero;
            hitDistance = 0f;
            return false;
        }

        // 4. Execute exact ray-sphere intersection using compensated shooter origin
        if (TryRaySphereIntersection(in compensatedShooterOrigin, in rayDirectionNormalized, interpolatedSnapshot.Position,
            interpolatedSnapshot.HitRadiusMeters, maxRangeMeters, out impactPoint, out hitDistance))
        {
            return true;
        }

        // 5. Swept Line-Segment Closest Pass (CPA) Continuous Collision Detection
        // Handles imperfect rendered progression: client predicted subframe shifts that cleared the vanilla shape.
        Vector3 p0;
        Vector3 p1;

        // Both integer ticks must be present to sweep the real path between them; otherwise a
        // segment is built from the sampled velocity.
        if (history.TryGetEntityAtTick(effectiveHistoryTick, targetEntityId, out HistoricalHitboxSnapshot previousSnapshot) &&
            history.TryGetEntityAtTick(effectiveHistoryTick + 1, targetEntityId, out HistoricalHitboxSnapshot nextSnapshot))
        {
            p0 = previousSnapshot.Position;
            p1 = nextSnapshot.Position;
        }
        else
        {
            // Synthetic segment reconstruction from severed packet loss
            float halfDt = 0.5f * fixedDeltaTimeSeconds;
            p0 = interpolatedSnapshot.Position - (interpolatedSnapshot.LinearVelocity * halfDt);
            p1 = interpolatedSnapshot.Position + (interpolatedSnapshot.LinearVelocity * halfDt);
        }

        Vector3 segmentStart = compensatedShooterOrigin;
        Vector3 segmentEnd = compensatedShooterOrigin + (rayDirectionNormalized * maxRangeMeters);

        ComputeSegmentDistanceSquared(in segmentStart, in segmentEnd, in p0, in p1,
            out float shooterParam, out float targetParam, out float distanceSquared);

        // Only the target radius is used; the ray is treated as having no thickness.
        float combinedRadius = interpolatedSnapshot.HitRadiusMeters;
        float combinedRadiusSquared = combinedRadius * combinedRadius;

        // A ray parameter of exactly 0 is rejected, so a target path touching only the shooter
        // origin does not count as a hit.
        if (distanceSquared <= combinedRadiusSquared && shooterParam > 0f)
        {
            // The ray segment spans maxRangeMeters, so its parameter scales back to meters, e.g. s
            // = 0.25 over 100 m gives 25 m.
            hitDistance = shooterParam * maxRangeMeters;
            impactPoint = compensatedShooterOrigin + (rayDirectionNormalized * hitDistance);
            return true;
        }

        impactPoint = Vector3.Zero;
        hitDistance = 0f;
        return false;
    }

    /// <summary>
    /// Standard ray-sphere intersection tester.
    /// </summary>
    private static bool TryRaySphereIntersection(
        in Vector3 rayOrigin,
        in Vector3 rayDir,
        in Vector3 sphereCenter,
        float sphereRadius,
        float maxRange,
        out Vector3 impactPoint,
        out float hitDistance)
    {
        // Same ray-sphere test as in TryValidateHit: inside-origin hit, behind or out-of-range
        // rejection, miss distance, then entry distance.
        Vector3 directionToTarget = sphereCenter - rayOrigin;
        float distanceToTargetCenterSquared = Vector3.Dot(directionToTarget, directionToTarget);
        float hitRadiusSquared = sphereRadius * sphereRadius;

        if (distanceToTargetCenterSquared <= hitRadiusSquared)
        {
            hitDistance = 0f;
            impactPoint = rayOrigin;
            return true;
        }

        float projectionParam = Vector3.Dot(directionToTarget, rayDir);

        if (projectionParam < 0f || projectionParam > (maxRange + sphereRadius))
        {
            impactPoint = Vector3.Zero;
            hitDistance = 0f;
            return false;
        }

        float distanceToClosestPointSquared = distanceToTargetCenterSquared - (projectionParam * projectionParam);

        if (distanceToClosestPointSquared > hitRadiusSquared)
        {
            impactPoint = Vector3.Zero;
            hitDistance = 0f;
            return false;
        }

        float thresholdDistance = MathF.Sqrt(hitRadiusSquared - distanceToClosestPointSquared);
        float entryDistance = MathF.Max(0f, projectionParam - thresholdDistance);

        if (entryDistance > maxRange)
        {
            impactPoint = Vector3.Zero;
            hitDistance = 0f;
            return false;
        }

        hitDistance = entryDistance;
        impactPoint = rayOrigin + (rayDir * entryDistance);
        return true;
    }

    /// <summary>
    /// Computes the exact minimum distance squared between two segments (Ericson Real-Time Collision Detection).
    /// </summary>
    private static void ComputeSegmentDistanceSquared(
        in Vector3 p0, in Vector3 p1, in Vector3 q0, in Vector3 q1,
        out float sRay, out float tTarget, out float distSq)
    {
        Vector3 u = p1 - p0;
        Vector3 v = q1 - q0;
        Vector3 w = p0 - q0;

        float a = Vector3.Dot(u, u);
        float b = Vector3.Dot(u, v);
        float c = Vector3.Dot(v, v);
        float d = Vector3.Dot(u, w);
        float e = Vector3.Dot(v, w);

        float denom = (a * c) - (b * b);
        // When the segments are near parallel (denom close to zero), s starts at 0 and the target
        // parameter is solved from the ray start alone.
        float s = denom > 1e-5f ? System.Math.Clamp(((b * e) - (c * d)) / denom, 0f, 1f) : 0f;
        float t = c > 1e-5f ? System.Math.Clamp(((b * s) + e) / c, 0f, 1f) : 0f;

        // Re-solving s from the clamped t keeps the pair consistent after t hit a segment end; a
        // zero-length ray segment keeps whichever s it has.
        if (a > 1e-5f)
        {
            s = System.Math.Clamp(((b * t) - d) / a, 0f, 1f);
        }

        Vector3 closestP = p0 + (u * s);
        Vector3 closestQ = q0 + (v * t);
        Vector3 diff = closestP - closestQ;

        distSq = diff.LengthSquared();
        sRay = s;
        tTarget = t;
    }
}
