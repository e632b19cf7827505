using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames.States;

/// <summary>
/// Support tether state.
/// Holds the source turret locked on the tethered target and drives
/// support repair/energy transfer through the coordinator.
/// </summary>
public sealed class SupportTetherState : IFrameTacticalState
{
    private readonly SupportTetherCoordinator _coordinator;
    private Vector3 _targetPosition;

    /// <summary>
    /// Constructs SupportTetherState with a default internal coordinator.
    /// </summary>
    public SupportTetherState()
        : this(new SupportTetherCoordinator())
    {
    }

    /// <summary>
    /// Constructs SupportTetherState with a dependency-injected coordinator.
    /// </summary>
    public SupportTetherState(SupportTetherCoordinator coordinator)
    {
        ArgumentNullException.ThrowIfNull(coordinator);
        _coordinator = coordinator;
    }

    /// <summary>Behavioral kind identity tag.</summary>
    public TacticalStateKind Kind => TacticalStateKind.SupportTether;

    /// <summary>Gets the internal support tether coordinator.</summary>
    public SupportTetherCoordinator Coordinator => _coordinator;

    /// <summary>True when tether is actively targeting an ally.</summary>
    public bool IsTetherActive => _coordinator.IsTetherActive;

    /// <summary>Target entity id tied by the tether. Zero if none.</summary>
    public uint TargetEntityId => _coordinator.TargetEntityId;

    /// <summary>Absolute world position of the target entity.</summary>
    public Vector3 TargetPosition
    {
        get => _targetPosition;
        set => _targetPosition = value;
    }

    /// <summary>
    /// Attempts to lock the tether onto an eligible target entity.
    /// </summary>
    public bool TryConnect(uint targetEntityId, Vector3 sourcePosition, Vector3 targetPosition)
    {
        bool success = _coordinator.TryConnectTether(targetEntityId, sourcePosition, targetPosition);
        if (success)
        {
            // The cached target is updated only on success, so a failed connect keeps the previous
            // target.
            _targetPosition = targetPosition;
        }
        return success;
    }

    /// <summary>
    /// Manually disconnects active tether link.
    /// </summary>
    public void Disconnect()
    {
        _coordinator.DisconnectTether();
        _targetPosition = Vector3.Zero;
    }

    /// <summary>
    /// Steps energy and health transfer parameters across target and source.
    /// </summary>
    public TetherStepResult StepTransfer(
        Vector3 sourcePosition,
        ref FrameVitalsState targetVitals,
        ref float sourceEnergy,
        float fixedDeltaTimeSeconds)
    {
        // This relies on TargetPosition having been refreshed by the caller; otherwise the step
        // uses the position stored at connect time.
        return _coordinator.StepTether(sourcePosition, _targetPosition, ref targetVitals, ref sourceEnergy, fixedDeltaTimeSeconds);
    }

    /// <summary>
    /// Locks the turret heading toward the tether target; flight kinematics pass through unchanged.
    /// </summary>
    public FlightKinematics ApplyTacticalOverride(
        in FlightKinematics previousState,
        in FlightKinematics postLocomotionState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        ref FrameTacticalContext tacticalContext)
    {
        if (!_coordinator.IsTetherActive)
        {
            tacticalContext = tacticalContext with
            {
                ActiveStateKind = TacticalStateKind.NormalFlight,
                IsTetherActive = false,
                TetherTargetEntityId = 0
            };
            return postLocomotionState;
        }

        // Compute orientation pointing directly toward the support target entity
        Vector3 directionToTarget = _targetPosition - postLocomotionState.Position;
        Quaternion targetOrientation = postLocomotionState.Orientation;

        // Targets within 0.1 m keep the hull orientation, which avoids dividing by a near-zero
        // distance.
        if (directionToTarget.LengthSquared() > 0.01f)
        {
            float distanceToTarget = directionToTarget.Length();
            // The negated components make yaw point the turret's -Z axis at the target.
            float yaw = MathF.Atan2(-directionToTarget.X, -directionToTarget.Z);
            // The clamp keeps Asin inside its domain when float rounding pushes the ratio just
            // past ±1.
            float pitch = MathF.Asin(Math.Clamp(directionToTarget.Y / distanceToTarget, -1.0f, 1.0f));
            targetOrientation = Quaternion.Normalize(Quaternion.CreateFromYawPitchRoll(yaw, pitch, 0.0f));
        }

        tacticalContext = tacticalContext with
        {
            ActiveStateKind = TacticalStateKind.SupportTether,
            TurretWorldOrientation = targetOrientation,
            FlightPathOrientation = postLocomotionState.Orientation,
            HasEvasiveImmunityFrames = false,
            StateRemainingSeconds = 0f,
            IsTetherActive = true,
            TetherTargetEntityId = _coordinator.TargetEntityId
        };

        // Only the context changes here; the kinematics pass through as they are.
        return postLocomotionState;
    }

    /// <summary>Resets tether tracking state for local match reloads.</summary>
    public void Reset()
    {
        _coordinator.Reset();
        _targetPosition = Vector3.Zero;
    }
}
