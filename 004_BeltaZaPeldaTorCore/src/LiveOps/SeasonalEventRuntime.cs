using System;
using System.Linq;
using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.LiveOps;

/// <summary>Defines a competitive seasonal festival event participant farm state.</summary>
public readonly record struct PlayerEventFarmState(
    uint EventId,
    uint DailyTokensEarned,
    uint LastResetDayUtc,
    uint TotalTokensEarned)
{
    private const long SecondsPerDay = 24L * 60L * 60L;

    /// <summary>Initializes new empty seasonal counters for a player.</summary>
    public static PlayerEventFarmState CreateInitial(uint eventId, long currentUtcSeconds = 0L)
    {
        // Whole UTC days since the epoch, so 172800 seconds gives day 2.
        uint dayUtc = (uint)(currentUtcSeconds / SecondsPerDay);
        return new PlayerEventFarmState(eventId, 0u, dayUtc, 0u);
    }

    /// <summary>Attempts to register event token earnings subject to daily caps. Returns success status and tokens added.</summary>
    public bool TryAddTokens(uint requestedTokens, uint dailyCap, long currentUtcSeconds, out PlayerEventFarmState updatedState, out uint tokensAdded)
    {
        uint currentDayUtc = (uint)(currentUtcSeconds / SecondsPerDay);
        // A later UTC day treats the stored count as zero without changing state yet. An earlier
        // day keeps the stored count.
        uint effectiveDailyTokens = currentDayUtc > LastResetDayUtc ? 0u : DailyTokensEarned;

        if (effectiveDailyTokens >= dailyCap)
        {
            // Saves the day rollover even when the cap blocks the grant, so the zeroed counter is
            // stored and not recomputed from a stale day.
            updatedState = currentDayUtc > LastResetDayUtc ? this with { DailyTokensEarned = 0u, LastResetDayUtc = currentDayUtc } : this;
            tokensAdded = 0u;
            return false;
        }

        // Cannot underflow, because effectiveDailyTokens < dailyCap here. With cap 100, earned 70
        // and a request of 50, the remainder is 30 and 30 tokens are added.
        uint capacityRemainder = dailyCap - effectiveDailyTokens;
        tokensAdded = Math.Min(requestedTokens, capacityRemainder);

        updatedState = new PlayerEventFarmState(
            EventId: EventId,
            DailyTokensEarned: effectiveDailyTokens + tokensAdded,
            LastResetDayUtc: currentDayUtc,
            TotalTokensEarned: TotalTokensEarned + tokensAdded);

        // A request of zero returns false, but updatedState still carries the new day.
        return tokensAdded > 0u;
    }
}

/// <summary>Immutable definition of a server-driven seasonal festival event duration.</summary>
public readonly record struct SeasonalEventDefinition(
    uint EventId,
    string Name,
    SeasonalEventKind Kind,
    long StartUtcSeconds,
    long EndUtcSeconds,
    uint DailyFarmCap,
    uint EventCurrencyItemId,
    bool IsEnabled = true,
    uint ThemedShaderVariantId = 0u,
    bool RemixEnabled = false)
{
    /// <summary>True when the current UTC clock falls within the active duration window.</summary>
    public bool IsActive(long currentUtcSeconds) => IsEnabled && currentUtcSeconds >= StartUtcSeconds && currentUtcSeconds < EndUtcSeconds;

    /// <summary>Calculates remaining active duration in seconds relative to the current clock.</summary>
    public long GetRemainingSeconds(long currentUtcSeconds) => currentUtcSeconds < EndUtcSeconds ? EndUtcSeconds - currentUtcSeconds : 0L;
}
