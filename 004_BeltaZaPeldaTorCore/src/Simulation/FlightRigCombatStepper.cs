/*
 * Fires one player craft's weapons each fixed tick. The primary stepper spawns volleys into a
 * projectile pool, and the secondary stepper runs radar lock-on and launches missiles into a
 * guidance stepper. Both pools and the player's vitals are then advanced by the same dt. Weapon
 * state, radar state and vitals are held here as values and replaced by each stepper's returned
 * copy, so callers see new state only through the properties.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Events;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Radar;
using BeltaZa.PeldaTor.Core.Weapons;

namespace BeltaZa.PeldaTor.Core.Simulation;

/// <summary>
/// <b>Flight-rig operational weapons facade.</b>
///
/// Exposes typed spec/state for standard and secondary hooks, exact Adv-Radar FSM,
/// bounded ballistic/interceptor pools, and <see cref="FrameVitalsState"/> for the player.
/// </summary>
public sealed class FlightRigCombatStepper
{
    private readonly ISimulationEventPublisher _eventBus;
    private readonly IPrimaryWeaponStepper _primaryStepper;
    private readonly ISecondaryWeaponStepper _secondaryStepper;

    private StandardWeaponSpec _weaponSpec = StandardWeaponSpec.CreateDefaultVulcan();
    private StandardWeaponState _weaponState = StandardWeaponState.Initial;

    private SecondaryWeaponSpec _secondarySpec = SecondaryWeaponSpec.CreateDefaultSidewinder2x1();

    private readonly AdvancedRadarSpec _radarSpec = AdvancedRadarSpec.CreateDefault();
    private RadarLockOnFsmState _radarState = RadarLockOnFsmState.Initial;
    /// <summary>
    /// Pool capacities are fixed at construction, at 256 ballistic projectiles and 64 guided
    /// missiles; the pools are exposed by reference, so callers share these same instances.
    /// </summary>
    private readonly ProjectileSimulationPool _projectilePool = new(256);
    private readonly MissileGuidanceStepper _missileStepper = new(64);

    private FrameVitalsState _playerVitals = FrameVitalsState.CreateDefault(
        4500f, 2200f,
        300f, 350f,
        150f, 180U,
        0f, 0f, 0f, 0f, 0f,
        true
    );

    public FlightRigCombatStepper(
        ISimulationEventPublisher eventBus,
        IPrimaryWeaponStepper? primaryStepper = null,
        ISecondaryWeaponStepper? secondaryStepper = null)
    {
        ArgumentNullException.ThrowIfNull(eventBus);
        _eventBus = eventBus;
        // Omitted steppers fall back to shared singleton instances; a null event bus throws before
        // any field is assigned.
        _primaryStepper = primaryStepper ?? StandardVolleyWeaponStepper.Instance;
        _secondaryStepper = secondaryStepper ?? SalvoMissileWeaponStepper.Instance;
    }

    public StandardWeaponSpec WeaponSpec
    {
        get => _weaponSpec;
        set => _weaponSpec = value;
    }

    public StandardWeaponState WeaponState => _weaponState;

    public SecondaryWeaponSpec SecondarySpec
    {
        get => _secondarySpec;
        set => _secondarySpec = value;
    }

    public float MissileDamage
    {
        get => _secondarySpec.MissileDamage;
        // The spec is replaced by a copy with only the damage changed, so any other secondary
        // settings already applied are kept.
        set => _secondarySpec = _secondarySpec with { MissileDamage = value };
    }

    public float MissileTurnRateRadPerSec
    {
        get => _secondarySpec.MaxTurnRateRadPerSec;
        set => _secondarySpec = _secondarySpec with { MaxTurnRateRadPerSec = value };
    }

    public AdvancedRadarSpec RadarSpec => _radarSpec;
    public RadarLockOnFsmState RadarState => _radarState;
    public ProjectileSimulationPool ProjectilePool => _projectilePool;
    public MissileGuidanceStepper MissileStepper => _missileStepper;
    public FrameVitalsState PlayerVitals => _playerVitals;

    public void UpdateVitals(FrameVitalsState vitals) => _playerVitals = vitals;

    public void ResetTargeting()
    {
        _radarState = RadarLockOnFsmState.Initial;
        // Clearing both pools drops every projectile and missile in flight along with the radar
        // lock, so nothing already launched keeps tracking.
        _missileStepper.Clear();
        _projectilePool.Clear();
    }

    public void StepCombat(
        in FlightKinematics state,
        Quaternion fireOrientation,
        bool isPrimaryFireHeld,
        bool isSecondaryFireHeld,
        float dt,
        uint currentTick,
        ReadOnlySpan<TargetCandidate> targets,
        uint forcedTargetId,
        uint shooterEntityId = 1U,
        byte shooterFactionId = 1,
        bool isFreeLookActive = false)
    {
        // The nose direction is -Z rotated by the fire orientation; with identity orientation at
        // position (0,0,0), forward is (0,0,-1) and both weapons spawn at (0,0,-3.5).
        Vector3 forward = Vector3.Transform(-Vector3.UnitZ, fireOrientation);
        Vector3 dispatchOrigin = state.Position + (forward * 3.5f);

        // The stepper returns the next weapon state rather than editing it; without this
        // assignment every tick would start again from the same state.
        _weaponState = _primaryStepper.StepAndSpawnVolley(
            spec: _weaponSpec,
            state: _weaponState,
            isTriggerHeld: isPrimaryFireHeld,
            craftNoseWorld: dispatchOrigin,
            fireOrientation: fireOrientation,
            craftVelocity: state.LinearVelocity,
            fixedDeltaTimeSeconds: dt,
            tick: currentTick,
            shooterEntityId: shooterEntityId,
            projectilePool: _projectilePool,
            targets: targets,
            forcedTargetId: forcedTargetId,
            eventBus: _eventBus,
            subTickFireOffset: default
        );

        // With free look active the radar is not stepped and no salvo can launch; its state is
        // forced back to Initial on each such tick, so a lock must be reacquired afterwards.
        if (!isFreeLookActive)
        {
            _radarState = _secondaryStepper.StepRadarAndSpawnSalvo(
                radarSpec: _radarSpec,
                weaponSpec: _secondarySpec,
                radarState: _radarState,
                craftPosition: state.Position,
                craftNoseWorld: dispatchOrigin,
                fireOrientation: fireOrientation,
                shooterFactionId: shooterFactionId,
                shooterEntityId: shooterEntityId,
                targets: targets,
                isSecondaryFireHeld: isSecondaryFireHeld,
                fixedDeltaTimeSeconds: dt,
                forcedTargetId: forcedTargetId,
                tick: currentTick,
                missileStepper: _missileStepper,
                eventBus: _eventBus
            );
        }
        else
        {
            _radarState = RadarLockOnFsmState.Initial;
        }

        // Anything launched earlier in this call is already in its pool, so it advances in the
        // same tick it spawns.
        _projectilePool.StepTick(dt);

        // Eight-entry scratch buffers live on the stack for the missile step, avoiding a heap
        // allocation every tick.
        Span<uint> hits = stackalloc uint[8];
        Span<uint> victims = stackalloc uint[8];
        _missileStepper.StepTick(dt, targets, out _, hits, victims);
        _playerVitals = _playerVitals.StepTick(dt);
    }
}
