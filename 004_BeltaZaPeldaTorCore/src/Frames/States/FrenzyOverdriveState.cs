using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames.States;

/// <summary>
/// Rank 8 Super Rare condensed burst state.
/// Rapidly accelerates thrust while draining baseline energy.
/// </summary>
public sealed class FrenzyOverdriveState : IFrameTacticalState
{
    /// <summary>Default total duration in active burst seconds.</summary>
    public const float DefaultDurationSeconds = 12.0f;

    /// <summary>Continuous energy drain rate (10 units per second on 0..1000 scale).</summary>
    public const float EnergyDrainRatePerSec = 10.0f;

    /// <summary>Rapid acceleration accumulation rate in m/s².</summary>
    public const float ThrustBoostAccelerationMetersPerSecSq = 18.0f;

    /// <summary>Cooldown multiplier applied to the next ascent reattempt (50% faster).</summary>
    public const float ReattackMultiplier = 0.5f;

    private float _remainingSeconds;

    /// <summary>Behavioral kind identity tag.</summary>
    public TacticalStateKind Kind => TacticalStateKind.FrenzyOverdrive;

    /// <summary>True while the burst is active.</summary>
    public bool IsActive => _remainingSeconds > 0f;

    /// <summary>True when the duration expires.</summary>
    public bool IsFinished => _remainingSeconds <= 0f;

    /// <summary>Remaining burst time in seconds.</summary>
    public float RemainingSeconds => _remainingSeconds;

    /// <summary>
    /// Begins the frenzy burst.
    /// </summary>
    public void Begin(float durationSeconds = DefaultDurationSeconds)
    {
        // Negative durations are clamped, so Begin(-1) leaves the burst inactive.
        _remainingSeconds = MathF.Max(0f, durationSeconds);
    }

    /// <summary>
    /// Forcefully cancels burst state (e.g. evasive intervention).
    /// </summary>
    public void Cancel()
    {
        _remainingSeconds = 0f;
    }

    /// <summary>
    /// Applies the deterministic Frenzy Overdrive transfer function.
    /// Drains specific energy and adds forward acceleration boost.
    /// </summary>
    public FlightKinematics ApplyTacticalOverride(
        in FlightKinematics previousState,
        in FlightKinematics postLocomotionState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        ref FrameTacticalContext tacticalContext)
    {
        // An expired burst or exhausted energy ends it for good; the physics result passes through
        // untouched.
        if (_remainingSeconds <= 0f || postLocomotionState.SpecificEnergy <= 0.001f)
        {
            _remainingSeconds = 0f;
            tacticalContext = tacticalContext with
            {
                ActiveStateKind = TacticalStateKind.NormalFlight,
                StateRemainingSeconds = 0f
            };
            return postLocomotionState;
        }

        // The timer is stepped before the flags are written, so the last active tick already
        // reports normal flight.
        _remainingSeconds = MathF.Max(0f, _remainingSeconds - fixedDeltaTimeSeconds);

        // 1. Drain specific energy
        float drainThisTick = EnergyDrainRatePerSec * fixedDeltaTimeSeconds;
        // At 60 Hz this drains 10 × 1/60 ≈ 0.167 energy units per tick, and energy is floored at
        // zero.
        float nextEnergy = MathF.Max(0f, postLocomotionState.SpecificEnergy - drainThisTick);

        // 2. Accumulate forward boost acceleration
        Vector3 boostAcceleration = postLocomotionState.Forward
            * (ThrustBoostAccelerationMetersPerSecSq * fixedDeltaTimeSeconds);

        // Each tick adds 18 × dt along the nose, for example 0.3 m/s at 60 Hz, on top of whatever
        // velocity the physics produced.
        Vector3 boostedVelocity = postLocomotionState.LinearVelocity + boostAcceleration;
        // Position is integrated again from the previous tick with the boosted velocity, which
        // replaces the locomotion step's position.
        Vector3 boostedPosition = previousState.Position + boostedVelocity * fixedDeltaTimeSeconds;

        // 3. Update context flags
        tacticalContext = tacticalContext with
        {
            ActiveStateKind = IsActive ? TacticalStateKind.FrenzyOverdrive : TacticalStateKind.NormalFlight,
            TurretWorldOrientation = postLocomotionState.Orientation,
            FlightPathOrientation = postLocomotionState.Orientation,
            HasEvasiveImmunityFrames = false,
            StateRemainingSeconds = _remainingSeconds
        };

        return postLocomotionState with
        {
            Position = boostedPosition,
            LinearVelocity = boostedVelocity,
            SpecificEnergy = nextEnergy
        };
    }

    /// <summary>Resets burst state for framework reuse.</summary>
    public void Reset()
    {
        _remainingSeconds = 0f;
    }
}
