using BeltaZa.Framework.Math;
using System;

namespace BeltaZa.Framework.Netcode.Simulation;

/// <summary>
/// Fixed-size slot pool; the same seed and profile replay identical loss, jitter and duplication
/// decisions.
/// </summary>
public sealed class NetworkFaultSimulator<T> where T : struct
{
    private readonly QueuedPacket[] _slots;
    private readonly int _capacity;
    
    private NetworkFaultProfile _profile;
    private Xoroshiro128StarStar _prng;

    // 60 ticks per second = 16.666ms per tick
    // 1 millisecond = 60 / 1000 = 0.06 ticks
    private const float MillisecondsToTicks = 0.06f;

    public NetworkFaultSimulator(int capacity, NetworkFaultProfile profile, ulong seed = 1337)
    {
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(capacity, 0);
        _capacity = capacity;
        _slots = new QueuedPacket[capacity];
        _profile = profile;
        _prng = Xoroshiro128StarStar.Create(seed);
    }

    public NetworkFaultProfile Profile => _profile;

    public void SetProfile(NetworkFaultProfile profile) => _profile = profile;

    public bool Enqueue(uint currentTick, in T packet)
    {
        // Deterministic packet loss decision
        if (_profile.PacketLossRatio > 0f && _prng.RollProbability(_profile.PacketLossRatio))
        {
            return false; // Packet dropped mid-transit
        }

        uint deliveryTick = CalculateDeliveryTick(currentTick);
        
        bool success = TryInsertSlot(deliveryTick, packet);

        // Deterministic duplication decision
        // A duplicate is simulated by scheduling a second copy of the packet exactly +1 tick apart.
        // This safely forces the network handler to process the same struct ID sequence twice.
        if (success && _profile.DuplicationRatio > 0f && _prng.RollProbability(_profile.DuplicationRatio))
        {
            // The duplicate only happens after the original was stored, and its own insert result
            // is ignored, so a full queue silently keeps just the original.
            TryInsertSlot(deliveryTick + 1, packet);
        }

        return success;
    }

    public int DequeueReady(uint currentTick, Span<T> destination)
    {
        int consumed = 0;
        int maxConsumable = destination.Length;

        // Stops early once the destination is full; remaining ready packets stay queued for a
        // later call.
        for (int i = 0; i < _capacity && consumed < maxConsumable; i++)
        {
            // Packets come out in slot order, not delivery-tick order, so jittered packets can be
            // reordered.
            if (!_slots[i].IsActive || _slots[i].DeliveryTick > currentTick)
                continue;

            destination[consumed] = _slots[i].Payload;
            _slots[i] = default; // Zero out the slot to clear
            consumed++;
        }

        return consumed;
    }

    public void Clear() => Array.Clear(_slots!, 0, _capacity);

    private uint CalculateDeliveryTick(uint currentTick)
    {
        // Convert base latency and jitter window into target tick counts
        float totalLatencyMs = _profile.LatencyMs * MillisecondsToTicks;

        float jitterOffsetMs = 0f;
        if (_profile.JitterMs > 0f)
        {
            // Jitter is symmetrical: can roll between -JitterMs and +JitterMs
            float randomJitterMs = _prng.NextSingle(-_profile.JitterMs, _profile.JitterMs);
            jitterOffsetMs = randomJitterMs * MillisecondsToTicks;
        }

        // Example: 40 ms latency with +10 ms jitter gives 2.4 + 0.6 = 3.0, so delivery is three
        // ticks later.
        int totalTickOffset = (int)MathF.Round(totalLatencyMs + jitterOffsetMs);

        // Floor at 0 so packets don't arrive in the past (negative latency in outbound sims is stripped)
        if (totalTickOffset < 0)
        {
            totalTickOffset = 0;
        }

        return currentTick + (uint)totalTickOffset;
    }

    private bool TryInsertSlot(uint deliveryTick, in T packet)
    {
        // Returns false when no slot is free, so the packet is lost as overflow.
        for (int i = 0; i < _capacity; i++)
        {
            if (!_slots[i].IsActive)
            {
                _slots[i] = new QueuedPacket(deliveryTick, packet);
                return true;
            }
        }

        // Queue is completely saturated. Dropped structurally as overflow.
        return false;
    }

    private readonly struct QueuedPacket
    {
        public readonly uint DeliveryTick;
        public readonly T Payload;
        public readonly bool IsActive;

        public QueuedPacket(uint deliveryTick, in T payload)
        {
            DeliveryTick = deliveryTick;
            Payload = payload;
            IsActive = true;
        }
    }
}
