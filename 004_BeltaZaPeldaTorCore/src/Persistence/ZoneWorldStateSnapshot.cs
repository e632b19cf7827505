/*
 * Captures a zone's persisted world state at a Unix-seconds timestamp: mobs, an optional boss,
 * strategic points and resource nodes.
 */
using System;
using System.Collections.Generic;

namespace BeltaZa.PeldaTor.Core.Persistence;

public sealed record ZoneWorldStateSnapshot(
    uint ZoneId,
    long SnapshotTimestampUtc,
    IReadOnlyList<PersistentMobState> Mobs,
    PersistentBossState? BossState,
    IReadOnlyList<PersistentStrategicPointState> StrategicPoints,
    IReadOnlyList<PersistentResourceNodeState> ResourceNodes)
{
    /// <summary>
    /// Builds an empty zone stamped with the current UTC seconds, using empty arrays rather than
    /// null lists, and no boss state.
    /// </summary>
    public static ZoneWorldStateSnapshot CreateInitial(uint zoneId) => new(
        ZoneId: zoneId,
        SnapshotTimestampUtc: DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
        Mobs: Array.Empty<PersistentMobState>(),
        BossState: null,
        StrategicPoints: Array.Empty<PersistentStrategicPointState>(),
        ResourceNodes: Array.Empty<PersistentResourceNodeState>());
}
