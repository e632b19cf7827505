using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames.States;
using BeltaZa.PeldaTor.Core.Frames.Strategies;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Simulation;

namespace BeltaZa.PeldaTor.Core.Frames;

/// <summary>
/// Concrete runtime implementation of the universal frame chassis combining active locomotion strategy,
/// tactical state machines, and ground sensors.
/// </summary>
public sealed class FrameChassis : IFlightKinematicsStepper
{
    private readonly IGroundContactSensor _groundContactSensor;
    private IFlightLocomotionStrategy _locomotionStrategy;

    private IFrameTacticalState _activeTacticalState;
    private FrameTacticalContext _tacticalContext;
    private GroundContactSample _lastGroundContact;

    // Reusable tactical state evaluators
    private readonly NormalFlightState _normalFlightState = new();
    private readonly BarrelRollState _barrelRollState = new();
    private readonly GroundSiegeState _groundSiegeState = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="FrameChassis"/> class.
    /// </summary>
    public FrameChassis(IFlightLocomotionStrategy locomotionStrategy, IGroundContactSensor groundContactSensor)
    {
        ArgumentNullException.ThrowIfNull(locomotionStrategy);
        ArgumentNullException.ThrowIfNull(groundContactSensor);

        _locomotionStrategy = locomotionStrategy;
        _groundContactSensor = groundContactSensor;
        _activeTacticalState = _normalFlightState;
        // The context role must match the initial strategy, since later ticks read the role from
        // the strategy.
        _tacticalContext = FrameTacticalContext.CreateDefault(locomotionStrategy.Role, Quaternion.Identity);
        _lastGroundContact = GroundContactSample.Airborne;
    }

    /// <summary>
    /// Gets the current frame role (fighter, interceptor, or assault).
    /// </summary>
    public FrameRole CurrentRole => _locomotionStrategy.Role;

    /// <summary>
    /// Gets the underlying locomotion strategy.
    /// </summary>
    public IFlightLocomotionStrategy LocomotionStrategy => _locomotionStrategy;

    /// <summary>
    /// Applies updated custom hull mass and physical parameters to the active locomotion strategy at runtime.
    /// </summary>
    public void UpdateHullProfile(FlightHullProfile hullProfile) => _locomotionStrategy.UpdateHullProfile(hullProfile);

    /// <summary>
    /// Gets the current tactical context allowing decoupled turret/flight orientation.
    /// </summary>
    public FrameTacticalContext TacticalContext => _tacticalContext;

    /// <summary>
    /// Gets the last ground contact sample.
    /// </summary>
    public GroundContactSample LastGroundContact => _lastGroundContact;

    /// <summary>
    /// Hot-swaps the locomotion strategy mid-match and resets the tactical states.
    /// </summary>
    /// <param name="newStrategy">The new locomotion strategy to activate.</param>
    public void HotSwapStrategy(IFlightLocomotionStrategy newStrategy)
    {
        ArgumentNullException.ThrowIfNull(newStrategy);
        _locomotionStrategy = newStrategy;
        // The new strategy is reset before the domain is derived below from its ground flag and
        // the last contact sample.
        _locomotionStrategy.ResetState();

        // All three states are reset, not just the active one, so a later BarrelRoll or Siege
        // entry never picks up leftover progress.
        _activeTacticalState = _normalFlightState;
        _normalFlightState.Reset();
        _barrelRollState.Reset();
        _groundSiegeState.Reset();

        _tacticalContext = _tacticalContext with
        {
            Role = newStrategy.Role,
            ActiveStateKind = TacticalStateKind.NormalFlight,
            ActiveDomain = newStrategy.IsGroundModeActive && _lastGroundContact.IsGrounded
                ? LocomotionDomain.GroundTread
                : LocomotionDomain.Aerial,
            TurretWorldOrientation = Quaternion.Identity,
            FlightPathOrientation = Quaternion.Identity,
            HasEvasiveImmunityFrames = false,
            StateRemainingSeconds = 0f
        };
    }

    /// <summary>
    /// Whether ground/walking mode is active.
    /// </summary>
    public bool IsGroundModeActive => _locomotionStrategy.IsGroundModeActive;

    /// <summary>
    /// Toggles ground locomotion mode (walking/landed or hovering).
    /// </summary>
    public bool TryToggleGroundMode()
    {
        _locomotionStrategy.IsGroundModeActive = !_locomotionStrategy.IsGroundModeActive;
        // Leaving ground mode forces flight, ending Siege, which cannot exist off the ground;
        // turning ground mode on changes no state here, and the domain is set by the next tick.
        if (!_locomotionStrategy.IsGroundModeActive)
        {
            if (_activeTacticalState.Kind == TacticalStateKind.GroundSiege)
            {
                _activeTacticalState = _normalFlightState;
            }

            _tacticalContext = _tacticalContext with
            {
                ActiveStateKind = TacticalStateKind.NormalFlight,
                ActiveDomain = LocomotionDomain.Aerial
            };
        }

        // Always succeeds, because every strategy supports toggling ground mode.
        return true;
    }

