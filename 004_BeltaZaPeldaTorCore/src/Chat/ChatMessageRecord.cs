/*
 * Converts a chat message between this immutable domain form and the netcode packet form, field
 * for field in the same order; only the channel changes type, going to an int on the wire and back
 * to the enum.
 */
namespace BeltaZa.PeldaTor.Core.Chat;

/// <summary>
/// Immutable domain record of a chat message across the MMO server.
/// </summary>
public readonly record struct ChatMessageRecord(
    ulong MessageId,
    uint SenderClientId,
    string SenderCallsign,
    byte SenderFactionId,
    uint ZoneId,
    uint SquadronId,
    string TargetCallsign,
    ChatChannelKind Channel,
    long TimestampUtc,
    string MessageBody)
{
    /// <summary>
    /// The int cast keeps the enum's numeric value, so both ends must share that numbering.
    /// </summary>
    public BeltaZa.Framework.Netcode.Packets.ChatMessagePacket ToPacket() => new(
        MessageId,
        SenderClientId,
        SenderCallsign,
        SenderFactionId,
        ZoneId,
        SquadronId,
        TargetCallsign,
        (int)Channel,
        TimestampUtc,
        MessageBody);

    /// <summary>
    /// The cast back is unchecked, so an int with no named member still becomes a ChatChannelKind
    /// value.
    /// </summary>
    public static ChatMessageRecord FromPacket(in BeltaZa.Framework.Netcode.Packets.ChatMessagePacket packet) => new(
        packet.MessageId,
        packet.SenderClientId,
        packet.SenderCallsign,
        packet.SenderFactionId,
        packet.ZoneId,
        packet.SquadronId,
        packet.TargetCallsign,
        (ChatChannelKind)packet.ChannelKind,
        packet.TimestampUtc,
        packet.MessageBody);
}
