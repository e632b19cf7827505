/*
 * Persists a resource node's id, its depleted respawn timer and its active salvage pods.
 */
using System.Collections.Generic;

namespace BeltaZa.PeldaTor.Core.Persistence;

public sealed record PersistentResourceNodeState(
    uint NodeId,
    float DepletedRespawnTimerSeconds,
    IReadOnlyList<PersistentSalvagePodRecord> ActiveSalvagePods);
