/*
 * An immutable snapshot of one mob's AI. MobAiStepper.StepTick reads it each tick and returns a
 * changed copy carrying timers, cooldown, orbit angle and the steering, aim and fire outputs.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.PvE;

public readonly record struct MobAiState(
    MobAiBehaviorKind Behavior,
    uint TargetEntityId,
    float BehaviorTimer,
    float FireCooldownSeconds,
    float FlankDirection,
    float OrbitAngle,
    Vector3 DesiredVelocity,
    Vector3 AimDirection,
    bool WantsFirePrimary
)
{
    /// <summary>
    /// Starts with no target (id 0), flank sign +1 and aim along -Z.
    /// </summary>
    public static MobAiState CreateDefault(MobAiBehaviorKind initialBehavior = MobAiBehaviorKind.PatrolOrbit)
    {
        return new MobAiState(
            Behavior: initialBehavior,
            TargetEntityId: 0u,
            BehaviorTimer: 0.0f,
            FireCooldownSeconds: 0.0f,
            FlankDirection: 1.0f,
            OrbitAngle: 0.0f,
            DesiredVelocity: Vector3.Zero,
            AimDirection: -Vector3.UnitZ,
            WantsFirePrimary: false
        );
    }
}
