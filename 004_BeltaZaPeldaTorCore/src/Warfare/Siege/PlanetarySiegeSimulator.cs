using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using BeltaZa.PeldaTor.Core.Warfare.CapitalShips;
using BeltaZa.PeldaTor.Core.Warfare.Territory;
using BeltaZa.PeldaTor.Core.Warfare.Balancing;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Siege;

/// <summary>
/// Deterministic, zero-allocation authoritative planetary siege simulator.
/// Orchestrates dual capital ship mothership AI state machines, procedural territory matrix map hits,
/// siege artillery projectiles (Bombers, CAS Fighters, Orbital Kinetics), and underdog balancing.
/// Evaluates victory/elimination conditions at 60 Hz (16.66ms delta-time) without gameplay heap allocations.
/// </summary>
public sealed class PlanetarySiegeSimulator
{
    private const int MaxSiegeProjectiles = 16;
    private const float DeltaTimeSec = 0.0166666675f; // 60 Hz server simulation frame physics timestep

    private readonly MothershipSimulator _directorateMothership = new();
    private readonly MothershipSimulator _syndicateMothership = new();
    private readonly TerritoryMatrixSimulator _territoryMatrix = new();
    private readonly UnderdogBalancingSimulator _underdogBalancing = new();

    // Pre-allocated zero-heap siege projectile struct array
    private readonly SiegeProjectileState[] _projectiles = new SiegeProjectileState[MaxSiegeProjectiles];
    private int _projectileCount;

    private PlanetaryWarOutcome _outcome = PlanetaryWarOutcome.ContestedSiege;
    private PlanetaryVictoryWarChest _warChest = PlanetaryVictoryWarChest.Empty;

    /// <summary>Gets Directorate mothership simulation instance.</summary>
    public MothershipSimulator DirectorateMothership => _directorateMothership;

    /// <summary>Gets Syndicate mothership simulation instance.</summary>
    public MothershipSimulator SyndicateMothership => _syndicateMothership;

    /// <summary>Gets territory sector heatmap control matrix.</summary>
    public TerritoryMatrixSimulator TerritoryMatrix => _territoryMatrix;

    /// <summary>Gets balancing BR/tonnage engine.</summary>
    public UnderdogBalancingSimulator UnderdogBalancing => _underdogBalancing;

    /// <summary>Gets evaluated planetary war outcome.</summary>
    public PlanetaryWarOutcome Outcome => _outcome;

    /// <summary>Gets evaluated Victory War Chest rewards.</summary>
    public PlanetaryVictoryWarChest WarChest => _warChest;

    /// <summary>Gets live, zero-allocation siege projectile state span.</summary>
    public ReadOnlySpan<SiegeProjectileState> Projectiles => _projectiles.AsSpan(0, _projectileCount);

    /// <summary>
    /// Initializes planetary siege scenario with dual mothership positions and balancing metrics.
    /// Zero-heap allocation flow.
    /// </summary>
    public void InitializeScenario(Vector3 dirMothershipPos, Vector3 synMothershipPos)
    {
        // One config local is reused for both flagships; each Initialize call reads it by
        // reference before it is overwritten.
        var config = MothershipCatalog.CreateDirectorateSuperdreadnought();
        _directorateMothership.Initialize(in config, dirMothershipPos, Quaternion.Identity);
        config = MothershipCatalog.CreateSyndicateGoliathFlagship();
        _syndicateMothership.Initialize(in config, synMothershipPos, Quaternion.Identity);
        _territoryMatrix.InitializeDefaultMatrix();
        _underdogBalancing.UpdateMetrics(4, 3, 4, 4);
        // Resetting the count is the only point where projectile slots are reclaimed for a new
        // scenario.
        _projectileCount = 0;
        _outcome = PlanetaryWarOutcome.ContestedSiege;
        _warChest = PlanetaryVictoryWarChest.Empty;
    }

    /// <summary>
    /// Advances planetary siege world by one authoritative server tick (60 Hz, deltaTime = 1/60s).
    /// Updates both mothership AI/shields/engines, resolves projectiles impacting convoy nodes/trenches,
    /// and evaluates hull collapse victory conditions.
    /// Zero-heap allocation flow.
    /// </summary>
    public void StepTick()
    {
        // Once a victory is decided the world freezes: motherships, territory and projectiles stop
        // updating until InitializeScenario resets the outcome.
        if (_outcome != PlanetaryWarOutcome.ContestedSiege)
        {
            return;
        }

        // 1. Advance both mothership capital ship defensive doctrine and subsystem states
        _directorateMothership.StepTick();
        _syndicateMothership.StepTick();

        // 2. Propagate territory matrix state
        _territoryMatrix.StepTick();

        // 3. Advance active siege projectiles
        StepProjectiles();

        // 4. Evaluate planetary war outcome and World War Chest rewards
        EvaluateVictory();
    }

