/*
 * Tracks, for one hostile, up to eight entities, each with an accumulated threat score and the
 * time since its last damage or healing. Damage and healing add threat through AddOrUpdateThreat.
 * StepDecay drains every score each fixed tick and drops entries that are emptied or stale.
 * ResolveHighestThreatTarget picks the id to chase, and 0 means none. Live entries stay packed in
 * slots 0 to _count-1, and removal shifts later slots down.
 */
using System;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Server-authoritative aggregate damage/threat proximity scoring tracking mapping for NPC hostiles.
/// Bounded to maximum 8 tracked target slots. Zero allocation inside active tick loops.
/// </summary>
public sealed class ThreatAggroTable
{
    public const int MaxTrackedTargets = 8;

    /// <summary>
    /// Slots at and beyond _count are kept at default.
    /// </summary>
    private readonly ThreatEntry[] _entries = new ThreatEntry[MaxTrackedTargets];
    private int _count;

    public int Count => _count;

    public ThreatAggroTable()
    {
    }

    private struct ThreatEntry
    {
        public uint EntityId;
        public float ThreatScore;
        public float TimeSinceActiveSeconds;

        public ThreatEntry(uint entityId, float threatScore, float timeSinceActiveSeconds)
        {
            EntityId = entityId;
            ThreatScore = threatScore;
            TimeSinceActiveSeconds = timeSinceActiveSeconds;
        }
    }

    public void RecordDamage(uint attackerId, float damage, float distanceMeters)
    {
        // Id 0 is rejected because ResolveHighestThreatTarget returns 0 to mean no target.
        if (attackerId == 0u || damage <= 0.0f)
        {
            return;
        }

        // Distance proximity weighting factor decays as target moves further away
        float distanceWeight = 100.0f / (1.0f + MathF.Max(0.0f, distanceMeters));
        // Taking 50 damage at 9 m adds 50 + 100 / 10 = 60. A negative distance counts as 0, so the
        // bonus never exceeds 100.
        float addedThreat = damage + distanceWeight;

        AddOrUpdateThreat(attackerId, addedThreat);
    }

    public void RecordHealing(uint healerId, float healAmount)
    {
        if (healerId == 0u || healAmount <= 0.0f)
        {
            return;
        }

        // Healing counts at 75%, so a heal of 200 adds 150.
        float addedThreat = healAmount * 0.75f;
        AddOrUpdateThreat(healerId, addedThreat);
    }

    public void StepDecay(float fixedDeltaTimeSeconds, float decayRatePerSecond = 8.0f)
    {
        // Decay is linear: at the default 8 per second, a score of 100 drains in 12.5 s. An entry
        // also goes after 20 s without new activity, even with a positive score.
        float decayFactor = decayRatePerSecond * fixedDeltaTimeSeconds;

        // The loop walks backward so that RemoveAt's shift moves only already visited entries.
        for (int i = _count - 1; i >= 0; --i)
        {
            _entries[i].ThreatScore -= decayFactor;
            _entries[i].TimeSinceActiveSeconds += fixedDeltaTimeSeconds;

            if (_entries[i].ThreatScore <= 0.0f || _entries[i].TimeSinceActiveSeconds >= 20.0f)
            {
                RemoveAt(i);
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public uint ResolveHighestThreatTarget()
    {
        // An empty table yields 0, which StepTick treats as no target.
        if (_count == 0)
        {
            return 0u;
        }

        uint highestId = 0u;
        float highestScore = float.NegativeInfinity;

        for (int i = 0; i < _count; ++i)
        {
            // The strict comparison lets ties keep the lowest slot. Starting at negative infinity
            // guarantees the first entry is taken.
            if (_entries[i].ThreatScore > highestScore)
            {
                highestScore = _entries[i].ThreatScore;
                highestId = _entries[i].EntityId;
            }
        }

        return highestId;
    }

    public void Clear()
    {
        for (int i = 0; i < _count; ++i)
        {
            _entries[i] = default;
        }

        _count = 0;
    }

    private void AddOrUpdateThreat(uint entityId, float addedThreat)
    {
        for (int i = 0; i < _count; ++i)
        {
            if (_entries[i].EntityId == entityId)
            {
                // A known entity accumulates threat, and its idle timer restarts.
                _entries[i].ThreatScore += addedThreat;
                _entries[i].TimeSinceActiveSeconds = 0.0f;
                return;
            }
        }

        if (_count < MaxTrackedTargets)
        {
            _entries[_count] = new ThreatEntry(entityId, addedThreat, 0.0f);
            _count++;
        }
        else
        {
            // With all slots full, the new entity replaces the lowest score only if it beats it.
            // If the lowest is 30, a new 45 evicts it, while a new 20 is discarded.
            int lowestIndex = 0;
            float lowestScore = _entries[0].ThreatScore;

            for (int i = 1; i < _count; ++i)
            {
                if (_entries[i].ThreatScore < lowestScore)
                {
                    lowestScore = _entries[i].ThreatScore;
                    lowestIndex = i;
                }
            }

            if (addedThreat > lowestScore)
            {
                _entries[lowestIndex] = new ThreatEntry(entityId, addedThreat, 0.0f);
            }
        }
    }

    private void RemoveAt(int index)
    {
        for (int i = index; i < _count - 1; ++i)
        {
            _entries[i] = _entries[i + 1];
        }

        // Clears the vacated last slot so slots past _count stay default.
        _entries[_count - 1] = default;
        _count--;
    }
}
