/*
 * Advances an interceptor frame one fixed tick along one of three paths. With ground mode off, the
 * flight stepper runs, a detected double-tap can start a barrel roll whose energy cost is taken
 * from the result, and any sinking into reported ground is snapped back. With ground mode on and
 * the craft above unreported ground, a helper descends it at a fixed rate; otherwise a ground taxi
 * helper moves it. Ground mode changes only through the property setter and ResetState, so the
 * caller decides when the craft commits to landing.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames.States;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Simulation;

namespace BeltaZa.PeldaTor.Core.Frames.Strategies;

/// <summary>
/// High-mobility, high-risk locomotion strategy that reuses the existing flight stepper and ground taxi.
/// Provides hold-to-descend landing and documented Double-Tap Roll locomotion modifiers.
/// </summary>
public sealed class InterceptorLocomotionStrategy : IFlightLocomotionStrategy
{
    /// <summary>
    /// Passed to the roll detector as its cooldown between rolls.
    /// </summary>
    public const float DefaultBarrelRollCooldownSeconds = 0.0f;

    /// <summary>
    /// Reverse translation speed cap (m/s) applied only to below-vmin planar velocity during ground taxi.
    /// </summary>
    public const float MaxReverseTaxiSpeedMetersPerSec = 12.0f;

    /// <summary>
    /// Descent rate used while transitioning vertically into ground mode.
    /// </summary>
    public const float GroundModeDescentRateMetersPerSec = 16.0f;
    private readonly DeterministicFlightStepper _flightStepper;
    private readonly DoubleTapRollDetector _rollDetector;

    /// <summary>
    /// The heading and previous-grounded flag are passed by reference so the taxi helper can carry
    /// them across ticks.
    /// </summary>
    private float _groundHeadingYawRad;
    private bool _wasGroundedPreviousTick;
    private bool _isGroundModeActive;

    public InterceptorLocomotionStrategy()
        : this(FlightHullProfile.DefaultInterceptor)
    {
    }

    public InterceptorLocomotionStrategy(FlightHullProfile hullProfile)
    {
        _flightStepper = new DeterministicFlightStepper(hullProfile);
        // A second tap must come within 0.35 s and a tap may be held at most 0.25 s; the energy
        // cost matches the one deducted after the step below.
        _rollDetector = new DoubleTapRollDetector(
            DefaultBarrelRollCooldownSeconds,
            doubleTapWindowSeconds: 0.35f,
            maxSingleTapHoldSeconds: 0.25f,
            energyCost: BarrelRollState.EnergyCost);
        // Puts the stepper, detector and taxi fields into their starting state, with ground mode
        // off.
        ResetState();
    }

    public FrameRole Role => FrameRole.Interceptor;

    public FlightHullProfile HullProfile => _flightStepper.HullProfile;

    public void UpdateHullProfile(FlightHullProfile hullProfile) => _flightStepper.UpdateHullProfile(hullProfile);

    /// <summary>
    /// Domain state indicator: true when the unit has committed mode transition and ignores altitude.
    /// </summary>
    public bool IsGroundModeActive
    {
        get => _isGroundModeActive;
        set => _isGroundModeActive = value;
    }

    /// <summary>Cooldown interval applied between successive Double-Tap Roll invocations.</summary>
    public float BarrelRollCooldownSeconds => _rollDetector.RollCooldownSeconds;

    /// <summary>Remaining cooldown seconds before another roll can trigger.</summary>
    public float RollCooldownRemainingSeconds => _rollDetector.CooldownRemainingSeconds;

    /// <summary>
    /// Advances the InterceptorLocomotionStrategy per-role locomotion phase, dispatching to i)
    /// the Aerial <see cref="DeterministicFlightStepper"/> or ii) the ground Top-Down Taxi path.
    /// </summary>
    public FlightKinematics AdvanceLocomotion(
        in FlightKinematics currentState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        out LocomotionDomain activeDomain,
        out float triggeredBarrelRollDirection)
    {
        if (!_isGroundModeActive)
        {
            // ==========================================
            // Domain 1: Aerial Flight (default)
            // ==========================================
            _wasGroundedPreviousTick = false;
            // The previous-grounded flag is cleared on each airborne tick, so the taxi helper
            // never receives a stale true left over from flight.
            activeDomain = LocomotionDomain.Aerial;

            // Detection sees the energy from before this tick's step; a non-zero return is the
            // roll direction to start, and zero means no roll.
            triggeredBarrelRollDirection = _rollDetector.EvaluateRoll(
                in input,
                currentState.SpecificEnergy,
                fixedDeltaTimeSeconds);

            var advanced = _flightStepper.AdvanceKinematics(in currentState, in input, fixedDeltaTimeSeconds);

            // Roll-out specific energy deduction
            if (triggeredBarrelRollDirection != 0f)
            {
                // The cost comes off the stepped energy and floors at zero; e.g. 15 energy after
                // the step minus 22 leaves 0.
                float newEnergy = MathF.Max(0f, advanced.SpecificEnergy - BarrelRollState.EnergyCost);
                advanced = advanced with { SpecificEnergy = newEnergy };
            }

            // The craft is lifted onto the surface only when ground is reported and the step ended
            // at or below it.
            if (groundContact.IsGrounded && advanced.Position.Y <= groundContact.GroundHeightMeters)
            {
                Vector3 vel = advanced.LinearVelocity;
                float vDotN = Vector3.Dot(vel, groundContact.SurfaceNormal);
                // Only the velocity component pointing into the surface is removed; e.g. normal
                // (0,1,0) and velocity (5,-3,0) give (5,0,0), while a craft moving away keeps its
                // velocity.
                Vector3 normalAdjustedVel = vDotN < 0f ? vel - groundContact.SurfaceNormal * vDotN : vel;

                advanced = advanced with
                {
                    Position = new Vector3(advanced.Position.X, groundContact.GroundHeightMeters, advanced.Position.Z),
                    LinearVelocity = normalAdjustedVel
                };
            }

            return advanced;
        }

        triggeredBarrelRollDirection = 0f;
        // No roll can trigger in ground mode, and the detector is reset on every such tick so it
        // starts fresh when ground mode is switched off.
        _rollDetector.Reset();

        // Descent applies only when no contact is reported and the craft is above the ground
        // height; no contact at or below that height falls through to taxi.
        if (!groundContact.IsGrounded && currentState.Position.Y > groundContact.GroundHeightMeters)
        {
            // ==========================================
            // Domain 2: Vertical Transition Descent
            // ==========================================
            _wasGroundedPreviousTick = false;
            // The descent still reports the aerial domain; only the taxi path reports ground
            // tread.
            activeDomain = LocomotionDomain.Aerial;

            return GroundLocomotionHelper.StepGroundModeDescent(
                _flightStepper,
                in currentState,
                in input,
                in groundContact,
                fixedDeltaTimeSeconds,
                GroundModeDescentRateMetersPerSec);
        }

        // ==========================================
        // Domain 3: Ground Taxi
        // ==========================================
        activeDomain = LocomotionDomain.GroundTread;

        // The reverse speed cap is supplied here, and the hull profile comes from the stepper, so
        // profile updates reach both flight and taxi.
        return GroundLocomotionHelper.StepGroundTaxi(
            HullProfile,
            ref _groundHeadingYawRad,
            ref _wasGroundedPreviousTick,
            in currentState,
            in input,
            in groundContact,
            MaxReverseTaxiSpeedMetersPerSec,
            fixedDeltaTimeSeconds);
    }

    public void ResetState()
    {
        _flightStepper.ResetState();
        _rollDetector.Reset();
        _groundHeadingYawRad = 0f;
        _wasGroundedPreviousTick = false;
        _isGroundModeActive = false;
    }

    /// <summary>
    /// The interface entry point forwards to the public method, so both calls behave identically.
    /// </summary>
    FlightKinematics IFlightLocomotionStrategy.AdvanceLocomotion(
        in FlightKinematics currentState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        out LocomotionDomain activeDomain,
        out float triggeredBarrelRollDirection)
        => AdvanceLocomotion(in currentState, in input, in groundContact, fixedDeltaTimeSeconds, out activeDomain, out triggeredBarrelRollDirection);
}
