/*
 * Pairs a client id with a reason code in a readonly MemoryPack-serializable struct; in
 * default(ClientDisconnectPacket) both values are zero.
 */
using MemoryPack;

namespace BeltaZa.Framework.Netcode.Packets
{
    [MemoryPackable]
    public readonly partial record struct ClientDisconnectPacket
    {
        public uint ClientId { get; init; }
        public uint ReasonCode { get; init; }

        public ClientDisconnectPacket(uint ClientId, uint ReasonCode)
        {
            this.ClientId = ClientId;
            this.ReasonCode = ReasonCode;
        }

        public void Deconstruct(out uint ClientId, out uint ReasonCode)
        {
            ClientId = this.ClientId;
            ReasonCode = this.ReasonCode;
        }
    }
}
