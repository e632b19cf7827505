using System;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Encapsulates the instructions dictating which attack the world boss performs on a given tick along with its parameters.
/// </summary>
public readonly record struct BossAttackCommand(
    BossAttackKind AttackKind,
    WorldBossPhase CurrentPhase,
    float Parameter = 0.0f);

/// <summary>
/// A pure finite state machine managing the multi-phase world boss encounter lifecycle and attack scheduling.
/// </summary>
public sealed class WorldBossEncounterFsm
{
    public const float ThermalVentOpenDuration = 25.0f;
    public const float ThermalVentClosedDuration = 15.0f;

    private readonly CapitalBossState _boss;
    private float _attackTimer;
    private float _thermalCycleTimer;
    private float _droneDeployTimer;

    public WorldBossEncounterFsm(CapitalBossState boss)
    {
        // A null boss is rejected up front because every step reads hull and subsystem state from
        // it.
        ArgumentNullException.ThrowIfNull(boss);
        _boss = boss;
        Phase = WorldBossPhase.OuterDefenseScreen;
        AreThermalVentsVulnerable = false;
        // The first vent toggle after entering the thermal phase opens the vents, so the closed
        // interval is loaded here and again on that transition.
        _thermalCycleTimer = ThermalVentClosedDuration;
    }

    public CapitalBossState Boss => _boss;
    public WorldBossPhase Phase { get; private set; }
    public float PhaseElapsedSeconds { get; private set; }

    /// <summary>
    /// True when thermal ventilation radiators are exposed for damage (Phase 2 exposed times).
    /// </summary>
    public bool AreThermalVentsVulnerable { get; private set; }

    /// <summary>
    /// True during the thermal radiator phase while the vents are closed.
    /// </summary>
    public bool IsOuterBarrierActive => Phase == WorldBossPhase.ThermalRadiatorVulnerability && !AreThermalVentsVulnerable;

    /// <summary>
    /// The fraction of player damage absorbed by the outer barrier (0.80f while active, otherwise none).
    /// </summary>
    public float BarrierMitigationMultiplier => IsOuterBarrierActive ? 0.80f : 0.00f;

    /// <summary>
    /// Advances the world boss simulation clock by <paramref name="deltaSeconds"/> seconds and emits signature attack commands.
    /// </summary>
    public BossAttackCommand Step(float deltaSeconds)
    {
        // Elapsed time accrues before transitions run, so a transition's reset to zero discards
        // the tick that triggered it.
        PhaseElapsedSeconds += deltaSeconds;

        // Phase transitions based on hull integrity
        UpdatePhaseTransitions();

        if (Phase == WorldBossPhase.Defeated)
        {
            return new BossAttackCommand(BossAttackKind.CoreDetonation, Phase);
        }

        // Execute attack scheduling based on current phase pacing
        return Phase switch
        {
            WorldBossPhase.OuterDefenseScreen => StepPhase1(deltaSeconds),
            WorldBossPhase.ThermalRadiatorVulnerability => StepPhase2(deltaSeconds),
            WorldBossPhase.CoreOverload => StepPhase3(deltaSeconds),
            _ => new BossAttackCommand(BossAttackKind.None, Phase)
        };
    }

    private void UpdatePhaseTransitions()
    {
        float hullRatio = _boss.HullIntegrityRatio;

        // Defeat is checked first and returns early, so a boss at 0.1% hull or with a destroyed
        // core never reaches the overload branch.
        if (_boss.IsReactorCoreDestroyed || hullRatio <= 0.001f)
        {
            Phase = WorldBossPhase.Defeated;
            return;
        }

        // Hull thresholds are tested lowest first: a boss dropping from above 65% straight to 25%
        // or below skips the thermal phase and goes directly to overload.
        if (hullRatio <= 0.25f && Phase != WorldBossPhase.CoreOverload)
        {
            Phase = WorldBossPhase.CoreOverload;
            PhaseElapsedSeconds = 0.0f;
        }
        else if (hullRatio <= 0.65f && (Phase == WorldBossPhase.OuterDefenseScreen))
        {
            Phase = WorldBossPhase.ThermalRadiatorVulnerability;
            PhaseElapsedSeconds = 0.0f;
            // Re-arming the vent cycle here means the vents first open a full 15 seconds after the
            // thermal phase begins.
            _thermalCycleTimer = ThermalVentClosedDuration;
            AreThermalVentsVulnerable = false;
        }
    }

    private BossAttackCommand StepPhase1(float dt)
    {
        _droneDeployTimer += dt;
        // Drone deployment takes priority: on a tick where both timers fire, the flak barrage
        // waits and is not counted until a later tick.
        if (_droneDeployTimer >= 20.0f)
        {
            // Timers reset to zero rather than subtracting the period, so any overshoot from a
            // large delta is dropped and the cadence drifts slightly later.
            _droneDeployTimer = 0.0f;
            return new BossAttackCommand(BossAttackKind.DeployDroneWing, Phase, 4.0f);
        }

        _attackTimer += dt;
        if (_attackTimer >= 2.5f)
        {
            _attackTimer = 0.0f;
            return new BossAttackCommand(BossAttackKind.BroadsideFlakBarrage, Phase);
        }

        return new BossAttackCommand(BossAttackKind.None, Phase);
    }

    private BossAttackCommand StepPhase2(float dt)
    {
        // The vent timer counts down while attack timers count up. Example: closed 15 s, then open
        // 25 s, repeating in a 40 s cycle.
        _thermalCycleTimer -= dt;
        if (_thermalCycleTimer <= 0.0f)
        {
            AreThermalVentsVulnerable = !AreThermalVentsVulnerable;
            _thermalCycleTimer = AreThermalVentsVulnerable ? ThermalVentOpenDuration : ThermalVentClosedDuration;
            // The parameter carries the new vent state: 1 means the vents have just opened, 0
            // means they have just closed.
            return new BossAttackCommand(BossAttackKind.ThermalVentCycleToggle, Phase, AreThermalVentsVulnerable ? 1.0f : 0.0f);
        }

        // On a vent toggle tick the early return skips this accumulation, so the beam timer loses
        // that tick's time.
        _attackTimer += dt;
        if (_attackTimer >= 4.0f)
        {
            _attackTimer = 0.0f;
            return new BossAttackCommand(BossAttackKind.SweepingPlasmaBeam, Phase);
        }

        return new BossAttackCommand(BossAttackKind.None, Phase);
    }

    private BossAttackCommand StepPhase3(float dt)
    {
        // The attack timer carries over from the previous phase without a reset, so the first
        // overload attack can fire sooner than 2 seconds after entry.
        _attackTimer += dt;
        if (_attackTimer >= 2.0f)
        {
            _attackTimer = 0.0f;
            if (!_boss.IsMissileBatteryDestroyed)
            {
                return new BossAttackCommand(BossAttackKind.MultiLockMissileSwarm, Phase, 8.0f);
            }
            // Once the missile battery is gone, the same 2 second slot fires the radial wave
            // instead.
            return new BossAttackCommand(BossAttackKind.RadialBulletHellWave, Phase, 16.0f);
        }

        return new BossAttackCommand(BossAttackKind.None, Phase);
    }
}
