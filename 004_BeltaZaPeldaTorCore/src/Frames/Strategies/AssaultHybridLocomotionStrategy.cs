/*
 * Advances a hybrid frame by one fixed tick in one of three ways, chosen by the ground-mode flag
 * and the ground sample. These are aerial flight through the flight stepper with double-tap
 * barrel-roll detection, a forced descent while ground mode is on but no contact is sensed, or
 * tread taxi once grounded. The strategy owns the roll detector, the taxi heading and the
 * first-grounded flag, all of which persist across calls. ResetState clears them together with the
 * stepper.
 */
namespace BeltaZa.PeldaTor.Core.Frames.Strategies;

using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Simulation;

/// <summary>Dual-mode State Machine: 6-DOF Aerial flight & Tactical Grounded Rear-Tread Taxi with Dynamic State Overwriting.</summary>
public sealed class AssaultHybridLocomotionStrategy : IFlightLocomotionStrategy
{
    public const float DefaultBarrelRollCooldownSeconds = 3.5f;
    public const float MaxReverseTreadSpeedMetersPerSec = 28f;
    public const float GroundModeDescentRateMetersPerSec = 16f;

    private readonly DeterministicFlightStepper _aerialStepper;
    private readonly DoubleTapRollDetector _rollDetector;

    /// <summary>
    /// The heading and grounded flag are passed by ref to the taxi helper. On the first grounded
    /// tick it seeds the heading from the current forward vector, then keeps integrating it.
    /// </summary>
    private float _groundHeadingYawRad;
    private bool _wasGroundedPreviousTick;
    private bool _isGroundModeActive;

    public AssaultHybridLocomotionStrategy()
        : this(FlightHullProfile.DefaultAssaultHybrid)
    {
    }

    public AssaultHybridLocomotionStrategy(FlightHullProfile hullProfile)
    {
        _aerialStepper = new DeterministicFlightStepper(hullProfile);
        _rollDetector = new DoubleTapRollDetector(DefaultBarrelRollCooldownSeconds);
        ResetState();
    }

    public FrameRole Role => FrameRole.AssaultHybrid;

    public FlightHullProfile HullProfile => _aerialStepper.HullProfile;

    public void UpdateHullProfile(FlightHullProfile hullProfile) => _aerialStepper.UpdateHullProfile(hullProfile);

    /// <summary>
    /// External code switches modes by writing this flag; the change takes effect on the next
    /// AdvanceLocomotion call, and ResetState clears it.
    /// </summary>
    public bool IsGroundModeActive
    {
        get => _isGroundModeActive;
        set => _isGroundModeActive = value;
    }

    public float BarrelRollCooldownSeconds => _rollDetector.RollCooldownSeconds;
    public float RollCooldownRemainingSeconds => _rollDetector.CooldownRemainingSeconds;

    public FlightKinematics AdvanceLocomotion(
        in FlightKinematics currentState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        out LocomotionDomain activeDomain,
        out float triggeredBarrelRollDirection)
    {
        // Sanitize inputs first to ensure NaN/OOB injections cannot escape this boundary.
        var sanitizedInput = input.Sanitize();

        if (!_isGroundModeActive)
        {
            // Clearing the grounded flag while flying means a later return to taxi reseeds the
            // heading from the forward vector at that moment.
            _wasGroundedPreviousTick = false;
            activeDomain = LocomotionDomain.Aerial;

            // MUST mutate `_rollDetector` exactly once per outer fixed-tick to avoid corrupting 0.25s timeout windows.
            triggeredBarrelRollDirection = _rollDetector.EvaluateRoll(
                in sanitizedInput,
                currentState.SpecificEnergy,
                fixedDeltaTimeSeconds);

            FlightKinematics state = _aerialStepper.AdvanceKinematics(in currentState, in sanitizedInput, fixedDeltaTimeSeconds);
            // A roll fires only when the detector returns a non-zero direction. Then 22 energy is
            // taken from the stepper's result and floored at zero: 30 becomes 8, and 15 becomes 0.
            if (!triggeredBarrelRollDirection.Equals(0f))
            {
                float stabilizedPostRollEnergy = MathF.Max(0f, state.SpecificEnergy - 22f);
                state = state with { SpecificEnergy = stabilizedPostRollEnergy };
            }

            // Physical collision guard against the sensed ground contact
            if (groundContact.IsGrounded && state.Position.Y <= groundContact.GroundHeightMeters)
            {
                // Only clamp downward normal components; preserve forward and lateral horizontal speed.
                Vector3 velocity = state.LinearVelocity;
                // Only the velocity component pointing into the surface is removed. With an upward
                // normal and velocity (5, -3, 2), normalDot is -3 and the result is (5, 0, 2);
                // upward motion passes unchanged.
                float normalDot = Vector3.Dot(velocity, groundContact.SurfaceNormal);
                Vector3 clampedVelocity = normalDot < 0f
                    ? velocity - (groundContact.SurfaceNormal * normalDot)
                    : velocity;

                // The height is snapped to the sampled ground height while X and Z are kept, since
                // the sample supplies a height, not a surface point.
                state = state with
                {
                    Position = new Vector3(state.Position.X, groundContact.GroundHeightMeters, state.Position.Z),
                    LinearVelocity = clampedVelocity
                };
            }

            return state;
        }

        triggeredBarrelRollDirection = 0f;
        // No roll can trigger in ground mode. Resetting the detector every tick also zeroes its
        // cooldown and any primed tap, so flight resumes with a clean detector.
        _rollDetector.Reset();

        // Ground mode requested but no contact yet: keep descending toward the ground
        if (!groundContact.IsGrounded && currentState.Position.Y > groundContact.GroundHeightMeters)
        {
            // Descent runs while the sensor reports no contact and the frame is above the ground
            // height; the domain stays Aerial until then.
            _wasGroundedPreviousTick = false;
            activeDomain = LocomotionDomain.Aerial;
            // Simple linear aerial descend path toward the ground
            return GroundLocomotionHelper.StepGroundModeDescent(
                _aerialStepper,
                in currentState,
                sanitizedInput,
                groundContact,
                fixedDeltaTimeSeconds,
                GroundModeDescentRateMetersPerSec);
        }

        // Taxi is reached when contact is sensed, or when the frame is at or below the ground
        // height even without contact.
        activeDomain = LocomotionDomain.GroundTread;
        return GroundLocomotionHelper.StepGroundTaxi(
            HullProfile,
            ref _groundHeadingYawRad,
            ref _wasGroundedPreviousTick,
            in currentState,
            sanitizedInput,
            groundContact,
            MaxReverseTreadSpeedMetersPerSec,
            fixedDeltaTimeSeconds);
    }

    public void ResetState()
    {
        _aerialStepper.ResetState();
        _rollDetector.Reset();
        _groundHeadingYawRad = 0f;
        _wasGroundedPreviousTick = false;
        _isGroundModeActive = false;
    }

    /// <summary>
    /// The explicit interface member only forwards to the public method, so both call paths share
    /// the same state.
    /// </summary>
    FlightKinematics IFlightLocomotionStrategy.AdvanceLocomotion(
        in FlightKinematics currentState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        out LocomotionDomain activeDomain,
        out float triggeredBarrelRollDirection) =>
        AdvanceLocomotion(in currentState, in input, in groundContact, fixedDeltaTimeSeconds, out activeDomain, out triggeredBarrelRollDirection);
}
