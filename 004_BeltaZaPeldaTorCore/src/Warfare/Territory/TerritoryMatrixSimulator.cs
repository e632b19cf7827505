/*
 * Holds a fixed set of eight territory nodes and up to sixteen supply convoys, seeds them with a
 * starting map, and advances convoy motion one 1/60-second tick at a time. Pilot presence is fed
 * per node through TerritoryMatrixResolver.StepNode. BuildTelemetry counts node ownership and
 * frontline pressure and asks TerritoryStatusFormatter for the banner text.
 * InitializeDefaultMatrix must be called first; before that every node holds its default value.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;
using BeltaZa.PeldaTor.Core.Warfare.CapitalShips;

namespace BeltaZa.PeldaTor.Core.Warfare.Territory;

/// <summary>
/// Authoritative macro-warfare matrix simulator managing dynamic territorial nodes, map telemetry, and convoy physics.
/// </summary>
public sealed class TerritoryMatrixSimulator
{
    private const int UniverseZoneCount = 8;
    private const int MaxConvoys = 16;
    private const float DeltaTimeSec = 1.0f / 60.0f;

    /// <summary>
    /// The array index is the slot used by ApplyPilotPresence, and the stored ZoneId is a separate
    /// value: slot 7 holds zone 42.
    /// </summary>
    private readonly TerritoryNodeState[] _nodes = new TerritoryNodeState[UniverseZoneCount];
    private readonly SupplyConvoyState[] _convoys = new SupplyConvoyState[MaxConvoys];
    private int _convoyCount;

    public ReadOnlySpan<TerritoryNodeState> Nodes => _nodes.AsSpan();
    /// <summary>
    /// Only the first _convoyCount slots are live. Convoys are never removed here, so the count
    /// only grows until InitializeDefaultMatrix resets it.
    /// </summary>
    public ReadOnlySpan<SupplyConvoyState> Convoys => _convoys.AsSpan(0, _convoyCount);

    public void InitializeDefaultMatrix()
    {
        _nodes[0] = new TerritoryNodeState(0, ZoneFaction.BeltaZaDirectorate, OutpostControlState.Secured, 1.0f, 0.0f, 0, 4, false);
        _nodes[1] = new TerritoryNodeState(10, ZoneFaction.BeltaZaDirectorate, OutpostControlState.Secured, 0.95f, 0.05f, 0, 4, false);
        _nodes[2] = new TerritoryNodeState(11, ZoneFaction.BeltaZaDirectorate, OutpostControlState.Secured, 0.85f, 0.15f, 0, 3, true);
        _nodes[3] = new TerritoryNodeState(12, ZoneFaction.BeltaZaDirectorate, OutpostControlState.Contested, 0.65f, 0.35f, 0, 2, true);
        
        _nodes[4] = new TerritoryNodeState(20, ZoneFaction.SovereignSyndicate, OutpostControlState.Secured, 0.0f, 1.0f, 0, 4, false);
        _nodes[5] = new TerritoryNodeState(21, ZoneFaction.SovereignSyndicate, OutpostControlState.Secured, 0.05f, 0.95f, 0, 4, false);
        _nodes[6] = new TerritoryNodeState(22, ZoneFaction.SovereignSyndicate, OutpostControlState.Contested, 0.30f, 0.70f, 0, 3, true);
        
        _nodes[7] = new TerritoryNodeState(42, ZoneFaction.Contested, OutpostControlState.Contested, 0.50f, 0.50f, 0, 2, true);
        
        _convoyCount = 0;
    }

    public void StepTick()
    {
        StepConvoys();
    }

    public bool DeploySupplyConvoy(uint convoyId, ZoneFaction faction, Vector3 startPos, Vector3 targetPos, float speedMps, bool isEscorted)
    {
        if (_convoyCount >= MaxConvoys) return false;
        // Each convoy starts at full health, and its speed is raised to at least 20, so a request
        // for 5 is stored as 20.
        _convoys[_convoyCount++] = new SupplyConvoyState(convoyId, faction, startPos, targetPos, 1.0f, MathF.Max(20.0f, speedMps), isEscorted);
        return true;
    }

    public void ApplyPilotPresence(int zoneIndex, int directoratePilots, int syndicatePilots)
    {
        // The unsigned cast rejects negative indices and anything from 8 up in one comparison.
        if ((uint)zoneIndex >= UniverseZoneCount) return;
        // Convoy arrivals are passed as zero, so only the pilot difference changes influence here.
        _nodes[zoneIndex] = TerritoryMatrixResolver.StepNode(_nodes[zoneIndex], directoratePilots, syndicatePilots, 0, 0);
    }

    public GlobalConflictMapTelemetry BuildTelemetry()
    {
        int dirCount = 0;
        int synCount = 0;
        int contestedCount = 0;
        float frontlinePressureSum = 0.0f;

        for (int i = 0; i < UniverseZoneCount; i++)
        {
            if (_nodes[i].ControllingFaction == ZoneFaction.BeltaZaDirectorate) dirCount++;
            else if (_nodes[i].ControllingFaction == ZoneFaction.SovereignSyndicate) synCount++;
            else contestedCount++;

            if (_nodes[i].IsFrontlineBorder)
            {
                frontlinePressureSum += _nodes[i].FrontlinePressure;
            }
        }

        // Pressure from frontline nodes is summed, divided by 4 and clamped to [0,1]. It is
        // reported only when some node is neither Directorate nor Syndicate; otherwise it is zero.
        float avgFrontlinePressure = contestedCount > 0 ? Math.Clamp(frontlinePressureSum / 4.0f, 0.0f, 1.0f) : 0.0f;
        string statusMsg = TerritoryStatusFormatter.FormatGlobalConflictStatus(dirCount, synCount);

        return new GlobalConflictMapTelemetry(dirCount, synCount, contestedCount, avgFrontlinePressure, statusMsg, _nodes);
    }

    private void StepConvoys()
    {
        for (int i = 0; i < _convoyCount; i++)
        {
            ref var convoy = ref _convoys[i];
            // Convoys reported as destroyed or arrived stay in the array but are skipped.
            if (convoy.IsDestroyed || convoy.HasArrived) continue;

            var dirVector = convoy.DestinationPosition - convoy.CurrentPosition;
            float dist = dirVector.Length();
            if (dist <= 0.001f) continue;

            var normalizedDir = dirVector / dist;
            var displacement = normalizedDir * (convoy.SpeedMps * DeltaTimeSec);

            // If one tick's step would reach or pass the destination, the convoy is placed exactly
            // on it instead of overshooting. At speed 20 a tick moves about 0.333, so a convoy 0.2
            // away lands on the target.
            if (displacement.Length() >= dist)
            {
                convoy = new SupplyConvoyState(convoy.ConvoyId, convoy.ControllingFaction, convoy.DestinationPosition, convoy.DestinationPosition, convoy.HealthRatio, convoy.SpeedMps, convoy.IsEscorted);
            }
            else
            {
                convoy = new SupplyConvoyState(convoy.ConvoyId, convoy.ControllingFaction, convoy.CurrentPosition + displacement, convoy.DestinationPosition, convoy.HealthRatio, convoy.SpeedMps, convoy.IsEscorted);
            }
        }
    }
}
