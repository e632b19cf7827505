using System.Numerics;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.PvE.Behaviors;

/// <summary>
/// Stateless behavior strategy governing heavy siege boss airship tactics.
/// Monitors range distance boundaries. If the target threat closes inside the tuned minimum engagement
/// range, orders a backpedal retreat to maintain stop-and-pop firing.
/// </summary>
public sealed class AirCruiserBossAiBehavior : IMobAiBehavior
{
    /// <summary>
    /// This is a single shared instance. The class holds no state, so one instance serves every
    /// boss.
    /// </summary>
    public static readonly AirCruiserBossAiBehavior Instance = new AirCruiserBossAiBehavior();

    public MobArchetype Archetype => MobArchetype.AirCruiserBoss;

    public MobAiState StepCombatBehavior(
        in MobArchetypeTuningSpec tuning,
        in MobAiState currentState,
        Vector3 mobPosition,
        uint highestThreatTargetId,
        Vector3 targetPosition,
        Vector3 targetVelocity,
        float fireCooldownSeconds,
        float fixedDeltaTimeSeconds)
    {
        var diff = targetPosition - mobPosition;
        float distanceMeters = diff.Length();
        // When the target sits on the boss, aim falls back to -Z forward to avoid a division by
        // zero.
        Vector3 aimDirection = distanceMeters > 0.001f ? diff / distanceMeters : -Vector3.UnitZ;

        // 1. Resolve cooldown window with strict range evaluation
        bool firedThisStep = MinimumRangeKeeper.TryFire(
            in tuning,
            distanceMeters,
            fireCooldownSeconds,
            out float updatedCooldown);

        // 2. Resolve maneuver directive based on threat proximity boundary
        bool shouldDisengage = MinimumRangeKeeper.ShouldDisengage(
            currentState.Behavior,
            distanceMeters,
            tuning.MinimumEngagementRangeMeters);

        // Without a target (id 0) or at zero distance, the boss moves forward along -Z at chase
        // speed instead of toward anything.
        var desiredVel = (highestThreatTargetId > 0u && distanceMeters > 0.001f)
            ? aimDirection * tuning.ChaseSpeedMetersPerSec
            : -Vector3.UnitZ * tuning.ChaseSpeedMetersPerSec;

        // Disengaging reverses the velocity away from the target. The firing result above is
        // decided independently, so the boss can still shoot while backpedalling.
        if (shouldDisengage)
        {
            // Throttle backwards to re-establish stop-and-pop range
            desiredVel = -aimDirection * tuning.ChaseSpeedMetersPerSec;
        }

        // 3. Compose atomic updated snapshot
        return currentState with
        {
            Behavior = shouldDisengage ? MobAiBehaviorKind.AirspaceBackpedal : MobAiBehaviorKind.StopAndPopFire,
            TargetEntityId = highestThreatTargetId,
            DesiredVelocity = desiredVel,
            AimDirection = aimDirection,
            FireCooldownSeconds = updatedCooldown,
            WantsFirePrimary = firedThisStep
        };
    }

    /// <summary>
    /// The explicit interface member only forwards to the public method, so both paths behave the
    /// same way.
    /// </summary>
    MobAiState IMobAiBehavior.StepCombatBehavior(
        in MobArchetypeTuningSpec tuning,
        in MobAiState currentState,
        Vector3 mobPosition,
        uint highestThreatTargetId,
        Vector3 targetPosition,
        Vector3 targetVelocity,
        float fireCooldownSeconds,
        float fixedDeltaTimeSeconds)
    {
        return StepCombatBehavior(
            in tuning,
            in currentState,
            mobPosition,
            highestThreatTargetId,
            targetPosition,
            targetVelocity,
            fireCooldownSeconds,
            fixedDeltaTimeSeconds);
    }
}
