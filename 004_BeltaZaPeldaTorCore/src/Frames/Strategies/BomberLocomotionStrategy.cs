/*
 * Moves one bomber frame forward by one fixed tick and picks one of three paths on each call. If
 * ground mode is on and the frame is airborne above the ground, it runs a timed descent. If ground
 * mode is on otherwise, it runs a ground taxi. If ground mode is off, it flies. Aerial flight runs
 * the DeterministicFlightStepper and then adds three things to its result: a dive speed assist, a
 * barrel-roll energy charge and a ground clamp. The stepper, roll detector, taxi heading and
 * grounded flag all carry over between ticks, so ticks must arrive in order, and ResetState
 * returns all of them to their starting values.
 */
using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Simulation;

namespace BeltaZa.PeldaTor.Core.Frames.Strategies;

/// <summary>
/// Locomotion strategy model for the Bomber (B-Frame / B-Rig) combat class.
/// Operates as an aerial bomber with a dive-acceleration assist and a ground gear taxi mode.
/// </summary>
public sealed class BomberLocomotionStrategy : IFlightLocomotionStrategy
{
    /// <summary>
    /// Minimum cooldown required between consecutive barrel rolls: 3.0 seconds.
    /// </summary>
    public const float DefaultBarrelRollCooldownSeconds = 3.0f;

    /// <summary>
    /// Maximum reverse taxiing speed while in ground gear mode: 10.0 m/s.
    /// </summary>
    public const float MaxReverseTaxiSpeedMetersPerSec = 10.0f;

    /// <summary>
    /// Mid-air vertical landing gear recovery speed: 16.0 m/s downward.
    /// </summary>
    public const float GroundModeDescentRateMetersPerSec = 16.0f;

    /// <summary>
    /// Owns the hull profile, boost capacitor and boost lock state. HullProfile,
    /// BoostCapacitorState and IsBoostDepletionLocked all read straight through to it.
    /// </summary>
    private readonly DeterministicFlightStepper _flightStepper;
    private readonly DoubleTapRollDetector _rollDetector;

    /// <summary>
    /// Taxi heading, changed only by GroundLocomotionHelper.StepGroundTaxi through a ref argument,
    /// and zeroed by ResetState.
    /// </summary>
    private float _groundHeadingYawRad;
    /// <summary>
    /// Forced false on every descent and aerial tick here. The taxi helper receives it by ref and
    /// keeps it up to date while the frame is taxiing.
    /// </summary>
    private bool _wasGroundedPreviousTick;
    private bool _isGroundModeActive;

    /// <summary>
    /// Initializes a new instance of the <see cref="BomberLocomotionStrategy"/> class with default bomber profile.
    /// </summary>
    public BomberLocomotionStrategy() : this(
        FlightHullProfile.DefaultBomber)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BomberLocomotionStrategy"/> class with custom physics profile.
    /// </summary>
    /// <param name="hullProfile">Frame physics kinematics profile table.</param>
    public BomberLocomotionStrategy(FlightHullProfile hullProfile)
    {
        _flightStepper = new DeterministicFlightStepper(hullProfile);
        _rollDetector = new DoubleTapRollDetector(
            DefaultBarrelRollCooldownSeconds,
            0.35f,
            0.25f,
            22.0f);
        // Must run after both readonly fields are assigned, because ResetState calls into the
        // stepper and the roll detector.
        ResetState();
    }

    /// <inheritdoc />
    public FrameRole Role => FrameRole.Bomber;

    /// <inheritdoc />
    public TacticalCapabilities Capabilities =>
        TacticalCapabilities.GroundGearTaxi |
        TacticalCapabilities.MidAirHover |
        TacticalCapabilities.GroundBombingMode;

    /// <inheritdoc />
    public FlightHullProfile HullProfile => _flightStepper.HullProfile;

    /// <inheritdoc />
    public void UpdateHullProfile(FlightHullProfile hullProfile)
    {
        // Replaces the profile inside the stepper only. Roll cooldown, heading and ground-mode
        // state are left untouched.
        _flightStepper.UpdateHullProfile(hullProfile);
    }

    /// <inheritdoc />
    public bool IsBoostDepletionLocked => _flightStepper.IsBoostDepletionLocked;

    /// <inheritdoc />
    public BoostCapacitorState BoostCapacitorState => _flightStepper.BoostCapacitorState;

    /// <summary>
    /// Gets or sets whether ground gear mode is currently engaged (when grounded).
    /// </summary>
    public bool IsGroundModeActive
    {
        get => _isGroundModeActive;
        // There is no grounded check, so a caller may turn ground mode on in mid-air.
        // AdvanceLocomotion then runs the descent path until ground contact.
        set => _isGroundModeActive = value;
    }

    /// <inheritdoc />
    public float BarrelRollCooldownSeconds => _rollDetector.RollCooldownSeconds;

    /// <inheritdoc />
    public float RollCooldownRemainingSeconds => _rollDetector.CooldownRemainingSeconds;

