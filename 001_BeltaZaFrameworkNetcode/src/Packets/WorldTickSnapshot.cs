using MemoryPack;
using static System.Runtime.CompilerServices.MethodImplOptions;
using static System.Runtime.CompilerServices.Unsafe;
using System;

namespace BeltaZa.Framework.Netcode.Packets;

/// <summary>
/// Coalesced authoritative world state update broadcast from the authoritative simulation to connected clients.
/// Aggregates kinematic states for all active entities within the client interest management radius.
/// Serialized through MemoryPack.
/// </summary>
/// <param name="ServerTick">Server simulation clock tick.</param>
/// <param name="LastClientAcknowledgedTick">Last acknowledged client input tick for Client-Side Prediction (CSP) reconciliation.</param>
/// <param name="Entities">Kinematic entity state snapshots within the connection interest grid.</param>
/// <param name="Events">Combat and physics events emitted within this tick step.</param>
[MemoryPackable]
public readonly partial record struct WorldTickSnapshot(
    uint ServerTick,
    uint LastClientAcknowledgedTick,
    ReadOnlyMemory<EntityKinematicsSnapshot> Entities,
    ReadOnlyMemory<CombatEventPacket> Events);
