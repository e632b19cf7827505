/*
 * Routes chat messages to registered participants. Each message has its body checked for content,
 * is charged against the sender's rate-limit bucket, has its body masked and is stamped with the
 * sender's registered identity. It then goes either to one whisper target or to every participant
 * matching the channel. Participants live in a map keyed by client ID, while rate and ignore state
 * sit in the moderation filter exposed through ModerationFilter. Recipient IDs go into a
 * caller-supplied span whose length caps how many clients receive a message.
 */
using System;
using System.Collections.Generic;

namespace BeltaZa.PeldaTor.Core.Chat;

/// <summary>
/// Broadcast and direct whisper router enforcing faction, zone and squadron channel boundaries,
/// ignore lists, and policy moderation.
/// </summary>
public sealed class ChatRouter
{
    private readonly Dictionary<uint, ChatParticipant> _participants = new();
    private readonly ChatModerationFilter _moderationFilter;

    /// <summary>
    /// A null argument gets a fresh filter owned here; pass a shared instance to keep its ignore
    /// lists and rate buckets visible to other code.
    /// </summary>
    public ChatRouter(ChatModerationFilter? moderationFilter = null)
    {
        _moderationFilter = moderationFilter ?? new ChatModerationFilter();
    }

    public ChatModerationFilter ModerationFilter => _moderationFilter;

    public int ParticipantCount => _participants.Count;

    /// <summary>
    /// Registering a client ID again replaces its earlier profile.
    /// </summary>
    public void RegisterParticipant(ChatParticipant participant)
    {
        _participants[participant.ClientId] = participant;
    }

    public bool UnregisterParticipant(uint clientId) => _participants.Remove(clientId);

    /// <summary>
    /// Unknown client IDs are left alone; a known one gets a changed copy, since ChatParticipant is
    /// immutable.
    /// </summary>
    public void UpdateParticipantZone(uint clientId, uint newZoneId)
    {
        if (_participants.TryGetValue(clientId, out var p))
        {
            _participants[clientId] = p with { ZoneId = newZoneId };
        }
    }

    public void UpdateParticipantSquadron(uint clientId, uint newSquadronId)
    {
        if (_participants.TryGetValue(clientId, out var p))
        {
            _participants[clientId] = p with { SquadronId = newSquadronId };
        }
    }

    /// <summary>
    /// Evaluates, filters, and writes eligible target client IDs into the buffer span.
    /// The count of target clients written to the span is returned through recipientsWritten.
    /// </summary>
    public ChatRouteResult TryRouteMessage(
        in ChatMessageRecord inboundMessage,
        Span<uint> recipientBuffer,
        out int recipientsWritten,
        out ChatMessageRecord sanitizedMessage)
    {
        recipientsWritten = 0;
        sanitizedMessage = default;

        // Empty or whitespace bodies are rejected before the rate check, so they cost no token.
        if (string.IsNullOrWhiteSpace(inboundMessage.MessageBody))
        {
            return ChatRouteResult.EmptyMessage;
        }

        // The bucket reads TimestampUtc as milliseconds and refills one token per second.
        if (!_moderationFilter.TryConsumeRateLimitToken(inboundMessage.SenderClientId, inboundMessage.TimestampUtc))
        {
            return ChatRouteResult.RateLimited;
        }

        string maskedBody = ChatModerationFilter.MaskSensitiveContent(inboundMessage.MessageBody);
        sanitizedMessage = inboundMessage with { MessageBody = maskedBody };

        // A registered sender's identity overrides what the client sent. An unregistered sender
        // keeps the inbound fields and is never written as a recipient, because it is not in the
        // map.
        if (_participants.TryGetValue(inboundMessage.SenderClientId, out var sender))
        {
            sanitizedMessage = sanitizedMessage with
            {
                SenderCallsign = sender.Callsign,
                SenderFactionId = sender.FactionId,
                ZoneId = sender.ZoneId,
                SquadronId = sender.SquadronId
            };
        }

        if (inboundMessage.Channel == ChatChannelKind.Whisper)
        {
            return RouteWhisper(in sanitizedMessage, recipientBuffer, out recipientsWritten);
        }

        recipientsWritten = RouteBroadcastChannels(in sanitizedMessage, recipientBuffer);
        return ChatRouteResult.Success;
    }

    private ChatRouteResult RouteWhisper(in ChatMessageRecord msg, Span<uint> buffer, out int written)
    {
        written = 0;
        ChatParticipant? targetParticipant = null;
        // This is a linear scan, so with duplicate callsigns the first match in dictionary order
        // wins.
        foreach (var kv in _participants)
        {
            if (string.Equals(kv.Value.Callsign, msg.TargetCallsign, StringComparison.OrdinalIgnoreCase))
            {
                targetParticipant = kv.Value;
                break;
            }
        }

        if (targetParticipant == null)
        {
            return ChatRouteResult.TargetNotFound;
        }

        // An ignore in either direction returns Success with nothing written, so the sender cannot
        // tell the whisper was dropped.
        if (_moderationFilter.IsIgnoredBidirectional(msg.SenderCallsign, targetParticipant.Value.Callsign))
        {
            return ChatRouteResult.Success; // Successfully swallowed silently
        }

        if (buffer.Length > 0)
        {
            buffer[0] = msg.SenderClientId; // Echo back to sender
            written = 1;
        }

        // A whisper to oneself writes only the echo, and a one-slot buffer also drops the target.
        if (buffer.Length > 1 && targetParticipant.Value.ClientId != msg.SenderClientId)
        {
            buffer[1] = targetParticipant.Value.ClientId;
            written = 2;
        }

        return ChatRouteResult.Success;
    }

    private int RouteBroadcastChannels(in ChatMessageRecord msg, Span<uint> buffer)
    {
        int written = 0;
        int maxCapacity = buffer.Length;

        foreach (var kv in _participants)
        {
            // Once the span is full, the remaining participants are skipped: a three-slot buffer
            // with five eligible participants returns 3.
            if (written >= maxCapacity)
            {
                break;
            }

            var p = kv.Value;

            // The sender is exempt from the ignore check, so it still receives its own message
            // when eligible for the channel.
            if (p.ClientId != msg.SenderClientId && _moderationFilter.IsIgnoredBidirectional(msg.SenderCallsign, p.Callsign))
            {
                continue;
            }

            if (IsEligibleForChannel(in msg, in p))
            {
                buffer[written++] = p.ClientId;
            }
        }

        return written;
    }

    private static bool IsEligibleForChannel(in ChatMessageRecord msg, in ChatParticipant p)
    {
        // Squadron ID 0 matches nobody, and channel values without a case route to no one.
        return msg.Channel switch
        {
            ChatChannelKind.Zone => p.ZoneId == msg.ZoneId,
            ChatChannelKind.Faction => p.FactionId == msg.SenderFactionId,
            ChatChannelKind.Squadron => msg.SquadronId != 0 && p.SquadronId == msg.SquadronId,
            ChatChannelKind.Trade => true,
            ChatChannelKind.SystemBroadcast => true,
            _ => false
        };
    }
}
