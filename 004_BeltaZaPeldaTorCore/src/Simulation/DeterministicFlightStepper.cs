/*
 * Advances flight kinematics by one fixed step. Sanitized input becomes target body rates, and a
 * PID rig turns them into angular acceleration that is clamped to hull limits before orientation
 * is integrated. The boost capacitor is then stepped from the state's own energy. Whether boost
 * actually fired picks the target speed, and velocity moves toward it along the new nose. The PID
 * rig and capacitor persist between calls, so steps must come in tick order, and ResetState clears
 * both.
 */
using System;
using System.Linq;
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Simulation;

public sealed class DeterministicFlightStepper : IFlightKinematicsStepper
{
	/// <summary>
	/// This profile is read on every step, so UpdateHullProfile takes effect on the next call
	/// without refilling the capacitor.
	/// </summary>
	private FlightHullProfile _hullProfile;
	private AngularPidRig _angularPidRig;
	private BoostCapacitorState _boostCapacitor;

	public DeterministicFlightStepper(FlightHullProfile hullProfile)
		: this(hullProfile, AngularPidRig.CreateDefault()) {}

	public DeterministicFlightStepper(FlightHullProfile hullProfile,
									  AngularPidRig angularPidRig)
	{
		_hullProfile = hullProfile;
		_angularPidRig = angularPidRig;
		// The first step overwrites this energy with the incoming state's SpecificEnergy, so only
		// the capacitor's other fields carry over from this full start.
		_boostCapacitor = BoostCapacitorState.CreateFull(hullProfile.MaxSpecificEnergy);
	}

	public FlightHullProfile HullProfile => _hullProfile;

	public void UpdateHullProfile(FlightHullProfile hullProfile) => _hullProfile = hullProfile;

	/// <summary>
	/// Afterburner energy store with its regen delay and depletion lockout; its energy follows the
	/// kinematics' SpecificEnergy at the start of every step.
	/// </summary>
	public BoostCapacitorState BoostCapacitorState => _boostCapacitor;

	/// <summary>True while the store is locked out after running empty.</summary>
	public bool IsBoostDepletionLocked => _boostCapacitor.IsDepletionLocked;

	/// <summary>
	/// Replaces the capacitor, e.g. after an external energy cost; the caller keeps the kinematics'
	/// SpecificEnergy in step with it.
	/// </summary>
	public void SetBoostCapacitorState(BoostCapacitorState boostCapacitorState) => _boostCapacitor = boostCapacitorState;

	/// <summary>
	/// Restores the start-up condition for the current hull profile. FixedTickRunner calls this on
	/// construction and on Reset.
	/// </summary>
	public void ResetState()
	{
		_angularPidRig.Reset();
		_boostCapacitor = BoostCapacitorState.CreateFull(_hullProfile.MaxSpecificEnergy);
	}

