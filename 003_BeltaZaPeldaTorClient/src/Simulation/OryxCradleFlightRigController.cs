using BeltaZa.PeldaTor.Core.Control;
using BeltaZa.PeldaTor.Core.Events;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Frames.Strategies;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Simulation;
using BeltaZa.PeldaTor.Core.Radar;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Core.Combat;
using System.Numerics;
using BeltaZa.PeldaTor.Client.Adapters;
using BeltaZa.PeldaTor.Client.Hud;

namespace BeltaZa.PeldaTor.Client.Simulation;

/// <summary>
/// Deterministic client-side simulation orchestrator performing the decoupled Physics (Request-Response) Loop.
/// Composes frame geometry, inputs, deterministic kinematics updates, weapons, and radar state.
/// </summary>
public sealed class OryxCradleFlightRigController
{
    private readonly InterceptorLocomotionStrategy _interceptorStrategy;
    private readonly AssaultHybridLocomotionStrategy _assaultHybridStrategy;
    private readonly FrameChassis _frameChassis;
    private readonly DualCursorInputAdapter _inputAdapter;
    private readonly FixedTickRunner _tickRunner;
    private readonly SimulationEventBus _eventBus;
    private readonly FlightRigCombatStepper _combatStepper;
    private readonly BeltaZa.PeldaTor.Core.Progression.PilotRpgCoordinator _rpgCoordinator;
    private readonly FieldRepairCoordinator _fieldRepairs = new();

    // RPG effects are applied to these base values every tick; applied to the already effective
    // profile and vitals they would compound on every tick.
    private FlightHullProfile _baseHullProfile;
    private readonly FrameVitalsState _baseVitals;

    // Latest compiled telemetry presentation cache
    private TacticalHudTelemetry _latestHudTelemetry;

    public FlightRigCombatStepper CombatStepper => _combatStepper;
    public BeltaZa.PeldaTor.Core.Combat.CombatAnalyticsTracker CombatAnalytics { get; }

    /// <summary>
    /// Initializes the orchestrator with frame profiles and target cursor kernels.
    /// </summary>
    public OryxCradleFlightRigController(
        FlightHullProfile hullProfile,
        FlightKinematics initialKinematics,
        DualCursorConfig? cursorConfig = null,
        FreeLookConfig? freeLookConfig = null,
        IGroundContactSensor? groundContactSensor = null)
    {
        // The controller owns this bus and clears it at the start of every physics tick, so events
        // last one tick only.
        _eventBus = new SimulationEventBus(capacity: 128);
        _rpgCoordinator = BeltaZa.PeldaTor.Core.Progression.PilotRpgCoordinator.CreateDefaultStarter(FrameRole.Interceptor);
        CombatAnalytics = new BeltaZa.PeldaTor.Core.Combat.CombatAnalyticsTracker();
        // Every shot published on the bus counts toward the accuracy the HUD shows.
        _eventBus.OnWeaponFired += _ => CombatAnalytics.RecordShotFired();

        _interceptorStrategy = new InterceptorLocomotionStrategy(hullProfile);
        _assaultHybridStrategy = new AssaultHybridLocomotionStrategy();
        _combatStepper = new FlightRigCombatStepper(_eventBus);

        // Without an injected sensor, a flat ground plane is used.
        IGroundContactSensor activeSensor = groundContactSensor ?? new FlatPlaneGroundSensor(-19.0f, 2.0f);
        _frameChassis = new FrameChassis(_interceptorStrategy, activeSensor);

        // Wire weapon specifications into Chassis state constraints
        _frameChassis.ConfigureSiegeElevationLimits(
                    _combatStepper.WeaponSpec.MinElevationAngleRad,
                    _combatStepper.WeaponSpec.MaxElevationAngleRad);

        _inputAdapter = new DualCursorInputAdapter(
            cursorConfig ?? DualCursorConfig.Default,
            freeLookConfig ?? FreeLookConfig.Default);

        // The runner owns the authoritative kinematics state; the skill code reads it and writes
        // it back through OverrideCurrentState.
        _tickRunner = new FixedTickRunner(_frameChassis, initialKinematics, 10);

        _baseHullProfile = hullProfile;
        _baseVitals = _combatStepper.PlayerVitals;
        // The craft starts with full shield and hull at its effective maxima.
        FrameVitalsState startVitals = _rpgCoordinator.ComputeEffectiveVitals(_baseVitals);
        _combatStepper.UpdateVitals(startVitals with { ShieldPoints = startVitals.MaxShieldPoints, HullIntegrity = startVitals.MaxHullIntegrity });

        // Telemetry is seeded with a 1920x1080 viewport so the HUD has valid data before the first
        // tick; later ticks use the real viewport size.
        _latestHudTelemetry = TacticalHudPresenter.ComputeTelemetry(
            in initialKinematics,
            _frameChassis.LocomotionStrategy.HullProfile,
            _inputAdapter.LastCursorSample,
            _inputAdapter.FreeLookState,
            new Vector2(1920, 1080),
            _inputAdapter.CursorConfig,
            _frameChassis.TacticalContext);
    }