    /// <summary>
    /// Toggles the assault hybrid's stationary ground firing siege mode.
    /// </summary>
    public bool TryToggleGroundSiege()
    {
        // Only the assault hybrid can siege; any other strategy is refused without any change to
        // state.
        if (_locomotionStrategy is not AssaultHybridLocomotionStrategy)
        {
            return false;
        }

        // Toggling while in Siege always exits, whatever the ground contact, so a frame cannot be
        // stuck sieging.
        if (_activeTacticalState.Kind == TacticalStateKind.GroundSiege)
        {
            _activeTacticalState = _normalFlightState;
            _tacticalContext = _tacticalContext with
            {
                ActiveStateKind = TacticalStateKind.NormalFlight,
                ActiveDomain = _locomotionStrategy.IsGroundModeActive && _lastGroundContact.IsGrounded
                    ? LocomotionDomain.GroundTread
                    : LocomotionDomain.Aerial
            };
            return true;
        }

        // Entering Siege needs ground mode and a grounded sample from the most recent tick.
        if (!_locomotionStrategy.IsGroundModeActive || !_lastGroundContact.IsGrounded)
        {
            return false;
        }

        _groundSiegeState.Reset();
        _activeTacticalState = _groundSiegeState;
        _tacticalContext = _tacticalContext with
        {
            ActiveStateKind = TacticalStateKind.GroundSiege,
            ActiveDomain = LocomotionDomain.StationarySiege
        };
        return true;
    }

    /// <summary>
    /// Configures elevation angle limits during Siege mode.
    /// </summary>
    public void ConfigureSiegeElevationLimits(float minElevationAngleRad, float maxElevationAngleRad)
    {
        _groundSiegeState.ConfigureElevationLimits(minElevationAngleRad, maxElevationAngleRad);
    }

    /// <summary>
    /// Advances frame kinematics using the active locomotion strategy and tactical states.
    /// </summary>
    public FlightKinematics AdvanceKinematics(
        in FlightKinematics currentState,
        in FlightInput input,
        float fixedDeltaTimeSeconds)
    {
        // Ground is sampled first so the strategy, the tactical state and the toggles all read the
        // contact for this tick's start position.
        _lastGroundContact = _groundContactSensor.SampleGround(currentState.Position);

        // Isolate Flight Orientation vs Turret Orientation during tactical aerobatic maneuvers
        bool isBarrelRollActive = _activeTacticalState.Kind == TacticalStateKind.BarrelRoll;
        // During a roll, locomotion runs on the saved flight-path orientation, so the visible spin
        // does not bend the trajectory.
        var effectiveStateForLocomotion = isBarrelRollActive
            ? currentState with { Orientation = _tacticalContext.FlightPathOrientation }
            : currentState;

        // Remove custom Roll override from player input so flight follows straight trajectory (decoupled cooperative turret barrel roll)
        var effectiveInput = isBarrelRollActive
            ? input with { RollOverrideAxis = 0f }
            : input;

        var baseState = _locomotionStrategy.AdvanceLocomotion(
            in effectiveStateForLocomotion,
            in effectiveInput,
            in _lastGroundContact,
            fixedDeltaTimeSeconds,
            out var locomotionDomain,
            out var tacticalTriggerYawStepRad);

        // Trigger tactical state transitions based on evasion maneuver triggers
        if (tacticalTriggerYawStepRad != 0f && _activeTacticalState.Kind == TacticalStateKind.NormalFlight)
        {
            // The roll starts from the post-locomotion state, and its flight path orientation is
            // captured before any roll override is applied.
            _barrelRollState.Begin(tacticalTriggerYawStepRad, baseState);
            _activeTacticalState = _barrelRollState;

            // Capture independent flight path orientation before roll coordination
            _tacticalContext = _tacticalContext with
            {
                FlightPathOrientation = baseState.Orientation
            };
        }

        // Update tactical context metadata
        _tacticalContext = _tacticalContext with
        {
            Role = _locomotionStrategy.Role,
            ActiveDomain = locomotionDomain
        };

        // Delegate tactical state overrides
        var tacticalKinematics = _activeTacticalState.ApplyTacticalOverride(
            in currentState,
            in baseState,
            in input,
            in _lastGroundContact,
            fixedDeltaTimeSeconds,
            ref _tacticalContext);

        // Revert back to normal state if BarrelRoll finished
        if (_activeTacticalState.Kind == TacticalStateKind.BarrelRoll && _barrelRollState.IsFinished)
        {
            _activeTacticalState = _normalFlightState;
        }

        return tacticalKinematics;
    }

    /// <summary>
    /// Resets active strategy, tactical state, and contact memory to initial hovering state.
    /// </summary>
    public void ResetState()
    {
        // The strategy is reset first so that the new default context takes the role of the reset
        // strategy.
        _locomotionStrategy.ResetState();
        _normalFlightState.Reset();
        _barrelRollState.Reset();
        _groundSiegeState.Reset();

        _activeTacticalState = _normalFlightState;
        _lastGroundContact = GroundContactSample.Airborne;
        _tacticalContext = FrameTacticalContext.CreateDefault(_locomotionStrategy.Role, Quaternion.Identity);
    }

    FlightKinematics IFlightKinematicsStepper.AdvanceKinematics(
        in FlightKinematics currentState,
        in FlightInput input,
        float fixedDeltaTimeSeconds) =>
        AdvanceKinematics(in currentState, in input, fixedDeltaTimeSeconds);
}
