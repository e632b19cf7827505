/*
 * Runs a player craft one 60 Hz tick at a time. StepTick chains field repairs, the
 * destroyed/respawn lifecycle, skill modifiers, fixed-step kinematics, weapons and analytics in a
 * set order. Base hull profile and base vitals are kept here, and each tick the skill coordinator
 * derives effective versions that are pushed into the chassis and the combat stepper. Kinematic
 * state lives in the tick runner and vitals in the combat stepper, so skills, repairs and
 * maneuvers edit those objects rather than holding copies. Between ticks, callers can swap frame
 * roles, toggle ground or siege modes, apply damage and use consumables.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Events;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Frames.Strategies;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Radar;
using BeltaZa.PeldaTor.Core.Skills;
using BeltaZa.PeldaTor.Core.Weapons;

namespace BeltaZa.PeldaTor.Core.Simulation;

/// <summary>
/// <b>High-level deterministic pilot simulation workbench.</b>
///
/// Wraps a canonical <see cref="FixedTickRunner"/>, a strategy-bound <see cref="FrameChassis"/>,
/// the <see cref="FlightRigCombatStepper"/> weapons/targeting layer, the
/// <see cref="PilotRpgCoordinator"/> skill pipeline, and the
/// <see cref="CombatAnalyticsTracker"/>.
/// Supports cyclic live-frame hot-swapping, aerial-to-ground toggle, signature maneuvers
/// (snap turn, siege lockout, emergency shield pulse), field repairs, and
/// lifecycle-aware Destroyed → Active states.
/// </summary>
public sealed class PilotFlightRigSimulator
{
    private readonly IFrameStrategyCatalog _strategyCatalog;
    private readonly FrameChassis _chassis;
    private readonly FixedTickRunner _tickRunner;
    private readonly SimulationEventBus _eventBus;
    private readonly FlightRigCombatStepper _combatStepper;
    private readonly PilotRpgCoordinator _rpgCoordinator;
    private readonly CombatAnalyticsTracker _combatAnalytics;

    private FlightHullProfile _baseHullProfile;
    private FrameVitalsState _baseVitals;
    private readonly FieldRepairCoordinator _fieldRepairs = new();
    private PlayerLifecycleState _lifecycleState = PlayerLifecycleState.Initial;

    public PilotFlightRigSimulator(
        FlightHullProfile hullProfile,
        FlightKinematics initialKinematics,
        IGroundContactSensor? groundContactSensor = null,
        IFrameStrategyCatalog? strategyCatalog = null)
    {
        // Without a supplied catalog, a default roster is built from the hull profile; if the
        // catalog has no Interceptor entry, one is created directly so the chassis always starts
        // with a strategy.
        _strategyCatalog = strategyCatalog ?? FrameStrategyCatalog.CreateDefaultRoster(hullProfile);

        // Boot authoring frame role: Interceptor
        if (!_strategyCatalog.TryGetStrategy(FrameRole.Interceptor, out IFlightLocomotionStrategy? initialStrategy))
        {
            initialStrategy = new InterceptorLocomotionStrategy(hullProfile);
        }

        // The combat stepper shares this bus, so weapon events and the destroyed event from
        // ApplyInboundDamage go to the same queue, which StepTick clears at the start of each
        // tick.
        _eventBus = new SimulationEventBus(128);
        _combatStepper = new FlightRigCombatStepper(_eventBus);
        IGroundContactSensor sensor = groundContactSensor ?? new FlatPlaneGroundSensor(-19f, 2f);
        _chassis = new FrameChassis(initialStrategy, sensor);
        // Siege elevation limits are read once from the weapon spec here; replacing WeaponSpec on
        // the combat stepper later does not reconfigure the chassis.
        _chassis.ConfigureSiegeElevationLimits(_combatStepper.WeaponSpec.MinElevationAngleRad, _combatStepper.WeaponSpec.MaxElevationAngleRad);
        _tickRunner = new FixedTickRunner(_chassis, initialKinematics, 10);

        _rpgCoordinator = PilotRpgCoordinator.CreateDefaultStarter(FrameRole.Interceptor);
        _combatAnalytics = new CombatAnalyticsTracker();

        _baseHullProfile = hullProfile;
        // StepTick rebuilds maximum vitals from this base every tick, and a respawn restores from
        // it.
        _baseVitals = _combatStepper.PlayerVitals;

        // The callback closes over the runner, chassis and stepper fields, so maneuvers fired by
        // the coordinator act on this simulator's live objects.
        _rpgCoordinator.OnSignatureTriggered = (SkillId skillId) =>
            SignatureManeuverHandler.Execute(skillId, _tickRunner, _chassis, _combatStepper);
    }

    public IFrameStrategyCatalog StrategyCatalog => _strategyCatalog;
    public FrameChassis Chassis => _chassis;
    public FixedTickRunner TickRunner => _tickRunner;
    public SimulationEventBus EventBus => _eventBus;
    public FlightRigCombatStepper CombatStepper => _combatStepper;
    public PilotRpgCoordinator RpgCoordinator => _rpgCoordinator;
    public CombatAnalyticsTracker CombatAnalytics => _combatAnalytics;

    public StandardWeaponSpec WeaponSpec => _combatStepper.WeaponSpec;
    public StandardWeaponState WeaponState => _combatStepper.WeaponState;
    public AdvancedRadarSpec RadarSpec => _combatStepper.RadarSpec;
    public RadarLockOnFsmState RadarState => _combatStepper.RadarState;
    public ProjectileSimulationPool ProjectilePool => _combatStepper.ProjectilePool;
    public MissileGuidanceStepper MissileStepper => _combatStepper.MissileStepper;
    public FrameVitalsState PlayerVitals => _combatStepper.PlayerVitals;
    public FieldRepairCoordinator FieldRepairs => _fieldRepairs;
    public PlayerLifecycleState LifecycleState => _lifecycleState;
    public bool IsInvulnerable => _lifecycleState.IsInvulnerable;

    public void ApplyInboundDamage(in DamageResolutionResult damageResult)
    {
        _combatStepper.UpdateVitals(damageResult.UpdatedVitals);
        // Vitals are always stored, but only an Active-to-Destroyed change is handled, so further
        // lethal hits while Destroyed neither restart the 4 s timer nor publish another event.
        if (!damageResult.UpdatedVitals.IsAlive && _lifecycleState.Kind == PlayerLifecycleKind.Active)
        {
            _lifecycleState = new PlayerLifecycleState(
                Kind: PlayerLifecycleKind.Destroyed,
                StateTimerSeconds: 4.0f,
                InvulnerabilityRemainingSeconds: 0f,
                IsFlightInputDisabled: true
            );
            _eventBus.Publish(new EntityDestroyedEvent(_tickRunner.CurrentTick, 1U, 0U));
        }
    }

    public bool TryUseRepairConsumable(uint itemId, out string statusMessage)
    {
        FrameVitalsState current = _combatStepper.PlayerVitals;
        // Repairs work on a local copy passed by ref, and that copy is written back only on
        // success, so a failed attempt leaves stored vitals untouched.
        bool success = _fieldRepairs.TryUseConsumable(itemId, _rpgCoordinator.Inventory, ref current, out statusMessage);
        if (success)
        {
            _combatStepper.UpdateVitals(current);
        }
        return success;
    }

    public void UpdateBaseVitals(FrameVitalsState baseVitals) => _baseVitals = baseVitals;

    public void ResetTargeting() => _combatStepper.ResetTargeting();

    public bool IsGroundModeActive => _chassis.IsGroundModeActive;

    public FrameRole HotSwapToggleFrameRole()
    {
        IFlightLocomotionStrategy nextStrategy = _strategyCatalog.GetNextStrategy(_chassis.CurrentRole);
        // The base profile switches to the new strategy's before the swap, so the next StepTick
        // derives modifiers from the new frame; the role and action bar then follow the chassis
        // role.
        _baseHullProfile = nextStrategy.HullProfile;
        _chassis.HotSwapStrategy(nextStrategy);
        _rpgCoordinator.ActiveRole = _chassis.CurrentRole;
        StarterPilotLoadoutCatalog.PopulateDefaultActionBarForRole(_rpgCoordinator.AbilityEngine, _chassis.CurrentRole);
        return _chassis.CurrentRole;
    }

    public bool TryToggleGroundMode() => _chassis.TryToggleGroundMode();

    public bool TryToggleGroundSiege() => _chassis.TryToggleGroundSiege();

    public bool TryActivateSkill(SkillId skillId, out SkillDefinition def)
    {
        FlightKinematics currentKinematics = _tickRunner.CurrentState;
        // Energy is copied out because the coordinator takes it by ref; the spend is written back
        // to the runner only on success.
        float mutatedSpecificEnergy = currentKinematics.SpecificEnergy;

        bool success = _rpgCoordinator.TryActivateSkill(
            skillId,
            ref mutatedSpecificEnergy,
            _tickRunner.CurrentTick,
            out def);

        if (success)
        {
            _tickRunner.OverrideCurrentState(_tickRunner.CurrentState with { SpecificEnergy = mutatedSpecificEnergy });
        }

        return success;
    }

    public bool TryActivateAbilitySlot(int slotIndex, out string failureReason)
    {
        FlightKinematics currentKinematics = _tickRunner.CurrentState;
        float mutatedSpecificEnergy = currentKinematics.SpecificEnergy;

        bool success = _rpgCoordinator.TryActivateAbilitySlot(
            slotIndex,
            ref mutatedSpecificEnergy,
            _tickRunner.CurrentTick,
            out failureReason);

        if (success)
        {
            _tickRunner.OverrideCurrentState(_tickRunner.CurrentState with { SpecificEnergy = mutatedSpecificEnergy });

            // If starting a non-channeling instant, signature, or buff skill, dispatch its signature maneuver
            AbilitySlotRuntime slotRuntime = _rpgCoordinator.AbilityEngine.GetSlotRuntime(slotIndex);
            // Channeling slots skip the maneuver here; a successful non-channeling
            // IFrameSnapTurn180 slot, for example, immediately rotates the craft by π about its up
            // axis before the next kinematics step.
            if (!slotRuntime.IsChanneling)
            {
                SignatureManeuverHandler.Execute(slotRuntime.SkillId, _tickRunner, _chassis, _combatStepper);
            }
        }

        return success;
    }

    public FlightKinematics StepTick(in FlightInput input,
        ReadOnlySpan<TargetCandidate> targets = default,
        uint forcedTargetId = 0U)
    {
        // Clearing first also drops any destroyed event published by ApplyInboundDamage since the
        // last tick, unless it was read before this call.
        _eventBus.ClearForTick();

        const float dt = 1.0f / 60.0f;

        // 1. Vitals step (Field Repair consumables)
        FrameVitalsState vitalsSnapshot = _combatStepper.PlayerVitals;
        FrameVitalsState repairedVitals = _fieldRepairs.StepTick(in vitalsSnapshot, dt);
        _combatStepper.UpdateVitals(repairedVitals);

        // 2. Lifecycle step (Destroyed → Active)
        StepLifecycle(dt);

        // Override effective input and weapon firing when flight input is disabled
        FlightInput effectiveInput = _lifecycleState.IsFlightInputDisabled
            ? input with
            {
                ThrottleAxis = 0,
                IsAfterburnerActive = false,
                IsPrimaryFireHeld = false,
                IsSecondaryFireHeld = false
            }
            : input;

        // While flight input is disabled, only throttle, afterburner and both triggers are zeroed;
        // steering and free look pass through unchanged.
        FlightInput activeInput = effectiveInput;

        // 3. Manage passive modifiers and cooldowns
        _rpgCoordinator.StepTick(_tickRunner.CurrentTick);

        // 4. Compute effective hull/vitals
        FlightHullProfile effectiveProfile = _rpgCoordinator.ComputeEffectiveProfile(_baseHullProfile);
        // The effective profile is recomputed from the base profile each tick rather than from
        // last tick's result, so modifiers do not compound, and it reaches the chassis before this
        // tick's kinematics step.
        _chassis.UpdateHullProfile(effectiveProfile);

        FrameVitalsState currentVitals = _combatStepper.PlayerVitals;
        // Maximums are rebuilt from base vitals through skill modifiers; the clamp keeps live
        // shield, hull, recharge delay and shield gate and takes every other field from this
        // derived value.
        FrameVitalsState baseMaxVitals = _rpgCoordinator.ComputeEffectiveVitals(_baseVitals);

        // Clamp active energies to updated max envelopes
        FrameVitalsState updatedVitals = baseMaxVitals with
        {
            ShieldPoints = MathF.Min(currentVitals.ShieldPoints, baseMaxVitals.MaxShieldPoints),
            HullIntegrity = MathF.Min(currentVitals.HullIntegrity, baseMaxVitals.MaxHullIntegrity),

            ShieldRechargeDelayTicks = currentVitals.ShieldRechargeDelayTicks,
            HasShieldGateActive = currentVitals.HasShieldGateActive
        };
        // For example, a shield of 400 with a new maximum of 350 is stored as 350; right after a
        // respawn, the float.MaxValue shield and hull are cut to full maximums here, which is why
        // StepLifecycle runs first.
        _combatStepper.UpdateVitals(updatedVitals);

        // 5. Step standard fixed-tick kinematics
        FlightKinematics nextState = _tickRunner.StepSingleTick(in activeInput);

        // 6. Step combat / weapon spawning / projectiles
        Quaternion firingOrientation = _chassis.TacticalContext.ActiveStateKind == TacticalStateKind.GroundSiege
            ? _chassis.TacticalContext.TurretWorldOrientation
            : nextState.Orientation;

        // In ground siege the turret's world orientation aims both weapons; otherwise the
        // orientation produced by this tick's kinematics step is used.
        _combatStepper.StepCombat(
            in nextState,
            firingOrientation,
            activeInput.IsPrimaryFireHeld,
            activeInput.IsSecondaryFireHeld,
            dt,
            _tickRunner.CurrentTick,
            targets,
            forcedTargetId,
            shooterEntityId: 1U,
            shooterFactionId: 1,
            isFreeLookActive: activeInput.IsFreeLookActive);

        // 7. Step battle analytics
        _combatAnalytics.StepTick(dt);

        return nextState;
    }

    private void StepLifecycle(float dt)
    {
        if (_lifecycleState.Kind == PlayerLifecycleKind.Destroyed)
        {
            float remainingDestroyed = _lifecycleState.StateTimerSeconds - dt;
            // The 4 s timer loses 1/60 s per tick, so it expires after about 240 ticks; the 0.001
            // s margin counts a float residue near zero as expired instead of adding an extra
            // tick.
            if (remainingDestroyed <= 0.001f)
            {
                // Timer expired: respawn in place immediately
                _combatStepper.UpdateVitals(_baseVitals with { ShieldPoints = float.MaxValue, HullIntegrity = float.MaxValue });
                // Respawn happens in place with flight input re-enabled and 5 s of
                // invulnerability; the float.MaxValue vitals set just above are clamped to the
                // current maximums later in this same tick.
                _lifecycleState = new PlayerLifecycleState(
                    Kind: PlayerLifecycleKind.Active,
                    StateTimerSeconds: 0f,
                    InvulnerabilityRemainingSeconds: 5.0f,
                    IsFlightInputDisabled: false
                );
            }
            else
            {
                _lifecycleState = _lifecycleState with { StateTimerSeconds = remainingDestroyed };
            }
        }
        else if (_lifecycleState.InvulnerabilityRemainingSeconds > 0)
        {
            // Invulnerability counts down only while Active and stops at 0, so IsInvulnerable
            // turns false on the tick the remainder reaches zero.
            float remainingInvul = MathF.Max(0f, _lifecycleState.InvulnerabilityRemainingSeconds - dt);
            _lifecycleState = _lifecycleState with { InvulnerabilityRemainingSeconds = remainingInvul };
        }
    }
}