    public FrameChassis Chassis => _frameChassis;
    public FixedTickRunner TickRunner => _tickRunner;
    public DualCursorInputAdapter InputAdapter => _inputAdapter;
    public SimulationEventBus EventBus => _eventBus;
    public BeltaZa.PeldaTor.Core.Progression.PilotRpgCoordinator RpgCoordinator => _rpgCoordinator;

    // RPG delegated weapon / radar / seeker componentes surfaced directly for the presenter renderer
    public BeltaZa.PeldaTor.Core.Weapons.StandardWeaponSpec WeaponSpec => _combatStepper.WeaponSpec;
    public BeltaZa.PeldaTor.Core.Weapons.StandardWeaponState WeaponState => _combatStepper.WeaponState;
    public BeltaZa.PeldaTor.Core.Radar.AdvancedRadarSpec RadarSpec => _combatStepper.RadarSpec;
    public BeltaZa.PeldaTor.Core.Radar.RadarLockOnFsmState RadarState => _combatStepper.RadarState;
    public BeltaZa.PeldaTor.Core.Guidance.ProjectileSimulationPool ProjectilePool => _combatStepper.ProjectilePool;
    public BeltaZa.PeldaTor.Core.Guidance.MissileGuidanceStepper MissileStepper => _combatStepper.MissileStepper;
    public BeltaZa.PeldaTor.Core.Combat.FrameVitalsState PlayerVitals => _combatStepper.PlayerVitals;

    /// <summary>
    /// Latest calculated tactical telemetry buffers for HUD drawing.
    /// </summary>
    public TacticalHudTelemetry LatestHudTelemetry => _latestHudTelemetry;

    /// <summary>
    /// Retrieves the active world orientation for the virtual tracking camera:
    /// - FlightMode: Camera aligns with flight velocity heading.
    /// - SiegeMode: Camera represents where the gimbal turret is pointing (decoupled from frame).
    /// </summary>
    public Quaternion CurrentCameraWorldOrientation
    {
        get
        {
            Quaternion baseOrientation;
            // The camera base follows the turret in siege mode and the flight path in flight mode;
            // any other state falls back to the hull orientation. Free-look is then applied on top
            // of that base.
            switch (_frameChassis.TacticalContext.ActiveStateKind)
            {
                case TacticalStateKind.GroundSiege:
                    baseOrientation = _frameChassis.TacticalContext.TurretWorldOrientation;
                    break;
                case TacticalStateKind.NormalFlight:
                    baseOrientation = _frameChassis.TacticalContext.FlightPathOrientation;
                    break;
                default:
                    baseOrientation = _tickRunner.CurrentState.Orientation;
                    break;
            }
            var freeLook = _inputAdapter.FreeLookState;
            return FreeLookCameraRig.ComputeWorldOrientation(baseOrientation, in freeLook);
        }
    }

