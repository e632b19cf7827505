/*
 * Drives a timed full 360-degree roll. Begin arms the timer and picks a side. Each
 * ApplyTacticalOverride call then shortens the timer by the tick length and layers a roll angle,
 * proportional to elapsed time, onto the orientation that locomotion produced. It reports immunity
 * frames until time runs out and then hands the context back to normal flight.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames.States;

/// <summary>
/// Transient barrel roll state.
/// Applies roll about the local body Z-axis upon transition into this state.
/// </summary>
public sealed class BarrelRollState : IFrameTacticalState
{
    public const float DurationSeconds = 0.45f;
    public const float EnergyCost = 22.0f;

    private float _remainingSeconds = 0f;
    private float _rollDirection = 1f; // 1: right, -1: left
    private Quaternion _flightPathOrientation = Quaternion.Identity;

    public TacticalStateKind Kind => TacticalStateKind.BarrelRoll;

    public bool IsFinished => _remainingSeconds <= 0f;

    public float RollDirection => _rollDirection;

    public void Begin(float rollDirection, in FlightKinematics startState)
    {
        _remainingSeconds = DurationSeconds;
        // Any non-negative input, including zero, becomes a right roll; only negative values roll
        // left.
        _rollDirection = rollDirection >= 0f ? 1f : -1f;
        _flightPathOrientation = startState.Orientation;
    }

    public FlightKinematics ApplyTacticalOverride(
        in FlightKinematics previousState,
        in FlightKinematics postLocomotionState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        ref FrameTacticalContext tacticalContext)
    {
        // Clamped at zero so IsFinished holds once the roll has run its course and extra ticks add
        // no further angle.
        _remainingSeconds = MathF.Max(0f, _remainingSeconds - fixedDeltaTimeSeconds);
        _flightPathOrientation = postLocomotionState.Orientation;

        float elapsed = DurationSeconds - _remainingSeconds;
        float normalizedT = Math.Clamp(elapsed / DurationSeconds, 0f, 1f);
        // The angle grows linearly to one full turn; e.g. at 60 Hz the first tick gives elapsed
        // 0.0167 s, t≈0.037 and about 0.23 rad, and the final tick reaches 2π, which lines up with
        // the unrolled orientation.
        float currentRollAngle = _rollDirection * MathF.PI * 2f * normalizedT;

        var localRollOffset = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, currentRollAngle);
        // The roll offset is applied first, so it turns about the craft's own Z axis rather than
        // world Z.
        var rolledOrientation = Quaternion.Normalize(Quaternion.Concatenate(localRollOffset, _flightPathOrientation));

        // Position is rebuilt from the previous tick using locomotion's velocity, replacing the
        // position locomotion computed.
        Vector3 advancedPosition = previousState.Position + postLocomotionState.LinearVelocity * fixedDeltaTimeSeconds;

        tacticalContext = tacticalContext with
        {
            ActiveStateKind = _remainingSeconds > 0f ? TacticalStateKind.BarrelRoll : TacticalStateKind.NormalFlight,
            TurretWorldOrientation = _flightPathOrientation,
            FlightPathOrientation = _flightPathOrientation,
            HasEvasiveImmunityFrames = _remainingSeconds > 0f,
            StateRemainingSeconds = _remainingSeconds
        };

        return postLocomotionState with
        {
            Position = advancedPosition,
            Orientation = rolledOrientation
        };
    }

    public void Reset()
    {
        _remainingSeconds = 0f;
        _rollDirection = 1f;
        _flightPathOrientation = Quaternion.Identity;
    }
}
