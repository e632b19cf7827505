namespace BeltaZa.PeldaTor.Core.Events;

/// <summary>
/// Simulation event fired when an entity is destroyed.
/// </summary>
/// <param name="Tick">Authoritative simulation tick at which the destruction occurred.</param>
/// <param name="EntityId">Entity ID that was destroyed.</param>
/// <param name="KillerEntityId">Entity ID of the attacker that delivered the killing blow.</param>
public readonly record struct EntityDestroyedEvent(
    ulong Tick,
    uint EntityId,
    uint KillerEntityId);
