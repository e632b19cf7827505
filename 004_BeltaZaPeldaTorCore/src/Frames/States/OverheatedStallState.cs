using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames.States;

/// <summary>
/// 3.5-second gliding overheat penalty state.
/// Overrides controls with glide trajectories.
/// </summary>
public sealed class OverheatedStallState : IFrameTacticalState
{
    /// <summary>Stall penalty duration in deterministic seconds.</summary>
    public const float DefaultPenaltyDurationSeconds = 3.5f;

    /// <summary>Minimum glide speed floor in m/s.</summary>
    public const float MinGlideSpeedFloorMetersPerSec = 15.0f;

    /// <summary>Agility damping factor applied to angular velocity during stall.</summary>
    public const float AgilityDampingFactor = 0.35f;

    private float _remainingSeconds;

    /// <summary>Behavioral kind identity tag.</summary>
    public TacticalStateKind Kind => TacticalStateKind.OverheatedStall;

    /// <summary>True when the cooldown is active.</summary>
    public bool IsActive => _remainingSeconds > 0f;

    /// <summary>True when the duration expires.</summary>
    public bool IsRecovered => _remainingSeconds <= 0f;

    /// <summary>Remaining cooldown time in seconds.</summary>
    public float RemainingSeconds => _remainingSeconds;

    /// <summary>
    /// Begins the overheat cooldown penalty.
    /// </summary>
    public void Begin(float penaltyDurationSeconds = DefaultPenaltyDurationSeconds)
    {
        // Negative durations are clamped to zero, so the penalty never starts.
        _remainingSeconds = MathF.Max(0f, penaltyDurationSeconds);
    }

    /// <summary>
    /// Forcefully clears cooldown penalty.
    /// </summary>
    public void Clear()
    {
        _remainingSeconds = 0f;
    }

    /// <summary>
    /// Applies deterministic glide transfer function.
    /// Forces forward glide trajectory with speed floor and dampens control authority.
    /// </summary>
    public FlightKinematics ApplyTacticalOverride(
        in FlightKinematics previousState,
        in FlightKinematics postLocomotionState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        ref FrameTacticalContext tacticalContext)
    {
        // While inactive the state passes the physics result through, and only the context is
        // reset to normal flight.
        if (_remainingSeconds <= 0f)
        {
            tacticalContext = tacticalContext with
            {
                ActiveStateKind = TacticalStateKind.NormalFlight,
                StateRemainingSeconds = 0f
            };
            return postLocomotionState;
        }

        _remainingSeconds = MathF.Max(0f, _remainingSeconds - fixedDeltaTimeSeconds);

        // 1. Enforce forward glide floor speed
        float currentSpeed = postLocomotionState.Speed;
        // Each tick the target glide speed is 96% of the current speed, but never below 15 m/s, so
        // a slow craft is pushed up to the floor.
        float enforcedSpeed = MathF.Max(MinGlideSpeedFloorMetersPerSec, currentSpeed * 0.96f);

        Vector3 glideVelocity = postLocomotionState.Forward * enforcedSpeed;
        // The blend weight is 2.5 × dt capped at 1, so at 60 Hz about 4% of the gap to the glide
        // velocity closes per tick; dt of 0.4 s or more snaps to it.
        Vector3 blendedVelocity = Vector3.Lerp(
            postLocomotionState.LinearVelocity,
            glideVelocity,
            MathF.Min(1.0f, fixedDeltaTimeSeconds * 2.5f));

        // 2. Dampen angular agility
        Vector3 dampedOmega = postLocomotionState.AngularVelocity * AgilityDampingFactor;

        // 3. Compute next position
        Vector3 nextPosition = previousState.Position + blendedVelocity * fixedDeltaTimeSeconds;

        // 4. Update tactical context
        tacticalContext = tacticalContext with
        {
            ActiveStateKind = IsActive ? TacticalStateKind.OverheatedStall : TacticalStateKind.NormalFlight,
            TurretWorldOrientation = postLocomotionState.Orientation,
            FlightPathOrientation = postLocomotionState.Orientation,
            HasEvasiveImmunityFrames = false,
            StateRemainingSeconds = _remainingSeconds
        };

        return postLocomotionState with
        {
            Position = nextPosition,
            LinearVelocity = blendedVelocity,
            AngularVelocity = dampedOmega
        };
    }

    /// <summary>Resets cooldown state for framework reuse.</summary>
    public void Reset()
    {
        _remainingSeconds = 0f;
    }
}