    /// <summary>
    /// Launches a zero-heap siege projectile (Bomber, CAS Gunship, or Orbital Kinetic Impactor).
    /// Returns true if slot is available and projectile initialized.
    /// </summary>
    public bool LaunchSiegeStrike(uint projectileId, ZoneFaction faction, SiegeOrdnanceKind kind, Vector3 origin, Vector3 targetCoordinates, float speedMps, float blastRadiusMeters, float directDamage)
    {
        // Slots are only added, never removed, until the next InitializeScenario, so this caps
        // total launches per scenario at 16, not in-flight strikes.
        if (_projectileCount >= MaxSiegeProjectiles)
        {
            return false;
        }

        var dir = targetCoordinates - origin;
        float len = dir.Length();
        // Speed has a 30 m/s floor: a request of 10 m/s flies at 30 m/s, about 0.5 m per tick. If
        // origin and target are within 0.001 m the projectile gets zero velocity and stays put
        // until HasReachedTarget holds.
        var vel = len > 0.001f ? (dir / len) * MathF.Max(30f, speedMps) : Vector3.Zero;

        // The post-increment writes into the first free slot, then extends the live span exposed
        // by Projectiles.
        _projectiles[_projectileCount++] = new SiegeProjectileState(
            projectileId,
            faction,
            kind,
            origin,
            vel,
            targetCoordinates,
            blastRadiusMeters,
            directDamage,
            false);

        return true;
    }

    /// <summary>
    /// Renders planetary siege HUD telemetry snapshot containing dual hull percentages, shield capacity, victory status, and broadcast text.
    /// Zero-heap generation flow.
    /// </summary>
    public PlanetarySiegeHudTelemetry GetHudTelemetry()
    {
        int pendingProjCount = 0;
        for (int i = 0; i < _projectileCount; i++)
        {
            // Detonated projectiles stay in the array, so only undetonated ones count as pending.
            if (!_projectiles[i].IsDetonated)
            {
                pendingProjCount++;
            }
        }

        // The formatter returns constant strings, so building the broadcast allocates nothing.
        var broadcast = PlanetarySiegeStatusFormatter.FormatBroadcastMessage(_outcome);

        return new PlanetarySiegeHudTelemetry(
            _outcome,
            _warChest.VictoriousFaction,
            pendingProjCount,
            broadcast,
            _warChest.WarChestCredits,
            _outcome != PlanetaryWarOutcome.ContestedSiege);
    }

    private void StepProjectiles()
    {
        for (int i = 0; i < _projectileCount; i++)
        {
            // Projectile state is readonly, so each change replaces the slot through this ref
            // rather than mutating fields.
            ref var proj = ref _projectiles[i];
            if (proj.IsDetonated)
            {
                continue;
            }

            // Advance projectile position
            var advancedPos = proj.CurrentPosition + proj.Velocity * DeltaTimeSec;
            // The arrival check below reads the advanced position, so a strike that arrives this
            // tick detonates this tick.
            proj = new SiegeProjectileState(
                proj.ProjectileId,
                proj.FiringFaction,
                proj.Kind,
                advancedPos,
                proj.Velocity,
                proj.TargetCoordinates,
                proj.BlastRadiusMeters,
                proj.DirectDamage,
                proj.IsDetonated);

            // Resolve impact on target mothership hull if target position reached
            if (proj.HasReachedTarget)
            {
                // Damage is applied before the slot is marked detonated; the later rewrite snaps
                // the projectile to its target and zeroes velocity so later ticks skip it.
                ApplySiegeImpact(in proj);
                proj = new SiegeProjectileState(
                    proj.ProjectileId,
                    proj.FiringFaction,
                    proj.Kind,
                    proj.TargetCoordinates,
                    Vector3.Zero,
                    proj.TargetCoordinates,
                    proj.BlastRadiusMeters,
                    proj.DirectDamage,
                    true);
            }
        }
    }

    private void ApplySiegeImpact(in SiegeProjectileState proj)
    {
        // Only the two rival factions deal damage; strikes from any other faction, including
        // Neutral, detonate without touching either hull.
        if (proj.FiringFaction == ZoneFaction.BeltaZaDirectorate)
        {
            // Directorate strike attacking Syndicate Mothership
            _syndicateMothership.ApplyDamageToHull(proj.DirectDamage, proj.FiringFaction);
        }
        else if (proj.FiringFaction == ZoneFaction.SovereignSyndicate)
        {
            // Syndicate strike attacking Directorate Mothership
            _directorateMothership.ApplyDamageToHull(proj.DirectDamage, proj.FiringFaction);
        }
    }

    private void EvaluateVictory()
    {
        // The outcome is derived purely from both mothership phases each tick.
        var resolvedOutcome = PlanetarySiegeResolver.EvaluateOutcome(_directorateMothership.Phase, _syndicateMothership.Phase);
        // The war chest is recomputed only when the outcome changes, not on every tick.
        if (resolvedOutcome != _outcome)
        {
            _outcome = resolvedOutcome;
            _warChest = PlanetarySiegeResolver.ResolveWarChest(resolvedOutcome);
        }
    }
}
