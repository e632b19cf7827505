using System;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Warfare.Ledger;

/// <summary>
/// Warfare contribution ledger managing dynamic pilot contribution metrics, military rank progression, and War Points.
/// Optimized for continuous 60Hz simulation world-ticks with zero-heap allocation state updates.
/// </summary>
public sealed class WarContributionLedger
{
    private const int DefaultCapacity = 256;
    private readonly WarContributionRecord[] _records;
    private int _count;

    /// <summary>
    /// Initializes a new instance of the <see cref="WarContributionLedger"/> class.
    /// </summary>
    /// <param name="capacity">The maximum number of pilot records.</param>
    public WarContributionLedger(int capacity = DefaultCapacity)
    {
        // Rejects zero or negative capacity; the array is sized once and never grows.
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(capacity, 0);
        _records = new WarContributionRecord[capacity];
        _count = 0;
    }

    /// <summary>
    /// Gets the number of registered pilot records.
    /// </summary>
    public int Count => _count;

    /// <summary>
    /// Gets the maximum capacity.
    /// </summary>
    public int Capacity => _records.Length;

    /// <summary>
    /// Clears all pilot records.
    /// </summary>
    public void Clear()
    {
        // Only the used prefix is cleared; slots past _count are never written.
        Array.Clear(_records, 0, _count);
        _count = 0;
    }

    /// <summary>
    /// Records asteroid structure or primary battlefield objective damage contribution (+0.1 pts/dmg).
    /// </summary>
    /// <param name="pilotId">Unique pilot character identifier.</param>
    /// <param name="factionId">Faction identifier.</param>
    /// <param name="damage">Structure objective damage amount.</param>
    public void RecordObjectiveDamage(ulong pilotId, byte factionId, float damage)
    {
        // Zero or negative amounts are ignored and do not register a new pilot.
        if (damage <= 0f)
        {
            return;
        }

        var index = GetOrAddPilotIndex(pilotId, factionId);
        // When the ledger is full, contributions from unregistered pilots are silently dropped,
        // while known pilots keep accruing.
        if (index < 0)
        {
            return;
        }

        ref var record = ref _records[index];
        float newObjDamage = record.ObjectiveDamage + damage;
        // War points are recomputed from cumulative totals, not incremented. For example, 1000
        // objective damage plus 2 kills gives 100 + 200 = 300 points, which is rank 0.
        uint wp = CalculateWarPoints(newObjDamage, record.EnemyPlayerDamage, record.EnemyKills, record.AllyHealing);

        // The stored factionId is replaced by the caller's value, so a pilot's faction follows the
        // most recent call.
        _records[index] = new WarContributionRecord(
            pilotId,
            factionId,
            newObjDamage,
            record.EnemyPlayerDamage,
            record.EnemyKills,
            record.AllyHealing,
            wp,
            CalculatePrestigeRank(wp));
    }

    /// <summary>
    /// Records enemy player PvP damage contribution (+0.2 pts/dmg).
    /// </summary>
    /// <param name="pilotId">Unique pilot character identifier.</param>
    /// <param name="factionId">Faction identifier.</param>
    /// <param name="damage">Enemy player damage amount.</param>
    public void RecordPlayerDamage(ulong pilotId, byte factionId, float damage)
    {
        if (damage <= 0f)
        {
            return;
        }

        var index = GetOrAddPilotIndex(pilotId, factionId);
        if (index < 0)
        {
            return;
        }

        ref var record = ref _records[index];
        float newPlayerDamage = record.EnemyPlayerDamage + damage;
        uint wp = CalculateWarPoints(record.ObjectiveDamage, newPlayerDamage, record.EnemyKills, record.AllyHealing);

        _records[index] = new WarContributionRecord(
            pilotId,
            factionId,
            record.ObjectiveDamage,
            newPlayerDamage,
            record.EnemyKills,
            record.AllyHealing,
            wp,
            CalculatePrestigeRank(wp));
    }

    /// <summary>
    /// Records enemy kill contribution (+100 pts/kill).
    /// </summary>
    /// <param name="pilotId">Unique pilot character identifier.</param>
    /// <param name="factionId">Faction identifier.</param>
    public void RecordEnemyKill(ulong pilotId, byte factionId)
    {
        var index = GetOrAddPilotIndex(pilotId, factionId);
        if (index < 0)
        {
            return;
        }

        ref var record = ref _records[index];
        // Kills need no positive check; each call always adds exactly one.
        uint newKills = record.EnemyKills + 1;
        uint wp = CalculateWarPoints(record.ObjectiveDamage, record.EnemyPlayerDamage, newKills, record.AllyHealing);

        _records[index] = new WarContributionRecord(
            pilotId,
            factionId,
            record.ObjectiveDamage,
            record.EnemyPlayerDamage,
            newKills,
            record.AllyHealing,
            wp,
            CalculatePrestigeRank(wp));
    }

