/*
 * Moves one support VTOL frame forward by one fixed tick, using the same three-way split as the
 * bomber. Ground mode on and airborne above the ground gives a descent, ground mode on otherwise
 * gives a taxi, and ground mode off gives aerial flight. Aerial flight takes the
 * DeterministicFlightStepper result and changes only its velocity. Negative throttle blends it
 * toward reverse flight, and at or below cruise speed it adds lateral strafe. Position is then
 * recomputed from that velocity. A barrel roll charges the boost capacitor, and a final clamp
 * keeps the frame from sinking into grounded terrain.
 */
using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Simulation;

namespace BeltaZa.PeldaTor.Core.Frames.Strategies;

/// <summary>
/// Locomotion strategy model for the SupportVtol (M-Frame / M-Rig) combat class.
/// Operates as an omni-directional vertical take-off support gunship with reverse flight and lateral hover strafing.
/// </summary>
public sealed class SupportVtolLocomotionStrategy : IFlightLocomotionStrategy
{
    /// <summary>
    /// Minimum cooldown required between consecutive barrel rolls: 4.0 seconds.
    /// </summary>
    public const float DefaultBarrelRollCooldownSeconds = 4.0f;

    /// <summary>
    /// Maximum reverse flight speed: 45.0 m/s.
    /// </summary>
    public const float MaxReverseFlightSpeedMetersPerSec = 45.0f;

    /// <summary>
    /// Lateral hover strafing speed allowance: 35.0 m/s.
    /// </summary>
    public const float MaxLateralStrafeSpeedMetersPerSec = 35.0f;

    /// <summary>
    /// Maximum reverse ground taxiing speed: 10.0 m/s.
    /// </summary>
    public const float MaxReverseTaxiSpeedMetersPerSec = 10.0f;

    /// <summary>
    /// Mid-air vertical landing gear recovery speed: 16.0 m/s downward.
    /// </summary>
    public const float GroundModeDescentRateMetersPerSec = 16.0f;

    /// <summary>
    /// Owns the hull profile and boost capacitor that the public HullProfile, BoostCapacitorState
    /// and IsBoostDepletionLocked read through.
    /// </summary>
    private readonly DeterministicFlightStepper _flightStepper;
    private readonly DoubleTapRollDetector _rollDetector;

    /// <summary>
    /// Taxi heading, changed only by the taxi helper through a ref argument.
    /// </summary>
    private float _groundHeadingYawRad;
    /// <summary>
    /// Set false on every descent and aerial tick. The taxi helper maintains it by ref while the
    /// frame is on the ground.
    /// </summary>
    private bool _wasGroundedPreviousTick;
    private bool _isGroundModeActive;

    /// <summary>
    /// Initializes a new instance of the <see cref="SupportVtolLocomotionStrategy"/> class with default support vtol profile.
    /// </summary>
    public SupportVtolLocomotionStrategy() : this(
        FlightHullProfile.DefaultSupportVtol)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SupportVtolLocomotionStrategy"/> class with custom physics profile.
    /// </summary>
    /// <param name="hullProfile">Frame physics kinematics profile table.</param>
    public SupportVtolLocomotionStrategy(FlightHullProfile hullProfile)
    {
        _flightStepper = new DeterministicFlightStepper(hullProfile);
        _rollDetector = new DoubleTapRollDetector(
            DefaultBarrelRollCooldownSeconds,
            0.35f,
            0.25f,
            22.0f);
        // Must run after the stepper and detector exist, because ResetState calls into both.
        ResetState();
    }

    /// <inheritdoc />
    public FrameRole Role => FrameRole.SupportVtol;

    /// <inheritdoc />
    public TacticalCapabilities Capabilities =>
        TacticalCapabilities.GroundGearTaxi |
        TacticalCapabilities.MidAirHover |
        TacticalCapabilities.OmniDirectionalVtol;

    /// <inheritdoc />
    public FlightHullProfile HullProfile => _flightStepper.HullProfile;

