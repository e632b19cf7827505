/*
 * Holds the four values a client sends when asking to connect, as a readonly
 * MemoryPack-serializable struct whose constructor and Deconstruct follow property order.
 */
using MemoryPack;

namespace BeltaZa.Framework.Netcode.Packets
{
    [MemoryPackable]
    public readonly partial record struct ClientConnectRequestPacket
    {
        public uint ProtocolVersion { get; init; }
        public ulong ClientSessionNonce { get; init; }
        /// <summary>
        /// Both strings may be null, as in a default instance, and nothing here checks or limits
        /// their length.
        /// </summary>
        public string PilotCallsign { get; init; }
        public string AuthToken { get; init; }

        public ClientConnectRequestPacket(
            uint ProtocolVersion,
            ulong ClientSessionNonce,
            string PilotCallsign,
            string AuthToken)
        {
            this.ProtocolVersion = ProtocolVersion;
            this.ClientSessionNonce = ClientSessionNonce;
            this.PilotCallsign = PilotCallsign;
            this.AuthToken = AuthToken;
        }

        public void Deconstruct(
            out uint ProtocolVersion,
            out ulong ClientSessionNonce,
            out string PilotCallsign,
            out string AuthToken)
        {
            ProtocolVersion = this.ProtocolVersion;
            ClientSessionNonce = this.ClientSessionNonce;
            PilotCallsign = this.PilotCallsign;
            AuthToken = this.AuthToken;
        }
    }
}