    /// <summary>
    /// Handles hot-swappable geometry transitions with zero stall, shifting between pure Interceptors
    /// and Assault (Hybrid) frames by swapping orthogonal strategies.
    /// </summary>
    public FrameRole HotSwapToggleFrameRole()
    {
        // Toggles between the two strategies; any role other than Interceptor switches back to the
        // interceptor strategy.
        IFlightLocomotionStrategy strategy = _frameChassis.CurrentRole == FrameRole.Interceptor
            ? _assaultHybridStrategy
            : _interceptorStrategy;

        // The outgoing strategy gets its base profile back, and the incoming one's profile becomes
        // the base for the effective profile.
        _frameChassis.UpdateHullProfile(_baseHullProfile);
        _baseHullProfile = strategy.HullProfile;
        _frameChassis.HotSwapStrategy(strategy);
        // The RPG role is copied from the chassis after the swap, so progression follows the role
        // the chassis actually took.
        _rpgCoordinator.ActiveRole = _frameChassis.CurrentRole;
        return _frameChassis.CurrentRole;
    }

    public bool IsGroundModeActive => _frameChassis.IsGroundModeActive;

    public bool TryToggleGroundMode() => _frameChassis.TryToggleGroundMode();

    public bool TryToggleGroundSiege() => _frameChassis.TryToggleGroundSiege();

    /// <summary>
    /// Uses a repair consumable (8001 nanite kit, 8002 shield cell, 8003 hull patch) from the RPG
    /// inventory; the vitals are written back only on success.
    /// </summary>
    public bool TryUseRepairConsumable(uint itemId, out string statusMessage)
    {
        FrameVitalsState current = _combatStepper.PlayerVitals;
        bool success = _fieldRepairs.TryUseConsumable(itemId, _rpgCoordinator.Inventory, ref current, out statusMessage);
        if (success)
        {
            _combatStepper.UpdateVitals(current);
        }
        return success;
    }

    public bool TryActivateSkill(BeltaZa.PeldaTor.Core.Skills.SkillId skillId, out BeltaZa.PeldaTor.Core.Skills.SkillDefinition def)
    {
        // Energy is copied out, spent by the coordinator through ref, and written back only on
        // success, so a failed activation leaves the state unchanged.
        float currentEnergy = _tickRunner.CurrentState.SpecificEnergy;
        var success = _rpgCoordinator.TryActivateSkill(skillId, ref currentEnergy, _tickRunner.CurrentTick, out def);
        if (success)
        {
            var state = _tickRunner.CurrentState with { SpecificEnergy = currentEnergy };
            _tickRunner.OverrideCurrentState(in state);
        }
        return success;
    }

