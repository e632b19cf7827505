namespace BeltaZa.PeldaTor.Core.Radar;

/// <summary>
/// Immutable data structure representing the tracking status of a single designated target within a tactical engagement.
/// </summary>
/// <remarks>
/// This struct encapsulates the target's entity identifier, the accumulated lock ticks,
/// a boolean flag determining if the lock acquisition cycle is successfully completed, and the number of missiles
/// committed to this target by the overall salvo.
/// </remarks>
/// <param name="TargetEntityId">The network entity identifier of the designated target. 0 denotes an empty, unallocated slot.</param>
/// <param name="AccumulatedLockTicks">The running sum of tracking ticks elapsed against the target.</param>
/// <param name="IsFullyLocked">A boolean flag indicating that the lock on this target is complete.</param>
/// <param name="AllocatedMissiles">The count of missiles assigned to this specific slot.</param>
public readonly record struct LockTargetSlot(
    uint TargetEntityId,
    uint AccumulatedLockTicks,
    bool IsFullyLocked,
    int AllocatedMissiles)
{
    /// <summary>
    /// Gets a preconfigured, unallocated target slot representing an empty engagement window.
    /// </summary>
    public static readonly LockTargetSlot Empty = new(TargetEntityId: 0u, AccumulatedLockTicks: 0u, IsFullyLocked: false, AllocatedMissiles: 0);

    /// <summary>
    /// Gets a value indicating whether this tracking slot contains an active, valid target record rather than an empty window.
    /// </summary>
    public bool IsActive => TargetEntityId != 0u;
}