	public FlightKinematics AdvanceKinematics(in FlightKinematics currentState,
											  in FlightInput input,
											  float fixedDeltaTimeSeconds)
	{
		var sanitizedInput = input.Sanitize();

		// The ring offset is inverted and added to the override axis before clamping, so the two
		// can cancel: ring Y 0.6 with override 0.6 gives a target of 0.
		float targetPitchRate = DeterministicMath.ClampSymmetricUnit(-sanitizedInput.SteeringRingOffset.Y + sanitizedInput.PitchOverrideAxis);
		float targetYawRate = DeterministicMath.ClampSymmetricUnit(-sanitizedInput.SteeringRingOffset.X + sanitizedInput.YawOverrideAxis);
		
		// Horizontal ring offset also feeds roll with the same sign as yaw: ring X 0.5 with
		// AutoBankFactor 0.4 adds -0.2 to the roll override.
		float autoBankRollFactor = -sanitizedInput.SteeringRingOffset.X * _hullProfile.AutoBankFactor;
		float targetRollRate = DeterministicMath.ClampSymmetricUnit(sanitizedInput.RollOverrideAxis + autoBankRollFactor);

		var targetRateVector = new Vector3(targetPitchRate * _hullProfile.MaxPitchRateRadPerSec,
											targetYawRate * _hullProfile.MaxYawRateRadPerSec,
											targetRollRate * _hullProfile.MaxRollRateRadPerSec);

		var computedAngularAcceleration = _angularPidRig.ComputeAngularAcceleration(targetRateVector,
																					 currentState.AngularVelocity,
																					 fixedDeltaTimeSeconds);

		// One acceleration limit applies to all three axes. With 3 rad/s² and a 1/60 s step,
		// angular velocity changes by at most 0.05 rad/s per tick.
		float maxAngularAccel = _hullProfile.AngularAccelerationRadPerSecSq;
		var clampedAngularAccel = new Vector3(Math.Clamp(computedAngularAcceleration.X, -maxAngularAccel, maxAngularAccel),
											  Math.Clamp(computedAngularAcceleration.Y, -maxAngularAccel, maxAngularAccel),
											  Math.Clamp(computedAngularAcceleration.Z, -maxAngularAccel, maxAngularAccel));

		var updatedAngularVelocityPreClamp = currentState.AngularVelocity + (clampedAngularAccel * fixedDeltaTimeSeconds);
		
		// Clamping after integration keeps each axis within its max rate, even when the incoming
		// state exceeded it.
		var finalAngularVelocity = new Vector3(Math.Clamp(updatedAngularVelocityPreClamp.X, -_hullProfile.MaxPitchRateRadPerSec, _hullProfile.MaxPitchRateRadPerSec),
											   Math.Clamp(updatedAngularVelocityPreClamp.Y, -_hullProfile.MaxYawRateRadPerSec, _hullProfile.MaxYawRateRadPerSec),
											   Math.Clamp(updatedAngularVelocityPreClamp.Z, -_hullProfile.MaxRollRateRadPerSec, _hullProfile.MaxRollRateRadPerSec));

		// Orientation is integrated with this step's final angular velocity, and the result also
		// sets the thrust direction below.
		var nextOrientation = DeterministicMath.IntegrateLocalAngularVelocity(currentState.Orientation,
																			  finalAngularVelocity,
																			  fixedDeltaTimeSeconds);

		// Afterburner is cancelled by the air brake; the capacitor drains while it burns, and
		// otherwise regenerates up to MaxSpecificEnergy after its delay or depletion lockout. The
		// store starts from the state's energy, so costs written into the kinematics count.
		bool wantsBoost = sanitizedInput.IsAfterburnerActive && !sanitizedInput.IsAirBrakeActive;
		_boostCapacitor = BoostCapacitorStepper.StepTick(_boostCapacitor with { SpecificEnergy = currentState.SpecificEnergy },
														 wantsBoost,
														 _hullProfile.MaxSpecificEnergy,
														 _hullProfile.AfterburnerDrainPerSec,
														 _hullProfile.SpecificEnergyRegenPerSec,
														 fixedDeltaTimeSeconds,
														 out bool isBoostActive);
		var nextSpecificEnergy = _boostCapacitor.SpecificEnergy;

		// The out flag from StepTick, not the raw request, gates afterburner speed, so a drained
		// or locked store falls through to the throttle branches.
		ComputeTargetSpeedAndMaxDelta(in currentState, in sanitizedInput, isBoostActive, fixedDeltaTimeSeconds, out float targetSpeed, out float maxSpeedDelta);

		var forwardDirection = Vector3.Transform(-Vector3.UnitZ, nextOrientation);
		var targetVelocity = forwardDirection * targetSpeed;

		// The target is a whole velocity vector along the new nose, so heading and speed changes
		// share the same maxSpeedDelta.
		var nextLinearVelocity = DeterministicMath.MoveTowards(currentState.LinearVelocity, targetVelocity, maxSpeedDelta);
		var nextPosition = currentState.Position + (nextLinearVelocity * fixedDeltaTimeSeconds);

		return new FlightKinematics(currentState.Tick + 1u,
									nextPosition,
									nextOrientation,
									nextLinearVelocity,
									finalAngularVelocity,
									nextSpecificEnergy);
	}

	/// <summary>
	/// Branches are checked in priority order: brake or negative throttle, then active boost, then
	/// positive throttle, then zero throttle.
	/// </summary>
	private void ComputeTargetSpeedAndMaxDelta(in FlightKinematics currentState,
											   in FlightInput sanitizedInput,
											   bool canAfterburn,
											   float fixedDeltaTimeSeconds,
											   out float targetSpeed,
											   out float maxSpeedDelta)
	{
		// Throttle within ±0.000001 counts as zero. Negative throttle brakes in proportion: -0.5
		// with 40 m/s² deceleration at 1/60 s allows about 0.33 m/s of change per tick.
		if (sanitizedInput.IsAirBrakeActive || sanitizedInput.ThrottleAxis < -0.000001f)
		{
			float brakeThrottleFactor = sanitizedInput.IsAirBrakeActive ? 1f : MathF.Abs(sanitizedInput.ThrottleAxis);
			targetSpeed = _hullProfile.MinAirBrakeSpeedMetersPerSec;
			maxSpeedDelta = _hullProfile.BrakingDecelerationMetersPerSecSq * brakeThrottleFactor * fixedDeltaTimeSeconds;
		}
		else if (canAfterburn)
		{
			targetSpeed = _hullProfile.AfterburnerSpeedMetersPerSec;
			maxSpeedDelta = _hullProfile.LinearAccelerationMetersPerSecSq * fixedDeltaTimeSeconds;
		}
		else if (sanitizedInput.ThrottleAxis > 0.000001f)
		{
			targetSpeed = _hullProfile.CruiseSpeedMetersPerSec * sanitizedInput.ThrottleAxis;
			maxSpeedDelta = _hullProfile.LinearAccelerationMetersPerSecSq * fixedDeltaTimeSeconds;
		}
		else
		{
			// A squared length of 0.01 means a speed at or below 0.1 m/s.
			if (currentState.LinearVelocity.LengthSquared() <= 0.01f)
			{
				targetSpeed = 0f;
				maxSpeedDelta = _hullProfile.BrakingDecelerationMetersPerSecSq * fixedDeltaTimeSeconds;
			}
			else
			{
				// With zero throttle and any real motion, the target is full cruise speed rather
				// than a stop.
				targetSpeed = _hullProfile.CruiseSpeedMetersPerSec;
				maxSpeedDelta = _hullProfile.LinearAccelerationMetersPerSecSq * fixedDeltaTimeSeconds;
			}
		}
	}

	FlightKinematics IFlightKinematicsStepper.AdvanceKinematics(in FlightKinematics currentState,
																in FlightInput input,
																float fixedDeltaTimeSeconds)
		=> AdvanceKinematics(in currentState, in input, fixedDeltaTimeSeconds);
}