    /// <summary>
    /// Consumes raw user hardware input, applies deadzone / cursor tracking transformations,
    /// restores remaining inertia, fires deterministic physics step, applies movement-reactive ground effects,
    /// and triggers cockpit perspective tracking math. Pure execution without locomotion input parameters.
    /// </summary>
    public FlightKinematics StepPhysicsTick(
        in RawHardwareFlightSample rawSample,
        System.ReadOnlySpan<TargetCandidate> targets = default,
        Vector2 lockedTargetScreenPos = default,
        bool hasLockedTargetOnScreen = false,
        float lockedTargetRangeMeters = 0f,
        uint forcedTargetId = 0u)
    {
        // This must run first so that events from the previous tick are not seen by this tick's
        // systems.
        _eventBus.ClearForTick();

        // Progression steps before the profile and vitals are computed, so effects that expire on
        // this tick are already dropped.
        _rpgCoordinator.StepTick(_tickRunner.CurrentTick);

        // The effective profile is built from the base hull profile and is fed into the chassis
        // every tick.
        var effectiveProfile = _rpgCoordinator.ComputeEffectiveProfile(_baseHullProfile);
        _frameChassis.UpdateHullProfile(effectiveProfile);
        // Effective maxima are built from the base vitals, and the current shield and hull are
        // clamped to them before combat runs.
        FrameVitalsState currentVitals = _combatStepper.PlayerVitals;
        FrameVitalsState effectiveVitals = _rpgCoordinator.ComputeEffectiveVitals(_baseVitals);
        _combatStepper.UpdateVitals(effectiveVitals with
        {
            ShieldPoints = System.MathF.Min(currentVitals.ShieldPoints, effectiveVitals.MaxShieldPoints),
            HullIntegrity = System.MathF.Min(currentVitals.HullIntegrity, effectiveVitals.MaxHullIntegrity),
            ShieldRechargeDelayTicks = currentVitals.ShieldRechargeDelayTicks,
            HasShieldGateActive = currentVitals.HasShieldGateActive
        });
        // Field repairs heal over time and their cooldowns run down by the same fixed 1/60 s step.
        _combatStepper.UpdateVitals(_fieldRepairs.StepTick(_combatStepper.PlayerVitals, FixedTickRunner.FixedDeltaTimeSeconds));

        // The step is fixed at 60 Hz, so one tick lasts about 16.7 ms whatever the real frame time
        // is.
        float dtSeconds = FixedTickRunner.FixedDeltaTimeSeconds;

        // 1. Adapter: acquire input directly in body-space pure frame orientations (no cursor linkage offsets)
        FlightInput currentInput = _inputAdapter.SampleFlightInput(
            tick: _tickRunner.CurrentTick,
            rawSample: rawSample,
            fixedDeltaTimeSeconds: dtSeconds);

        // 2. Chassis + Runner: calculate locomotion kinematics with coordinated ground support sub-systems inside
        var frameKinematics = _tickRunner.StepSingleTick(in currentInput);

        // Combat and analytics advance by the same 1/60 s as the physics step.
        // Combat executes synchronized with this tick in its own encapsulated stepper
        Quaternion activeOrientation = _frameChassis.TacticalContext.ActiveStateKind == TacticalStateKind.GroundSiege
            ? _frameChassis.TacticalContext.TurretWorldOrientation
            : frameKinematics.Orientation;

        // Combat runs after kinematics, so shots come from this tick's pose; in siege mode they
        // aim along the turret instead of the hull.
        _combatStepper.StepCombat(
            frameKinematics,
            activeOrientation,
            rawSample.IsPrimaryFireHeld,
            rawSample.IsSecondaryFireHeld,
            dtSeconds,
            _tickRunner.CurrentTick,
            targets,
            forcedTargetId);

        // Step combat analytics processing
        CombatAnalytics.StepTick(dtSeconds);

        // Cache telemetry for HUD presentation / camera rendering
        _latestHudTelemetry = TacticalHudPresenter.ComputeTelemetry(
            in frameKinematics,
            _frameChassis.LocomotionStrategy.HullProfile,
            _inputAdapter.LastCursorSample,
            _inputAdapter.FreeLookState,
            rawSample.ViewportSizePixels,
            _inputAdapter.CursorConfig,
            _frameChassis.TacticalContext,
            radar: default,
            activeDevice: InputDeviceType.KeyboardMouse,
            weaponHeatRatio: _combatStepper.WeaponState.GetHeatRatio(_combatStepper.WeaponSpec),
            isWeaponOverheated: _combatStepper.WeaponState.IsOverheated,
            radarLockState: _combatStepper.RadarState.CurrentState,
            radarLockProgress: _combatStepper.RadarState.GetLockProgress(_combatStepper.RadarSpec),
            lockedTargetScreenPixels: lockedTargetScreenPos,
            hasLockedTargetOnScreen: hasLockedTargetOnScreen,
            lockedTargetRangeMeters: lockedTargetRangeMeters,
            shieldRatio: _combatStepper.PlayerVitals.ShieldRatio,
            hullRatio: _combatStepper.PlayerVitals.HullRatio,
            burstDps: CombatAnalytics.BurstDps,
            aggregateDps: CombatAnalytics.AggregateDps,
            hitRatio: CombatAnalytics.HitRatio);

        // Telemetry is rebuilt after combat, so heat, lock and DPS values show this tick's
        // results.
        return frameKinematics;
    }
}
