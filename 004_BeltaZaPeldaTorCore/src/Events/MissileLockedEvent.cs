namespace BeltaZa.PeldaTor.Core.Events;

/// <summary>
/// Published when a missile achieves a lock-on target.
/// </summary>
public readonly record struct MissileLockedEvent(
    ulong Tick,
    uint TrackerEntityId,
    uint TargetEntityId,
    bool IsFullLock);
