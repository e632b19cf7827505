namespace BeltaZa.PeldaTor.Core.Events;

/// <summary>
/// Published when an entity enters or leaves overheat state.
/// </summary>
public readonly record struct OverheatStateChangedEvent(
    ulong Tick,
    uint EntityId,
    float CurrentHeat,
    bool IsOverheated);
