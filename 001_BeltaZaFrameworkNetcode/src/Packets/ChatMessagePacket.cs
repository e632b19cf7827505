/*
 * Defines a chat message value that MemoryPack serializes through the code it generates for this
 * partial type. The value carries the sender's identity, routing fields and the message body. The
 * explicit constructor and Deconstruct take the ten values in the same order as the properties.
 */
using MemoryPack;

namespace BeltaZa.Framework.Netcode.Packets
{
    [MemoryPackable]
    public readonly partial record struct ChatMessagePacket
    {
        /// <summary>
        /// MemoryPack writes members in declaration order, so reordering, inserting or removing a
        /// property changes the byte layout that peers must agree on.
        /// </summary>
        public ulong MessageId { get; init; }
        public uint SenderClientId { get; init; }
        /// <summary>
        /// The three string members may be null, as in default(ChatMessagePacket), and nothing here
        /// checks them.
        /// </summary>
        public string SenderCallsign { get; init; }
        public byte SenderFactionId { get; init; }
        public uint ZoneId { get; init; }
        public uint SquadronId { get; init; }
        public string TargetCallsign { get; init; }
        public int ChannelKind { get; init; }
        public long TimestampUtc { get; init; }
        public string MessageBody { get; init; }

        /// <summary>
        /// Each parameter shares a property's name, so the body uses this. to tell them apart and
        /// copies every value unchanged.
        /// </summary>
        public ChatMessagePacket(
            ulong MessageId,
            uint SenderClientId,
            string SenderCallsign,
            byte SenderFactionId,
            uint ZoneId,
            uint SquadronId,
            string TargetCallsign,
            int ChannelKind,
            long TimestampUtc,
            string MessageBody)
        {
            this.MessageId = MessageId;
            this.SenderClientId = SenderClientId;
            this.SenderCallsign = SenderCallsign;
            this.SenderFactionId = SenderFactionId;
            this.ZoneId = ZoneId;
            this.SquadronId = SquadronId;
            this.TargetCallsign = TargetCallsign;
            this.ChannelKind = ChannelKind;
            this.TimestampUtc = TimestampUtc;
            this.MessageBody = MessageBody;
        }

        /// <summary>
        /// Supports positional deconstruction, for example var (id, sender, _, _, _, _, _, _, _,
        /// body) = packet;
        /// </summary>
        public void Deconstruct(
            out ulong MessageId,
            out uint SenderClientId,
            out string SenderCallsign,
            out byte SenderFactionId,
            out uint ZoneId,
            out uint SquadronId,
            out string TargetCallsign,
            out int ChannelKind,
            out long TimestampUtc,
            out string MessageBody)
        {
            MessageId = this.MessageId;
            SenderClientId = this.SenderClientId;
            SenderCallsign = this.SenderCallsign;
            SenderFactionId = this.SenderFactionId;
            ZoneId = this.ZoneId;
            SquadronId = this.SquadronId;
            TargetCallsign = this.TargetCallsign;
            ChannelKind = this.ChannelKind;
            TimestampUtc = this.TimestampUtc;
            MessageBody = this.MessageBody;
        }
    }
}
