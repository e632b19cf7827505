using MemoryPack;

namespace BeltaZa.Framework.Netcode.Packets;

/// <summary>
/// An initial handshake response packet indicating whether a player connection was accepted, 
/// supplying initial state (client identifier, entity, faction and server tick) or a rejection reason.
/// </summary>
[MemoryPackable]
public readonly partial record struct ServerConnectAcceptPacket(
    uint ProtocolVersion,
    uint AssignedClientId,
    uint AssignedEntityId,
    byte AssignedFactionId,
    uint InitialServerTick,
    bool Accepted,
    string RejectionReason
);
