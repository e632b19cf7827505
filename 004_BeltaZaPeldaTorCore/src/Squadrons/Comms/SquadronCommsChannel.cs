using System;
using System.Collections.Generic;

namespace BeltaZa.PeldaTor.Core.Squadrons.Comms;

/// <summary>
/// Fixed-capacity ring buffer for tactical squadron chat and order callouts.
///
/// Avoids dynamic List allocations so comms routing stays allocation-free during the simulation.
/// </summary>
public sealed class SquadronCommsChannel
{
    /// <summary>
    /// Maximum capacity of buffered squadron callouts.
    /// </summary>
    public const int MaxBufferedOrders = 16;

    /// <summary>
    /// Maximum capacity of buffered squadron chat messages.
    /// </summary>
    public const int MaxBufferedMessages = 32;

    /// <summary>
    /// Anti-spam rate limit in milliseconds between consecutive callouts from the same pilot.
    /// </summary>
    public const ulong OrderRateLimitMs = 500;

    /// <summary>
    /// Anti-spam rate limit in milliseconds between consecutive chat lines from the same pilot.
    /// </summary>
    public const ulong MessageRateLimitMs = 250;

    private readonly SquadronCalloutOrder[] _orders = new SquadronCalloutOrder[MaxBufferedOrders];
    private readonly SquadronChatMessage[] _messages = new SquadronChatMessage[MaxBufferedMessages];

    private int _orderHead;
    private int _orderCount;

    private int _messageHead;
    private int _messageCount;

    public int OrderCount => _orderCount;
    public int MessageCount => _messageCount;

    /// <summary>
    /// Attempts to broadcast a tactical order (SOS, Enemy Spotted) with anti-spam rate limiting.
    /// </summary>
    public bool TryBroadcastOrder(in SquadronCalloutOrder order)
    {
        if (order.Kind == SquadronCalloutKind.None)
        {
            return false;
        }

        // Anti-spam check: search last 8 orders for same sender
        int scanned = Math.Min(_orderCount, 8);
        for (int i = 0; i < scanned; i++)
        {
            // Walks back from the newest entry; adding MaxBufferedOrders before the modulo keeps
            // the index non-negative, e.g. head 0, i 0 gives (0 - 1 + 16) % 16 = 15.
            int idx = (_orderHead - 1 - i + MaxBufferedOrders) % MaxBufferedOrders;
            ref readonly SquadronCalloutOrder existing = ref _orders[idx];
            // Only the sender's most recent callout among the last 8 counts; older entries from
            // the same pilot are not checked once a match is found.
            if (existing.SenderPilotId == order.SenderPilotId)
            {
                // A callout exactly OrderRateLimitMs after the previous one is accepted, e.g.
                // previous 1000 allows 1500 but rejects 1499.
                if (order.TimestampUtc < existing.TimestampUtc + OrderRateLimitMs)
                {
                    return false; // Rate limited
                }
                break;
            }
        }

        // When the buffer is full this overwrites the oldest entry, because the head then points
        // at the oldest slot.
        _orders[_orderHead] = order;
        _orderHead = (_orderHead + 1) % MaxBufferedOrders;
        // The count saturates at capacity so readers never walk past the 16 stored entries.
        if (_orderCount < MaxBufferedOrders)
        {
            _orderCount++;
        }
        return true;
    }

    /// <summary>
    /// Attempts to broadcast a squadron text chat line with anti-spam rate limiting.
    /// </summary>
    public bool TryBroadcastMessage(in SquadronChatMessage message)
    {
        // Null and empty chat lines are rejected before any rate-limit state is read.
        if (string.IsNullOrEmpty(message.Text))
        {
            return false;
        }

        // Only the last 8 of the 32 buffered lines are scanned, so a sender whose previous line is
        // older than that is not rate limited.
        int scanned = Math.Min(_messageCount, 8);
        for (int i = 0; i < scanned; i++)
        {
            int idx = (_messageHead - 1 - i + MaxBufferedMessages) % MaxBufferedMessages;
            ref readonly SquadronChatMessage existing = ref _messages[idx];
            if (existing.SenderPilotId == message.SenderPilotId)
            {
                // Lines exactly MessageRateLimitMs apart pass, e.g. 2000 then 2250.
                if (message.TimestampUtc < existing.TimestampUtc + MessageRateLimitMs)
                {
                    return false; // Rate limited
                }
                break;
            }
        }

        _messages[_messageHead] = message;
        _messageHead = (_messageHead + 1) % MaxBufferedMessages;
        if (_messageCount < MaxBufferedMessages)
        {
            _messageCount++;
        }
        return true;
    }

    /// <summary>
    /// Retrieves the latest tactical callout order if any is active.
    /// </summary>
    public SquadronCalloutOrder LatestOrder
    {
        get
        {
            if (_orderCount == 0)
            {
                return default;
            }

            int latestIdx = (_orderHead - 1 + MaxBufferedOrders) % MaxBufferedOrders;
            return _orders[latestIdx];
        }
    }

    /// <summary>
    /// Zero-allocation reader of recent chat lines (iterates backwards).
    /// </summary>
    public int CopyRecentMessages(Span<SquadronChatMessage> destination)
    {
        // Copies newest first and never more than the stored count, so a larger destination is
        // left partly untouched.
        int toCopy = Math.Min(destination.Length, _messageCount);
        for (int i = 0; i < toCopy; i++)
        {
            int idx = (_messageHead - 1 - i + MaxBufferedMessages) % MaxBufferedMessages;
            destination[i] = _messages[idx];
        }
        return toCopy;
    }

    /// <summary>
    /// Only indices are reset; old entries stay in the arrays but are unreachable until
    /// overwritten.
    /// </summary>
    public void Clear()
    {
        _orderHead = 0;
        _orderCount = 0;
        _messageHead = 0;
        _messageCount = 0;
    }
}