    /// <summary>
    /// Records ally healing contribution (+0.15 pts/hp).
    /// </summary>
    /// <param name="pilotId">Unique pilot character identifier.</param>
    /// <param name="factionId">Faction identifier.</param>
    /// <param name="healing">Ally healing amount (hp).</param>
    public void RecordAllyHealing(ulong pilotId, byte factionId, float healing)
    {
        if (healing <= 0f)
        {
            return;
        }

        var index = GetOrAddPilotIndex(pilotId, factionId);
        if (index < 0)
        {
            return;
        }

        ref var record = ref _records[index];
        float newHealing = record.AllyHealing + healing;
        uint wp = CalculateWarPoints(record.ObjectiveDamage, record.EnemyPlayerDamage, record.EnemyKills, newHealing);

        _records[index] = new WarContributionRecord(
            pilotId,
            factionId,
            record.ObjectiveDamage,
            record.EnemyPlayerDamage,
            record.EnemyKills,
            newHealing,
            wp,
            CalculatePrestigeRank(wp));
    }

    /// <summary>
    /// Tries to retrieve the war contribution record matching the pilot ID.
    /// </summary>
    /// <param name="pilotId">Unique pilot character identifier.</param>
    /// <param name="record">The output war contribution record.</param>
    /// <returns>True if the pilot record was found, false otherwise.</returns>
    public bool TryGetPilotRecord(ulong pilotId, out WarContributionRecord record)
    {
        var index = FindPilotIndex(pilotId);
        if (index >= 0)
        {
            record = _records[index];
            return true;
        }
        record = default;
        return false;
    }

    /// <summary>
    /// Copies up to destination.Length top contributor records into the provided span, sorted by WarPoints descending.
    /// Zero-allocation via Span sorting.
    /// </summary>
    /// <param name="destination">The destination span.</param>
    /// <returns>The number of records copied.</returns>
    public int CopyTopContributors(Span<WarContributionRecord> destination)
    {
        // At most destination.Length records are returned; an empty ledger or an empty span
        // returns 0 without writing.
        int copyCount = Math.Min(_count, destination.Length);
        if (copyCount == 0)
        {
            return 0;
        }

        // Copy active records to destination
        _records.AsSpan(0, copyCount).CopyTo(destination);

        // Zero-allocation in-place sorting (Insertion Sort is excellent for small datasets)
        for (int i = 1; i < copyCount; i++)
        {
            var key = destination[i];
            int j = i - 1;
            // The strict comparison leaves equal scores in ledger order, so ties favour
            // earlier-registered pilots.
            while (j >= 0 && destination[j].WarPoints < key.WarPoints)
            {
                destination[j + 1] = destination[j];
                j--;
            }
            destination[j + 1] = key;
        }

        // Merge remaining records that outrank the current lowest entry
        for (int i = copyCount; i < _count; i++)
        {
            var candidate = _records[i];
            int j = copyCount - 1;
            if (candidate.WarPoints <= destination[j].WarPoints)
            {
                continue;
            }
            while (j > 0 && destination[j - 1].WarPoints < candidate.WarPoints)
            {
                destination[j] = destination[j - 1];
                j--;
            }
            destination[j] = candidate;
        }

        return copyCount;
    }

    /// <summary>
    /// Calculates total war points based on deterministic multipliers and clamped to range [0, 10000000].
    /// </summary>
    /// <param name="objDamage">Structure objective damage.</param>
    /// <param name="pvpDamage">PvP player damage.</param>
    /// <param name="kills">Player kills.</param>
    /// <param name="healing">Ally healing.</param>
    /// <returns>The validated war points total.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint CalculateWarPoints(float objDamage, float pvpDamage, uint kills, float healing)
    {
        // Each term is weighted. For example, 5000 PvP damage plus 3 kills gives 1000 + 300 = 1300
        // points.
        float points = (objDamage * 0.1f) + (pvpDamage * 0.2f) + (kills * 100f) + (healing * 0.15f);
        // The clamp bounds the result to 0 through 10,000,000 before the cast to uint.
        return (uint)Math.Clamp(points, 0f, 10000000f);
    }

    /// <summary>
    /// Determines the military prestige rank index based on total war points.
    /// 0: Private, 1: Specialist, 2: Petty Officer, 3: Senior Commander, 4: Grand Captain.
    /// </summary>
    /// <param name="warPoints">The cumulative war points.</param>
    /// <returns>Military rank index byte (0-4).</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static byte CalculatePrestigeRank(uint warPoints)
    {
        // Checks run from the highest threshold down, so the first match wins. For example, 1499
        // points is rank 1 and 1500 is rank 2.
        return warPoints switch
        {
            >= 7000u => 4, // Grand Captain
            >= 3500u => 3, // Senior Commander
            >= 1500u => 2, // Petty Officer
            >= 500u => 1,  // Specialist
            _ => 0,        // Private
        };
    }

    /// <summary>
    /// Pilots are keyed by pilotId alone; factionId only seeds the new record.
    /// </summary>
    private int GetOrAddPilotIndex(ulong pilotId, byte factionId)
    {
        var index = FindPilotIndex(pilotId);
        if (index >= 0)
        {
            return index;
        }

        if (_count >= _records.Length)
        {
            return -1;
        }

        // New pilots start at zero totals, rank 0, in the next free slot.
        var newIndex = _count++;
        _records[newIndex] = new WarContributionRecord(
            pilotId,
            factionId,
            0f,
            0f,
            0u,
            0f,
            0u,
            0);
        return newIndex;
    }

    private int FindPilotIndex(ulong pilotId)
    {
        // This is a linear scan over registered pilots, so every record call costs O(Count).
        for (var i = 0; i < _count; i++)
        {
            if (_records[i].PilotId == pilotId)
            {
                return i;
            }
        }
        return -1;
    }
}
