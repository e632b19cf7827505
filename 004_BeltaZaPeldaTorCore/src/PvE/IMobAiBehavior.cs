using System.Numerics;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Per-archetype combat behaviour stepped once per simulation tick.
/// </summary>
public interface IMobAiBehavior
{
    /// <summary>
    /// Identifies which archetype this behaviour handles.
    /// </summary>
    MobArchetype Archetype { get; }

    /// <summary>
    /// Pure step: the new state comes back as a return value and the current state is passed in
    /// read-only.
    /// </summary>
    MobAiState StepCombatBehavior(
        in MobArchetypeTuningSpec tuning,
        in MobAiState currentState,
        Vector3 mobPosition,
        uint highestThreatTargetId,
        Vector3 targetPosition,
        Vector3 targetVelocity,
        float fireCooldownSeconds,
        float fixedDeltaTimeSeconds);
}
