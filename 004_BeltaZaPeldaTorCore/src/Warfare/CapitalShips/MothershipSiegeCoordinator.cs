/*
 * Runs a mothership siege on top of a MothershipSimulator. The coordinator owns three shield relay
 * pylons placed in a ring around the start point, a patrol route of up to 16 waypoints, and a
 * contribution ledger. Initialize must be called before StepTick, and StepTick moves the ship
 * before stepping the simulator. The mothership ignores subsystem and hull damage while any pylon
 * survives. Accepted damage is scaled by frame role and credited in the ledger to the pilot and
 * faction that dealt it.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Warfare.Ledger;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.CapitalShips;

public sealed class MothershipSiegeCoordinator
{
    private readonly MothershipSimulator _mothershipSimulator = new();
    private readonly ShieldRelayPylonState[] _pylons = new ShieldRelayPylonState[PylonCount];
    private readonly Vector3[] _splineWaypoints = new Vector3[MaxSplineWaypoints];
    private readonly WarContributionLedger _ledger = new(256);

    private float _patrolSpeedMps = 25.0f;
    private int _defendingCarrierWings = 4;
    private ZoneFaction _invadingFaction = ZoneFaction.Neutral;

    private int _waypointCount;
    private int _currentWaypointIndex;

    // --- CONSTANTS ---
    public const float BomberObjectiveMultiplier = 2.5f;
    public const float AssaultSiegeArtilleryMultiplier = 2.0f;
    public const float InterceptorScreenMultiplier = 2.0f;
    public const float SupportRepairMultiplier = 1.5f;
    private const int MaxSplineWaypoints = 16;
    private const int PylonCount = 3;
    /// <summary>
    /// One sixtieth of a second, the same tick length the simulator uses for regeneration and point
    /// defense.
    /// </summary>
    private const float TickDeltaSec = 0.016666668f;

    // --- PUBLIC QUERIES ---
    public MothershipSimulator Simulator => _mothershipSimulator;
    public ReadOnlySpan<ShieldRelayPylonState> Pylons => _pylons.AsSpan();
    public WarContributionLedger Ledger => _ledger;
    public ZoneFaction InvadingFaction => _invadingFaction;
    public int DefendingCarrierWings => _defendingCarrierWings;
    public bool AreShieldRelayPylonsActive => CountActivePylons() > 0;

    public void Initialize(
        in MothershipConfig config,
        ReadOnlySpan<Vector3> patrolWaypoints,
        float patrolSpeedMps = 25.0f,
        float pylonMaxHealth = 25000.0f)
    {
        _invadingFaction = config.Faction;
        // Speeds below 1 m/s, including zero or negative values, are raised to 1 m/s, so patrol
        // movement never stalls at a positive waypoint distance.
        _patrolSpeedMps = Math.Max(1.0f, patrolSpeedMps);
        // Every Initialize resets the screen to four carrier wings and clears the ledger, so a
        // coordinator can be reused for a fresh siege.
        _defendingCarrierWings = 4;
        _ledger.Clear();

        // Waypoints beyond the 16th are dropped. With fewer than two waypoints,
        // AdvancePatrolSpline never moves the ship.
        _waypointCount = Math.Min(patrolWaypoints.Length, MaxSplineWaypoints);
        for (int i = 0; i < _waypointCount; i++)
        {
            _splineWaypoints[i] = patrolWaypoints[i];
        }

        // With no waypoints, the ship and its pylons are placed around the origin.
        Vector3 initialPosition = _waypointCount > 0 ? _splineWaypoints[0] : Vector3.Zero;
        _currentWaypointIndex = 0;

        _mothershipSimulator.Initialize(in config, initialPosition, Quaternion.Identity);
        InitializePylons(initialPosition, pylonMaxHealth);
    }

    public void StepTick()
    {
        // A destroyed ship stops patrolling as well as simulating, so its position freezes.
        if (_mothershipSimulator.Phase == MothershipPhaseKind.Destroyed)
        {
            return;
        }

        AdvancePatrolSpline();
        _mothershipSimulator.StepTick();
    }

    public int CountActivePylons()
    {
        int count = 0;
        for (int i = 0; i < PylonCount; i++)
        {
            if (!_pylons[i].IsDestroyed) count++;
        }
        return count;
    }

    public bool ApplyDamageToPylon(
        uint pylonId,
        float rawDamage,
        ulong pilotId,
        byte factionId,
        FrameRole frameRole)
    {
        // pylonId is unsigned, so this single comparison rejects every out-of-range id.
        if (rawDamage <= 0.0f || pylonId >= PylonCount)
        {
            return false;
        }

        ref ShieldRelayPylonState pylon = ref _pylons[pylonId];
        if (pylon.IsDestroyed)
        {
            return false;
        }

        // Pylon multipliers are 2.0 for AssaultHybrid, 2.5 for Bomber and 1.0 for any other role.
        // For example, 1000 raw damage from a Bomber becomes 2500.
        float multiplier = 1.0f;
        if (frameRole == FrameRole.AssaultHybrid)
            multiplier = AssaultSiegeArtilleryMultiplier;
        else if (frameRole == FrameRole.Bomber)
            multiplier = BomberObjectiveMultiplier;

        float appliedDamage = rawDamage * multiplier;
        pylon = pylon.WithHealth(pylon.CurrentHealth - appliedDamage);

        // The ledger is credited with the full scaled amount, even when the pylon had less health
        // left than that.
        _ledger.RecordObjectiveDamage(pilotId, factionId, appliedDamage);
        return true;
    }

    public bool ApplyDamageToMothershipSubsystem(
        uint subsystemId,
        float rawDamage,
        ulong pilotId,
        byte factionId,
        FrameRole frameRole,
        ZoneFaction attackingFaction)
    {
        // Damage is rejected while even one pylon remains. Subsystem and hull damage only count
        // after all three pylons are destroyed.
        if (AreShieldRelayPylonsActive || rawDamage <= 0.0f)
        {
            return false;
        }

        // These multipliers match the pylon ones. The ledger is credited only if the simulator
        // reports the hit as applied.
        float multiplier = frameRole switch
        {
            FrameRole.Bomber => BomberObjectiveMultiplier,
            FrameRole.AssaultHybrid => AssaultSiegeArtilleryMultiplier,
            _ => 1.0f
        };

        float appliedDamage = rawDamage * multiplier;
        bool success = _mothershipSimulator.ApplyDamageToSubsystem(subsystemId, appliedDamage, attackingFaction);

        if (success)
        {
            _ledger.RecordObjectiveDamage(pilotId, factionId, appliedDamage);
        }

        return success;
    }

    public void ApplyDamageToMothershipHull(
        float rawDamage,
        ulong pilotId,
        byte factionId,
        FrameRole frameRole,
        ZoneFaction attackingFaction)
    {
        if (AreShieldRelayPylonsActive || rawDamage <= 0.0f)
        {
            return;
        }

        // Only Bomber gets a hull multiplier. An AssaultHybrid deals its raw damage here.
        float multiplier = frameRole == FrameRole.Bomber ? BomberObjectiveMultiplier : 1.0f;
        float appliedDamage = rawDamage * multiplier;

        // The ledger records this damage only if the simulator accepts it, which it does not for
        // friendly fire or after meltdown starts.
        if (_mothershipSimulator.ApplyDamageToHull(appliedDamage, attackingFaction))
        {
            _ledger.RecordObjectiveDamage(pilotId, factionId, appliedDamage);
        }
    }

    /// <summary>
    /// Each screen kill removes one defending carrier wing, floored at zero, and always records an
    /// enemy kill. Interceptors also receive a flat 1000 points of player damage credit for the
    /// kill.
    /// </summary>
    public void RecordFighterScreenKill(ulong pilotId, byte factionId, FrameRole frameRole)
    {
        if (_defendingCarrierWings > 0)
        {
            _defendingCarrierWings--;
        }

        _ledger.RecordEnemyKill(pilotId, factionId);

        if (frameRole == FrameRole.Interceptor)
        {
            _ledger.RecordPlayerDamage(pilotId, factionId, 1000.0f);
        }
    }

    public void RecordAllyHealing(ulong pilotId, byte factionId, FrameRole frameRole, float rawHealing)
    {
        if (rawHealing <= 0.0f)
        {
            return;
        }

        // SupportVtol healing is scaled by 1.5, so 200 raw healing is recorded as 300.
        // Non-positive healing is ignored.
        float multiplier = frameRole == FrameRole.SupportVtol ? SupportRepairMultiplier : 1.0f;
        _ledger.RecordAllyHealing(pilotId, factionId, rawHealing * multiplier);
    }

    private void InitializePylons(Vector3 center, float maxHealth)
    {
        for (int i = 0; i < PylonCount; i++)
        {
            // The three pylons sit at 0, 120 and 240 degrees on a 550 m circle in the XZ plane, at
            // the center's height. Pylon 0 lands at center + (550, 0, 0).
            float angle = (float)i * (2.0f * MathF.PI / PylonCount);
            Vector3 offset = new(MathF.Cos(angle) * 550.0f, 0.0f, MathF.Sin(angle) * 550.0f);

            _pylons[i] = new ShieldRelayPylonState(
                PylonId: (uint)i,
                WorldPosition: center + offset,
                MaxHealth: maxHealth,
                CurrentHealth: maxHealth,
                IsDestroyed: false);
        }
    }

    /// <summary>
    /// Moves the ship in a straight line toward the current waypoint at speed/60 per tick, which is
    /// about 0.4167 m per tick at 25 m/s. It never snaps onto a waypoint. Once within one step, it
    /// switches to the next waypoint, wrapping to index 0, and heads there from its current
    /// position. Orientation is reset to identity on every move.
    /// </summary>
    private void AdvancePatrolSpline()
    {
        if (_waypointCount < 2)
        {
            return;
        }

        Vector3 currentPos = _mothershipSimulator.WorldPosition;
        Vector3 targetWaypoint = _splineWaypoints[_currentWaypointIndex];

        Vector3 toTarget = targetWaypoint - currentPos;
        float distanceToTarget = toTarget.Length();
        float speedPerTick = _patrolSpeedMps * TickDeltaSec;

        if (distanceToTarget <= speedPerTick || distanceToTarget < 0.001f)
        {
            _currentWaypointIndex = (_currentWaypointIndex + 1) % _waypointCount;
            targetWaypoint = _splineWaypoints[_currentWaypointIndex];
            toTarget = targetWaypoint - currentPos;
            distanceToTarget = toTarget.Length();
        }

        // Skips movement when the target coincides with the current position, which avoids
        // dividing by a zero distance.
        if (distanceToTarget > 0.001f)
        {
            Vector3 direction = toTarget / distanceToTarget;
            Vector3 nextPos = currentPos + direction * speedPerTick;

            _mothershipSimulator.SetWorldTransform(nextPos, Quaternion.Identity);
        }
    }
}
