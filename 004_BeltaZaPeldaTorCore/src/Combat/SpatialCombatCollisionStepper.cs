/*
 * Advances ordnance hit detection by one fixed step: each projectile or missile's travel this step
 * is treated as a straight segment and tested against every target's sphere. Both kinds share
 * TryFindSweptTarget for the geometry and RecordImpact for damage. On a hit, the ordnance is
 * deactivated in its owner (the pool or the missile stepper) before damage is resolved. The struck
 * target's vitals are then written back into the caller's span. Each call advances the shared PRNG
 * through the damage resolver, so the order in which ordnance is resolved changes the random
 * outcomes.
 */
using System;
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Core.Events;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Frame-step swept sphere collision processor resolving ballistic projectiles
/// and guided missiles against combat targets.
/// </summary>
public static class SpatialCombatCollisionStepper
{
    private const float DefaultFixedDeltaSeconds = 1.0f / 60.0f;

    /// <summary>
    /// Passes a fuse radius of 0, so only the target's own hit radius counts, and uses the pool
    /// slot index, cast to uint, as the ordnance id in the impact.
    /// </summary>
    private static bool TryResolveSingleProjectile(
        ProjectileSimulationPool pool,
        int pIdx,
        in BallisticProjectile p,
        Span<CombatTargetBody> targets,
        float fixedDeltaTimeSeconds,
        ref Xoroshiro128StarStar prng,
        ulong tick,
        ISimulationEventPublisher? eventBus,
        CombatAnalyticsTracker? analytics,
        out CombatCollisionImpact impact)
    {
        if (TryFindSweptTarget(p.Position, p.Velocity, fixedDeltaTimeSeconds, p.ShooterEntityId, 0f, targets, out int bestIdx, out Vector3 hitPoint))
        {
            // Deactivation comes before damage so the spent projectile is out of the pool and
            // cannot be tested again on a later step.
            pool.Deactivate(pIdx);

            impact = RecordImpact(
                ref targets[bestIdx],
                bestIdx,
                p.ShooterEntityId,
                (uint)pIdx,
                hitPoint,
                p.Damage,
                p.PierceRating,
                p.AccuracyRating,
                isMissile: false,
                p.DamageType,
                p.Velocity,
                p.IsShieldPenetrating,
                ref prng,
                tick,
                eventBus,
                analytics);
            return true;
        }

        // On a miss the impact is default, so callers must check the return value before reading
        // it.
        impact = default;
        return false;
    }

    private static bool TryResolveSingleMissile(
        MissileGuidanceStepper stepper,
        in GuidedMissile m,
        Span<CombatTargetBody> targets,
        float fixedDeltaTimeSeconds,
        ref Xoroshiro128StarStar prng,
        ulong tick,
        ISimulationEventPublisher? eventBus,
        CombatAnalyticsTracker? analytics,
        out CombatCollisionImpact impact)
    {
        // Missiles pass their proximity fuse radius, which can widen the sphere they must reach.
        if (TryFindSweptTarget(m.Position, m.Velocity, fixedDeltaTimeSeconds, m.ShooterEntityId, m.ProximityFuseRadius, targets, out int bestIdx, out Vector3 hitPoint))
        {
            // Missiles are deactivated by MissileId, not by a slot index as projectiles are.
            stepper.Deactivate(m.MissileId);

            impact = RecordImpact(
                ref targets[bestIdx],
                bestIdx,
                m.ShooterEntityId,
                m.MissileId,
                hitPoint,
                m.Damage,
                m.PierceRating,
                m.AccuracyRating,
                isMissile: true,
                m.DamageType,
                m.Velocity,
                m.IsShieldPenetrating,
                ref prng,
                tick,
                eventBus,
                analytics);
            return true;
        }

        impact = default;
        return false;
    }

    private static bool TryFindSweptTarget(
        Vector3 pos,
        Vector3 vel,
        float dt,
        uint shooterId,
        float fuseRadius,
        Span<CombatTargetBody> targets,
        out int targetIndex,
        out Vector3 hitPoint)
    {
        // Rebuilds the start of the step by back-projecting the current velocity, assuming
        // straight motion over dt; e.g. pos (0,0,10), vel (0,0,600), dt 1/60 gives prev (0,0,0), a
        // 10 m segment.
        Vector3 prevPos = pos - (vel * dt);

        // Returns the first intersecting target in span order, not the one nearest the segment
        // start.
        for (int i = 0; i < targets.Length; i++)
        {
            ref CombatTargetBody target = ref targets[i];
            if (!IsTargetValid(in target, shooterId))
            {
                continue;
            }

            // The fuse can only enlarge the sphere: hit radius 5 with fuse 20 tests 20, and with
            // fuse 3 tests 5.
            float effectiveHitRadius = fuseRadius > 0f
                ? MathF.Max(target.HitRadiusMeters, fuseRadius)
                : target.HitRadiusMeters;

            if (PredictiveBallisticsSolver.TrySegmentSphereIntersection(prevPos, pos, target.Position, effectiveHitRadius, out hitPoint))
            {
                targetIndex = i;
                return true;
            }
        }

        targetIndex = -1;
        hitPoint = default;
        return false;
    }

    private static bool IsTargetValid(in CombatTargetBody target, uint shooterId)
    {
        // Skips inactive and dead targets, and the shooter itself, so ordnance cannot hit the
        // entity that fired it.
        return target.IsActive &&
               target.Vitals.IsAlive &&
               target.EntityId != shooterId;
    }

    private static CombatCollisionImpact RecordImpact(
        ref CombatTargetBody target,
        int targetIndex,
        uint attackerId,
        uint ordnanceId,
        Vector3 impactPos,
        float damage,
        float pierce,
        float accuracy,
        bool isMissile,
        DamageKind damageType,
        Vector3 incomingVelocity,
        bool isShieldPenetrating,
        ref Xoroshiro128StarStar prng,
        ulong tick,
        ISimulationEventPublisher? eventBus,
        CombatAnalyticsTracker? analytics)
    {
        // Squared length at or below 0.001 (length about 0.032 or less) falls back to -Z; forward
        // is passed through unnormalized, while velocity is normalized and falls back the same way
        // to avoid normalizing a zero vector.
        Vector3 targetForward = target.Forward.LengthSquared() > 0.001f
            ? target.Forward
            : -Vector3.UnitZ;
        Vector3 incomingDir = incomingVelocity.LengthSquared() > 0.001f
            ? Vector3.Normalize(incomingVelocity)
            : -Vector3.UnitZ;

        DamageResolutionResult result = CombatDamageResolver.ResolveDamage(
            target.Vitals,
            damage,
            pierce,
            accuracy,
            ref prng,
            target.IsInvulnerable,
            variancePercentage: 0.05f,
            tick: tick,
            attackerEntityId: attackerId,
            targetEntityId: target.EntityId,
            damageType: damageType,
            targetForward: targetForward,
            incomingDirection: incomingDir,
            isShieldPenetrating: isShieldPenetrating,
            eventBus: eventBus);

        // Writing through the ref updates the caller's span element, so later ordnance this step
        // sees the reduced vitals.
        target = target with { Vitals = result.UpdatedVitals };

        analytics?.RecordDamageDealt(result.TotalDamageDealt, result.IsCritical);

        // The impact reports the target's updated vitals through the damage result.
        return new CombatCollisionImpact(target.EntityId, targetIndex, attackerId, ordnanceId, impactPos, result, isMissile);
    }
}
