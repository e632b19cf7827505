/*
 * Keeps a grounded frame parked while aim inputs steer a turret. Each tick turns the aim into yaw
 * and pitch rates and integrates them into stored gimbal angles. It then builds the turret's world
 * orientation on top of the unchanged hull orientation. The returned hull keeps its previous
 * orientation and X/Z, has zero velocities and sits on the ground height when contact is reported.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames.States;

/// <summary>
/// Ground-spawn armed siege state implementing hands-free aiming stabilization.
/// Aim axes are mapped exclusively into independent turret yaw and barrel pitch gimbals,
/// while the hull stays locked in place.
/// </summary>
public sealed class GroundSiegeState : IFrameTacticalState
{
    /// <summary>Turret maximum yaw rotation speed (rad/sec).</summary>
    public const float TurretTraverseSpeedRadPerSec = MathF.PI;

    /// <summary>Barrel maximum elevation angle adjustment speed (rad/sec).</summary>
    public const float TurretElevationSpeedRadPerSec = MathF.PI * 2.0f / 3.0f;

    /// <summary>Minimum barrel depression limit (-15 degrees).</summary>
    public const float MinElevationAngleRad = -15.0f * (MathF.PI / 180.0f);

    /// <summary>Maximum barrel elevation limit (+85 degrees).</summary>
    public const float MaxElevationAngleRad = 85.0f * (MathF.PI / 180.0f);

    private float _turretYawRad;
    private float _turretPitchRad;
    /// <summary>
    /// These per-instance limits start at the constants and can be replaced through
    /// ConfigureElevationLimits until Reset restores the defaults.
    /// </summary>
    private float _minElevationAngleRad = MinElevationAngleRad;
    private float _maxElevationAngleRad = MaxElevationAngleRad;

    public TacticalStateKind Kind => TacticalStateKind.GroundSiege;

    public float TurretYawRad => _turretYawRad;

    public float TurretPitchRad => _turretPitchRad;

    public float MinElevationRad => _minElevationAngleRad;

    public float MaxElevationRad => _maxElevationAngleRad;

    /// <summary>
    /// Values are stored unchecked; the next tick passes them to Math.Clamp, which throws when the
    /// minimum exceeds the maximum.
    /// </summary>
    public void ConfigureElevationLimits(float minElevationAngleRad, float maxElevationAngleRad)
    {
        _minElevationAngleRad = minElevationAngleRad;
        _maxElevationAngleRad = maxElevationAngleRad;
    }

    public FlightKinematics ApplyTacticalOverride(
        in FlightKinematics previousState,
        in FlightKinematics postLocomotionState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        ref FrameTacticalContext tacticalContext)
    {
        FlightInput sanitized = input.Sanitize();

        // On each axis independently, the steering ring wins over the aim cursor once its
        // magnitude exceeds 0.0001, so even a small ring offset hides a large cursor offset.
        float aimAxisX = MathF.Abs(sanitized.SteeringRingOffset.X) > 0.0001f
            ? sanitized.SteeringRingOffset.X
            : sanitized.AimCursorNormalized.X;

        float aimAxisY = MathF.Abs(sanitized.SteeringRingOffset.Y) > 0.0001f
            ? sanitized.SteeringRingOffset.Y
            : sanitized.AimCursorNormalized.Y;

        // Aim is negated and the override axis added before clamping to a rate ratio; free look
        // freezes the turret entirely, ignoring the overrides too.
        float targetTurretYawRateRatio = sanitized.IsFreeLookActive ? 0f : Math.Clamp(-aimAxisX + sanitized.YawOverrideAxis, -1f, 1f);
        float targetTurretPitchRateRatio = sanitized.IsFreeLookActive ? 0f : Math.Clamp(-aimAxisY + sanitized.PitchOverrideAxis, -1f, 1f);

        // Rates are integrated per tick; a full ratio of 1 at 60 Hz turns the turret π/60 ≈ 0.052
        // rad per tick, half a turn per second.
        _turretYawRad += targetTurretYawRateRatio * TurretTraverseSpeedRadPerSec * fixedDeltaTimeSeconds;
        _turretPitchRad += targetTurretPitchRateRatio * TurretElevationSpeedRadPerSec * fixedDeltaTimeSeconds;

        // Yaw wraps into [-π, π] so it never grows without bound, while pitch is clamped rather
        // than wrapped.
        _turretYawRad = MathF.IEEERemainder(_turretYawRad, MathF.PI * 2f);
        _turretPitchRad = Math.Clamp(_turretPitchRad, _minElevationAngleRad, _maxElevationAngleRad);

        var turretLocalOrientation = Quaternion.CreateFromYawPitchRoll(_turretYawRad, _turretPitchRad, 0f);
        // Turret yaw and pitch apply in hull-local space first, then the hull's previous
        // orientation carries them into world space.
        var turretWorldOrientation = Quaternion.Normalize(Quaternion.Concatenate(turretLocalOrientation, previousState.Orientation));

        // Without ground contact the hull keeps its previous height instead of snapping.
        float groundY = groundContact.IsGrounded ? groundContact.GroundHeightMeters : previousState.Position.Y;

        FlightKinematics locked = postLocomotionState with
        {
            Orientation = previousState.Orientation,
            LinearVelocity = Vector3.Zero,
            AngularVelocity = Vector3.Zero
        };

        // Both turret and flight-path orientations follow the turret, and the domain is forced to
        // stationary siege.
        tacticalContext = tacticalContext with
        {
            ActiveStateKind = TacticalStateKind.GroundSiege,
            ActiveDomain = LocomotionDomain.StationarySiege,
            TurretWorldOrientation = turretWorldOrientation,
            FlightPathOrientation = turretWorldOrientation,
            HasEvasiveImmunityFrames = false,
            StateRemainingSeconds = 0f
        };

        return locked with
        {
            Position = new Vector3(previousState.Position.X, groundY, previousState.Position.Z)
        };
    }

    public void Reset()
    {
        _turretYawRad = 0f;
        _turretPitchRad = 0f;
        _minElevationAngleRad = MinElevationAngleRad;
        _maxElevationAngleRad = MaxElevationAngleRad;
    }
}
