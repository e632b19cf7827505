using System.Numerics;
using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.PvE.Loot;

/// <summary>
/// Represents a spawned free-floating loot item container in 3D space.
/// Dropped by defeated mobs and pulled via player tractor beam.
/// </summary>
public readonly record struct FloatingCargoContainer(
    uint ContainerId,
    Vector3 Position,
    Vector3 Velocity,
    InventoryItemData Item,
    int Quantity,
    float LifetimeSeconds,
    bool IsCollected,
    uint ClaimedByEntityId,
    EliteModifierKind SourceEliteKind)
{
    /// <summary>
    /// Generates a modified immutable container drifting with updated
    /// 3D vector velocity/position.
    /// </summary>
    public FloatingCargoContainer WithMotion(Vector3 newPosition, Vector3 newVelocity, float newLifetime)
    {
        // The record struct is immutable, so callers must store the returned copy; the resolver
        // assigns it back through a ref to the span element.
        return this with
        {
            Position = newPosition,
            Velocity = newVelocity,
            LifetimeSeconds = newLifetime
        };
    }

    /// <summary>
    /// Generates a marked copy representing the container being successfully 
    /// drawn into player inventory and despawned from the world.
    /// </summary>
    public FloatingCargoContainer AsCollected()
    {
        // Expiry also uses this marker, so IsCollected being true does not prove the item reached
        // an inventory.
        return this with { IsCollected = true };
    }

    /// <summary>True when container exists in world and has unconsumed lifetime.</summary>
    public bool IsActive => !IsCollected && LifetimeSeconds > 0f;
}