    /// <inheritdoc />
    public FlightKinematics AdvanceLocomotion(
        in FlightKinematics currentState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        out LocomotionDomain activeDomain,
        out float triggeredBarrelRollDirection)
    {
        if (_isGroundModeActive)
        {
            triggeredBarrelRollDirection = 0.0f;
            // The detector is reset on every ground-mode tick, so no roll can fire and it is in
            // its reset state when aerial flight resumes.
            _rollDetector.Reset();

            // Descent needs both conditions. If either one fails, for example a grounded frame
            // sitting slightly above the sampled height, the taxi path runs instead.
            if (!groundContact.IsGrounded && currentState.Position.Y > groundContact.GroundHeightMeters)
            {
                _wasGroundedPreviousTick = false;
                activeDomain = LocomotionDomain.Aerial;
                // Descends at the 16 m/s ground-mode rate through the shared stepper. The domain
                // is reported as Aerial even though ground mode is on.
                return GroundLocomotionHelper.StepGroundModeDescent(
                    _flightStepper,
                    in currentState,
                    in input,
                    in groundContact,
                    fixedDeltaTimeSeconds,
                    GroundModeDescentRateMetersPerSec);
            }
            else
            {
                activeDomain = LocomotionDomain.GroundTread;
                // Copied into a local because an explicit in argument needs a variable, not a
                // property value.
                var hullProfile = HullProfile;
                return GroundLocomotionHelper.StepGroundTaxi(
                    in hullProfile,
                    ref _groundHeadingYawRad,
                    ref _wasGroundedPreviousTick,
                    in currentState,
                    in input,
                    in groundContact,
                    MaxReverseTaxiSpeedMetersPerSec,
                    fixedDeltaTimeSeconds);
            }
        }
        else
        {
            return StepAerialFlight(in currentState, in input, in groundContact, fixedDeltaTimeSeconds, out activeDomain, out triggeredBarrelRollDirection);
        }
    }

    /// <inheritdoc />
    public void ResetState()
    {
        _flightStepper.ResetState();
        _rollDetector.Reset();
        _groundHeadingYawRad = 0.0f;
        _wasGroundedPreviousTick = false;
        _isGroundModeActive = false;
    }

    private FlightKinematics StepAerialFlight(
        in FlightKinematics currentState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float dt,
        out LocomotionDomain activeDomain,
        out float triggeredBarrelRollDirection)
    {
        _wasGroundedPreviousTick = false;
        activeDomain = LocomotionDomain.Aerial;
        // Evaluated against the energy in the incoming state, before the stepper changes the
        // capacitor for this tick.
        triggeredBarrelRollDirection = _rollDetector.EvaluateRoll(in input, currentState.SpecificEnergy, dt);

        var nextStep = _flightStepper.AdvanceKinematics(in currentState, in input, dt);

        // Dive assist, applied only when the nose points down past -0.2 on Y with forward
        // throttle. For example, Forward.Y = -0.5 at dt = 1/60 adds 0.5 × 15 / 60 = 0.125 along
        // Forward.
        if (nextStep.Forward.Y < -0.2f && input.ThrottleAxis > 0.0f)
        {
            var gravityPullSpeed = MathF.Abs(nextStep.Forward.Y) * 15.0f * dt;
            var updatedVelocity = nextStep.LinearVelocity + nextStep.Forward * gravityPullSpeed;
            // Only velocity is changed here. The stepper's position is kept, so the extra speed
            // first moves the frame on the next tick.
            nextStep = nextStep with { LinearVelocity = updatedVelocity };
        }

        if (triggeredBarrelRollDirection != 0.0f)
        {
            // The 22-unit roll cost is taken after AdvanceKinematics so that it applies to the
            // capacitor state that step left. The returned SpecificEnergy is then refreshed to
            // match.
            _flightStepper.SetBoostCapacitorState(
                BoostCapacitorStepper.DeductExternalEnergy(_flightStepper.BoostCapacitorState, 22.0f));
            nextStep = nextStep with { SpecificEnergy = _flightStepper.BoostCapacitorState.SpecificEnergy };
        }

        if (groundContact.IsGrounded && nextStep.Position.Y <= groundContact.GroundHeightMeters)
        {
            var velocity = nextStep.LinearVelocity;
            var verticalComponent = Vector3.Dot(velocity, groundContact.SurfaceNormal);
            // Removes only the part of the velocity that pushes into the surface. With normal
            // (0,1,0) and velocity (10,-4,0), the dot product is -4 and the result is (10,0,0).
            // Velocity moving away from the surface passes through unchanged.
            var outwardVelocity = verticalComponent < 0.0f
                ? velocity - (groundContact.SurfaceNormal * verticalComponent)
                : velocity;

            nextStep = nextStep with
            {
                Position = new Vector3(
                    nextStep.Position.X,
                    groundContact.GroundHeightMeters,
                    nextStep.Position.Z),
                LinearVelocity = outwardVelocity
            };
        }

        return nextStep;
    }

    /// <summary>
    /// Interface calls go through this explicit implementation to the public method, so both call
    /// paths behave the same.
    /// </summary>
    FlightKinematics IFlightLocomotionStrategy.AdvanceLocomotion(
        in FlightKinematics currentState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        out LocomotionDomain activeDomain,
        out float triggeredBarrelRollDirection)
    {
        return AdvanceLocomotion(
            in currentState,
            in input,
            in groundContact,
            fixedDeltaTimeSeconds,
            out activeDomain,
            out triggeredBarrelRollDirection);
    }
}