    /// <inheritdoc />
    public void UpdateHullProfile(FlightHullProfile hullProfile)
    {
        // Replaces only the stepper's profile. The strafe gate at the cruise-speed check reads
        // HullProfile, so it follows the new profile from the next tick.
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
        // Ground mode can be switched on while airborne. The descent branch then handles the frame
        // until it is grounded or at terrain height.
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
            // Resetting on every ground-mode tick means no roll fires here, and the detector
            // starts from its reset state once flying resumes.
            _rollDetector.Reset();

            // Either ground contact or being at or below terrain height sends the frame to taxi
            // instead of descent.
            if (!groundContact.IsGrounded && currentState.Position.Y > groundContact.GroundHeightMeters)
            {
                _wasGroundedPreviousTick = false;
                activeDomain = LocomotionDomain.Aerial;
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
                // A local copy is needed to pass the profile with an explicit in modifier.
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
            return StepAerialVtolFlight(in currentState, in input, in groundContact, fixedDeltaTimeSeconds, out activeDomain, out triggeredBarrelRollDirection);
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

    private FlightKinematics StepAerialVtolFlight(
        in FlightKinematics currentState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float dt,
        out LocomotionDomain activeDomain,
        out float triggeredBarrelRollDirection)
    {
        _wasGroundedPreviousTick = false;
        activeDomain = LocomotionDomain.Aerial;
        // The roll check uses the energy from before this tick's stepper update.
        triggeredBarrelRollDirection = _rollDetector.EvaluateRoll(in input, currentState.SpecificEnergy, dt);

        var nextStep = _flightStepper.AdvanceKinematics(in currentState, in input, dt);
        // Starts from the stepper's velocity. Only this working copy is reshaped before it is
        // written back.
        var targetVelocity = nextStep.LinearVelocity;

        // The small dead zone stops slight negative throttle noise from starting reverse flight.
        if (input.ThrottleAxis < -0.05f)
        {
            var reverseSpeed = -input.ThrottleAxis * MaxReverseFlightSpeedMetersPerSec;
            var reverseVelocity = -nextStep.Forward * reverseSpeed;
            // For example, throttle -0.5 gives a reverse speed of 22.5 backward along Forward. At
            // dt = 1/60 the blend factor is 4/60 ≈ 0.067 per tick, and any dt of 0.25 or more
            // snaps straight to the reverse velocity.
            targetVelocity = Vector3.Lerp(targetVelocity, reverseVelocity, MathF.Min(1.0f, dt * 4.0f));
        }

        // Strafe is gated on the stepper's speed, so above cruise speed the roll override axis
        // adds no sideways motion.
        if (MathF.Abs(input.RollOverrideAxis) > 0.05f && nextStep.Speed <= HullProfile.CruiseSpeedMetersPerSec)
        {
            var strafeVelocity = nextStep.Right * (input.RollOverrideAxis * MaxLateralStrafeSpeedMetersPerSec);
            // Blending toward target plus strafe is the same as adding strafe × t. With the axis
            // at 1 and dt = 1/60, that is 35 × 5 / 60 ≈ 2.92 along Right for this tick.
            targetVelocity = Vector3.Lerp(targetVelocity, targetVelocity + strafeVelocity, MathF.Min(1.0f, dt * 5.0f));
        }

        if (triggeredBarrelRollDirection != 0.0f)
        {
            // The 22-unit roll cost is deducted after the stepper has run. SpecificEnergy is then
            // synced, and the later with expression leaves it untouched.
            _flightStepper.SetBoostCapacitorState(
                BoostCapacitorStepper.DeductExternalEnergy(_flightStepper.BoostCapacitorState, 22.0f));
            nextStep = nextStep with { SpecificEnergy = _flightStepper.BoostCapacitorState.SpecificEnergy };
        }

        // Replaces the stepper's position with one advanced from the previous position by the
        // reshaped velocity, so reverse and strafe both move the frame on this same tick.
        nextStep = nextStep with
        {
            Position = currentState.Position + targetVelocity * dt,
            LinearVelocity = targetVelocity
        };

        if (groundContact.IsGrounded && nextStep.Position.Y <= groundContact.GroundHeightMeters)
        {
            var velocity = nextStep.LinearVelocity;
            var verticalComponent = Vector3.Dot(velocity, groundContact.SurfaceNormal);
            // Cancels only the velocity that goes into the surface. With normal (0,1,0) and
            // velocity (3,-6,2), the result is (3,0,2).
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
    /// Forwards interface calls to the public AdvanceLocomotion so both call paths behave the same.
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
