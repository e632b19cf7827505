using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames.States;

/// <summary>
/// One-shot high-alpha maneuver state, tuned as Pugachev Cobra.
/// Decouples flight-path orientation from combat turret pointing: the hull
/// pitches to maximum nose-up alpha over a dedicated neighborhood of ticks,
/// then settles back. All outputs remain deterministic per-tick to serve
/// as direct replay-buffer inputs.
/// </summary>
public sealed class CobraManeuverState : IFrameTacticalState
{
    /// <summary>Total one-shot duration in deterministic seconds.</summary>
    public const float DurationSeconds = 0.8f;

    /// <summary>Maximum commanded pitch-up angle in radians (100 degrees).</summary>
    public const float MaxPitchAngleRad = 1.7453293f;

    /// <summary>Minimum cruise speed ratio below which the maneuver cannot execute.</summary>
    public const float MinCruiseSpeedRatio = 0.7f;

    /// <summary>Fraction of entry airspeed bled during apex pointing.</summary>
    public const float VelocityBleedFraction = 0.6f;

    /// <summary>Specific-energy cost in normalized units.</summary>
    public const float EnergyCost = 30.0f;

    /// <summary>
    /// Captured once in Begin; pitch is always applied on top of this frozen attitude rather than
    /// the live one.
    /// </summary>
    private Quaternion _flightPathOrientation = Quaternion.Identity;
    private Vector3 _entryVelocity = Vector3.Zero;
    /// <summary>
    /// Starts at zero, so the state counts as finished until Begin is called.
    /// </summary>
    private float _remainingSeconds;

    /// <summary>Behavioral kind identity tag.</summary>
    public TacticalStateKind Kind => TacticalStateKind.PugachevCobra;

    /// <summary>True when the fixed duration has elapsed.</summary>
    public bool IsFinished => _remainingSeconds <= 0.0001f;

    /// <summary>
    /// Begins the one-shot maneuver. Must be invoked exactly once at the
    /// entry tick with the capture in <paramref name="startState"/>.
    /// </summary>
    public void Begin(in FlightKinematics startState)
    {
        _remainingSeconds = DurationSeconds;
        _flightPathOrientation = startState.Orientation;
        _entryVelocity = startState.LinearVelocity;
    }

    /// <summary>
    /// Applies the deterministic Cobra transfer function.
    /// Yaw and roll stay frozen; pitch follows a sinusoidal
    /// ascension/recovery envelope against a still flight path.
    /// </summary>
    public FlightKinematics ApplyTacticalOverride(
        in FlightKinematics previousState,
        in FlightKinematics postLocomotionState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        ref FrameTacticalContext tacticalContext)
    {
        // The countdown is decremented before sampling, so the first tick already shows a nonzero
        // pitch.
        _remainingSeconds = MathF.Max(0f, _remainingSeconds - fixedDeltaTimeSeconds);

        float elapsed = DurationSeconds - _remainingSeconds;
        // With DurationSeconds at 0.8, a 0.4 s elapsed time gives normalized = 0.5 and an envelope
        // of 1, which is the full 100° apex.
        float normalized = Math.Clamp(elapsed / DurationSeconds, 0f, 1f);

        // Single smooth half-sine (apex at midpoint): rises 0->1 in the
        // first half, falls 1->0 in the second half.
        float envelope = MathF.Sin(normalized * MathF.PI);
        float pitchTheta = envelope * MaxPitchAngleRad;

        // Compose the commanded orientation around the entry-frame right
        // axis (local X at the ENTRY attitude) so the apex pitch rotates
        // about the craft's own pitch axis — then concatenate the frozen
        // flight-path (entry) attitude so yaw/roll hold steady while only
        // pitch follows the envelope.
        Quaternion pitchDelta = Quaternion.CreateFromAxisAngle(Vector3.UnitX, pitchTheta);
        // Renormalizing stops quaternion drift from feeding into the replay output.
        Quaternion commandedOrientation = Quaternion.Normalize(
            Quaternion.Concatenate(pitchDelta, _flightPathOrientation));

        // Bleed cruise speed toward the apex along a linear ramp.
        float velocityScale = 1f - VelocityBleedFraction * normalized;
        // Speed falls linearly to 40% of entry speed at the end of the maneuver and does not
        // recover inside this state.
        Vector3 bledVelocity = _entryVelocity * velocityScale;
        // The position is integrated from the previous tick, so the physics result's position is
        // discarded while the maneuver runs.
        Vector3 nextPosition = previousState.Position
            + bledVelocity * fixedDeltaTimeSeconds;

        // On the tick where time runs out, the context already reports normal flight and immunity
        // is cleared.
        tacticalContext = tacticalContext with
        {
            ActiveStateKind = IsFinished
                ? TacticalStateKind.NormalFlight
                : TacticalStateKind.PugachevCobra,
            TurretWorldOrientation = commandedOrientation,
            FlightPathOrientation = _flightPathOrientation,
            HasEvasiveImmunityFrames = !IsFinished,
            StateRemainingSeconds = _remainingSeconds
        };

        // Angular velocity is zeroed, and only the tick and energy from the locomotion step
        // survive.
        return new FlightKinematics(
            postLocomotionState.Tick,
            nextPosition,
            commandedOrientation,
            bledVelocity,
            Vector3.Zero,
            postLocomotionState.SpecificEnergy);
    }

    /// <summary>Resets one-shot state for framework reuse.</summary>
    public void Reset()
    {
        _remainingSeconds = 0f;
        _flightPathOrientation = Quaternion.Identity;
        _entryVelocity = Vector3.Zero;
    }
}
