/*
 * Steers one swarm drone for each fixed tick. The drone aims straight at its target, alternates
 * between flanking and strafing runs on a timer, and backs away when
 * MinimumRangeKeeper.ShouldDisengage reports it is too close. All per-mob memory travels in
 * MobAiState: the phase timer, the flank sign and the fire cooldown. The caller must therefore
 * pass each returned state into the next step.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.PvE.Behaviors;

/// <summary>
/// Fast scout swarm drone: closes on the target, dogfight flanks, short strafing passes,
/// and disengages once inside <see cref="MobArchetypeTuningSpec.MinimumEngagementRangeMeters"/>.
/// </summary>
public sealed class SwarmDroneAiBehavior : IMobAiBehavior
{
    /// <summary>
    /// The class has no fields, so one shared instance can serve every drone.
    /// </summary>
    public static readonly SwarmDroneAiBehavior Instance = new();

    public MobArchetype Archetype => MobArchetype.SwarmDrone;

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
        Vector3 toTarget = targetPosition - mobPosition;
        float dist = toTarget.Length();
        // When the target is within 0.001 m, the direction falls back to -Z. This avoids dividing
        // by a near-zero distance.
        Vector3 norm = dist > 0.001f ? toTarget / dist : -Vector3.UnitZ;
        float timer = currentState.BehaviorTimer + fixedDeltaTimeSeconds;
        MobAiBehaviorKind behavior = currentState.Behavior;
        float flank = currentState.FlankDirection;

        if (MinimumRangeKeeper.ShouldDisengage(behavior, dist, tuning.MinimumEngagementRangeMeters))
            return StepDisengage(in tuning, in currentState, highestThreatTargetId, norm, dist, fireCooldownSeconds);

        float switchInterval = tuning.PhaseSwitchIntervalSeconds > 0f ? tuning.PhaseSwitchIntervalSeconds : 4f;
        // Any behavior other than the two combat phases, such as Disengage, forces a switch.
        // Coming from anything except DogfightFlank gives DogfightFlank.
        if (behavior is not (MobAiBehaviorKind.DogfightFlank or MobAiBehaviorKind.StrafeRun) || timer >= switchInterval)
        {
            behavior = behavior == MobAiBehaviorKind.DogfightFlank
                ? MobAiBehaviorKind.StrafeRun
                : MobAiBehaviorKind.DogfightFlank;
            // Each phase switch mirrors the orbit side. For example, FlankDirection 1 becomes -1
            // and the timer restarts at 0. With a 4 s interval and a 0.05 s tick, the timer
            // reaches 4 after 80 ticks.
            flank = -flank;
            timer = 0f;
        }

        Vector3 desired;
        if (behavior == MobAiBehaviorKind.DogfightFlank)
        {
            // The perpendicular scaled by the flank sign gives the sideways orbit. The 25 m/s
            // toward the target is added on top.
            Vector3 flankDir = MinimumRangeKeeper.HorizontalPerpendicular(norm) * flank;
            // Keep closing on the target while orbiting so drones never sit idle.
            desired = flankDir * tuning.FlankSpeedMetersPerSec + norm * 25f;
        }
        else
        {
            desired = norm * tuning.ChaseSpeedMetersPerSec;
        }

        // The fire decision and the updated cooldown both go into the returned state, so the
        // cooldown carries over to the next tick.
        bool fire = MinimumRangeKeeper.TryFire(in tuning, dist, fireCooldownSeconds, out float newCooldown);
        return currentState with
        {
            Behavior = behavior,
            TargetEntityId = highestThreatTargetId,
            BehaviorTimer = timer,
            FlankDirection = flank,
            DesiredVelocity = desired,
            AimDirection = norm,
            FireCooldownSeconds = newCooldown,
            WantsFirePrimary = fire,
        };
    }

    /// <summary>
    /// The drone retreats along the line away from the target at chase speed, drifting sideways at
    /// half flank speed. The timer is zeroed and FlankDirection is kept. The next non-disengage
    /// step sees Disengage, so it switches to DogfightFlank and flips the flank sign.
    /// </summary>
    private static MobAiState StepDisengage(
        in MobArchetypeTuningSpec tuning,
        in MobAiState currentState,
        uint highestThreatTargetId,
        Vector3 normToTarget,
        float dist,
        float fireCooldownSeconds)
    {
        Vector3 flankDir = MinimumRangeKeeper.HorizontalPerpendicular(normToTarget) * currentState.FlankDirection;
        Vector3 desired = -normToTarget * tuning.ChaseSpeedMetersPerSec
            + flankDir * tuning.FlankSpeedMetersPerSec * 0.5f;

        bool fire = MinimumRangeKeeper.TryFire(in tuning, dist, fireCooldownSeconds, out float newCooldown);
        return currentState with
        {
            Behavior = MobAiBehaviorKind.Disengage,
            TargetEntityId = highestThreatTargetId,
            BehaviorTimer = 0f,
            DesiredVelocity = desired,
            AimDirection = normToTarget,
            FireCooldownSeconds = newCooldown,
            WantsFirePrimary = fire,
        };
    }
}
