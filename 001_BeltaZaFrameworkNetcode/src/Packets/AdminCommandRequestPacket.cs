using MemoryPack;

namespace BeltaZa.Framework.Netcode.Packets;

[MemoryPackable]
public readonly partial record struct AdminCommandRequestPacket(
    uint ClientId,
    uint SequenceNumber,
    string CommandString,
    uint TargetEntityId,
    string HmacSignature);
