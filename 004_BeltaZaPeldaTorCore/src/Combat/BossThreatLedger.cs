using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Stores the damage threat ledger for a capital boss fight room.
/// Evaluates top threat-score players for artillery targeting priority:
/// 2.5x weighting for Siege Artillery, 1.5x for Assault Hybrid, 1.0x for other frames.
/// Decays threat scores over time.
/// </summary>
public sealed class BossThreatLedger
{
    public const int MaxTrackedPilots = 32;
    public const float SiegeArtilleryThreatMultiplier = 2.5f;

    private readonly BossThreatRecord[] _records = new BossThreatRecord[MaxTrackedPilots];
    private int _count = 0;

    /// <summary>
    /// Gets a read-only span of active threat records.
    /// </summary>
    public ReadOnlySpan<BossThreatRecord> Records => _records.AsSpan(0, _count);

    public int TrackedPilotCount => _count;

    /// <summary>
    /// Records incoming damage against a boss, applying class-weighted threat priority scaling.
    /// </summary>
    public void AddDamageThreat(uint pilotId, FrameRole role, float damage, bool isSiegeArtillery, Vector3 position)
    {
        // The siege artillery flag takes precedence over the frame role, so a siege shot from an
        // assault hybrid still gets 2.5x.
        float multiplier = 1.0f;
        if (isSiegeArtillery)
        {
            multiplier = SiegeArtilleryThreatMultiplier;
        }
        else if (role == FrameRole.AssaultHybrid)
        {
            multiplier = 1.5f;
        }

        // Every damage event adds at least 1 threat, so even zero damage enrolls the pilot in the
        // ledger.
        float threatScore = MathF.Max(1f, damage * multiplier);

        ApplyThreat(pilotId, role, threatScore, position);
    }

    /// <summary>
    /// Records supportive combat threat accumulation from repair actions.
    /// </summary>
    public void AddSupportThreat(uint pilotId, float repairAmount, Vector3 position)
    {
        // Repairs weigh 0.75 per point, with a floor of 1; a 40 HP repair adds 30 threat.
        float threatScore = MathF.Max(1f, repairAmount * 0.75f);
        ApplyThreat(pilotId, FrameRole.SupportVtol, threatScore, position);
    }

    /// <summary>
    /// Decays all recorded threat scores by a constant rate per second.
    /// </summary>
    public void DecayThreat(float deltaSeconds, float decayRatePerSecond = 5.0f)
    {
        float decayAmount = decayRatePerSecond * deltaSeconds;
        for (int i = 0; i < _count; i++)
        {
            // Decay floors each score at 0 but never removes records, so slots stay taken by idle
            // pilots.
            _records[i] = _records[i].WithThreatDelta(-decayAmount, _records[i].LastPosition);
        }
    }

    /// <summary>
    /// Identifies the player entity with the highest threat score within range.
    /// </summary>
    public uint GetHighestThreatTarget(Vector3 bossPosition, float maxRangeMeters)
    {
        // Returns 0 when the ledger is empty or every pilot is out of range or at zero threat, so
        // callers must treat 0 as no target.
        uint bestPilotId = 0;
        float highestScore = 0f;

        for (int i = 0; i < _count; i++)
        {
            ref readonly var record = ref _records[i];
            // Records not strictly above the current best are skipped before the distance check,
            // so ties keep the earlier record and the square root is spared.
            if (record.ThreatScore <= highestScore)
            {
                continue;
            }

            float distance = (record.LastPosition - bossPosition).Length();
            if (distance <= maxRangeMeters)
            {
                highestScore = record.ThreatScore;
                bestPilotId = record.PilotId;
            }
        }

        return bestPilotId;
    }

    /// <summary>
    /// Retrieves the total threat score for a given pilot.
    /// </summary>
    public float GetThreatScore(uint pilotId)
    {
        for (int i = 0; i < _count; i++)
        {
            if (_records[i].PilotId == pilotId)
            {
                return _records[i].ThreatScore;
            }
        }

        return 0f;
    }

    /// <summary>
    /// Pilot ids stay unique in the ledger because an existing record is always updated before a
    /// new one is appended.
    /// </summary>
    private void ApplyThreat(uint pilotId, FrameRole role, float deltaThreat, Vector3 position)
    {
        for (int i = 0; i < _count; i++)
        {
            if (_records[i].PilotId == pilotId)
            {
                // A repeat pilot keeps the role from its first record; only score and position
                // update.
                _records[i] = _records[i].WithThreatDelta(deltaThreat, position);
                return;
            }
        }

        // Once 32 pilots are tracked, threat from any new pilot is silently dropped.
        if (_count < MaxTrackedPilots)
        {
            _records[_count++] = new BossThreatRecord(pilotId, deltaThreat, role, position);
        }
    }
}
