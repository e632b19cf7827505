using System;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Control;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Radar;
using System.Numerics;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Computes deterministic, Godot-free tactical HUD telemetry and cursor projections.
/// Separates presentation mathematics from engine Node draw calls, enabling headless unit testing.
/// </summary>
public static class TacticalHudPresenter
{
    private const float MetersPerSecToKmPerHour = 3.6f;

    /// <summary>
    /// Computes full mechanical HUD telemetry from flight kinematics, cursor samples, and frame context.
    /// </summary>
    /// <param name="kinematics">Current flight kinematics.</param>
    /// <param name="hullProfile">Hull flight profile (afterburner velocity ceiling).</param>
    /// <param name="cursorSample">Current dual-cursor normalized coordinates.</param>
    /// <param name="freeLookState">Independent free-look camera state.</param>
    /// <param name="viewportSizePixels">Current viewport dimensions in pixels.</param>
    /// <param name="cursorConfigOverride">Optional cursor geometry configuration override.</param>
    /// <param name="tacticalContextOverride">Optional frame domain/state context override.</param>
    /// <param name="radar">Active radar telemetry state.</param>
    /// <param name="activeDevice">Active input device classification.</param>
    /// <param name="weaponHeatRatio">Current turret heat ratio (0.0 to 1.0).</param>
    /// <param name="isWeaponOverheated">True if thermal system is locked out.</param>
    /// <param name="radarLockState">Current autonomous missile targeting lock state.</param>
    /// <param name="radarLockProgress">Lock acquisition progress ratio (0.0 to 1.0).</param>
    /// <param name="lockedTargetScreenPixels">Screen coordinates (pixels) of the hard-locked target, or origin if none.</param>
    /// <param name="hasLockedTargetOnScreen">True if a valid hard-locked target is active and projected on-screen.</param>
    /// <param name="lockedTargetRangeMeters">Range to the hard-locked target in meters.</param>
    /// <param name="shieldRatio">Current shield integrity ratio (0.0 to 1.0).</param>
    /// <param name="hullRatio">Current structural hull integrity ratio (0.0 to 1.0).</param>
    /// <param name="burstDps">Instantaneous damage-per-second rate of the primary active weapon.</param>
    /// <param name="aggregateDps">Aggregate DPS output across all mounted weapons.</param>
    /// <param name="hitRatio">Proportion of shots fired that registered hits on target colliders (0.0 to 1.0).</param>
    public static TacticalHudTelemetry ComputeTelemetry(
        in FlightKinematics kinematics,
        in FlightHullProfile hullProfile,
        in DualCursorSample cursorSample,
        in FreeLookCameraState freeLookState,
        Vector2 viewportSizePixels,
        in DualCursorConfig? cursorConfigOverride = null,
        in FrameTacticalContext? tacticalContextOverride = null,
        in TacticalRadarTelemetry radar = default,
        InputDeviceType activeDevice = InputDeviceType.KeyboardMouse,
        float weaponHeatRatio = 0.0f,
        bool isWeaponOverheated = false,
        RadarLockState radarLockState = RadarLockState.Idle,
        float radarLockProgress = 0.0f,
        Vector2 lockedTargetScreenPixels = default,
        bool hasLockedTargetOnScreen = false,
        float lockedTargetRangeMeters = 0.0f,
        float shieldRatio = 1.0f,
        float hullRatio = 1.0f,
        float burstDps = 0.0f,
        float aggregateDps = 0.0f,
        float hitRatio = 0.0f)
    {
        var cursorConfig = cursorConfigOverride ?? DualCursorConfig.Default;
        // With no override, the frame context defaults to the Interceptor role, built from the
        // current orientation.
        var frameTactical = tacticalContextOverride ?? FrameTacticalContext.CreateDefault(FrameRole.Interceptor, kinematics.Orientation);

        // Cursor radii are fractions of half the viewport height, so the rings keep their size
        // relative to height whatever the width. The floor of 1 px keeps a zero-height viewport
        // from collapsing every radius to zero.
        float halfHeight = MathF.Max(1.0f, viewportSizePixels.Y * 0.5f);
        var centerOffset = viewportSizePixels * 0.5f;

        // Example: on a 1080 px tall viewport, a normalized radius of 0.1 gives 0.1 x 540 = 54 px.
        float innerDeadzonePixels = cursorConfig.InnerDeadzoneRadiusNormalized * halfHeight;
        float outerRingPixels = cursorConfig.OuterRingRadiusNormalized * halfHeight;

        // Project free-look aim cursor normalized coordinate into viewport pixels
        var aimCursorPixels = centerOffset + cursorSample.AimCursorNormalized * outerRingPixels;

        float speedMps = kinematics.Speed;
        // Example: 250 m/s x 3.6 = 900 km/h.
        float speedKmh = speedMps * MetersPerSecToKmPerHour;

        // Throttle is read off speed as a share of afterburner speed, not from any throttle input.
        // The floor of 1 m/s prevents division by zero on a profile with no afterburner speed.
        float afterburnerMps = MathF.Max(1.0f, hullProfile.AfterburnerSpeedMetersPerSec);
        // Example: 300 m/s against an afterburner speed of 400 m/s gives 0.75. Anything faster
        // clamps to 1.
        float throttleRatio = Math.Clamp(speedMps / afterburnerMps, 0.0f, 1.0f);

        // The same floor-and-clamp guard keeps the energy bar in 0..1, even if specific energy
        // comes in negative or over its maximum.
        float maxEnergy = MathF.Max(1.0f, hullProfile.MaxSpecificEnergy);
        float energyRatio = Math.Clamp(kinematics.SpecificEnergy / maxEnergy, 0.0f, 1.0f);

        // Vehicle-relative velocity vector pip (flight path marker)
        var vvPip = ComputeVelocityVectorPip(in kinematics, speedMps);

        return new TacticalHudTelemetry(
            aimCursorPixels,
            vvPip,
            innerDeadzonePixels,
            outerRingPixels,
            speedMps,
            speedKmh,
            throttleRatio,
            energyRatio,
            cursorSample.IsInsideInnerDeadzone,
            freeLookState.IsActive,
            frameTactical.Role,
            frameTactical.ActiveDomain,
            frameTactical.ActiveStateKind,
            frameTactical.HasEvasiveImmunityFrames,
            radar,
            activeDevice,
            weaponHeatRatio,
            isWeaponOverheated,
            radarLockState,
            radarLockProgress,
            lockedTargetScreenPixels,
            hasLockedTargetOnScreen,
            lockedTargetRangeMeters,
            shieldRatio,
            hullRatio,
            burstDps,
            aggregateDps,
            hitRatio,
            RadialCrosshair: CrosshairRadialTelemetry.Create(shieldRatio, hullRatio, weaponHeatRatio, isWeaponOverheated));
    }

    /// <summary>
    /// Projects the world-space velocity vector into vehicle-relative screen space.
    /// Returns center [0, 0] if stationary to prevent singularities, and clamps to boundary circle.
    /// </summary>
    private static Vector2 ComputeVelocityVectorPip(in FlightKinematics kinematics, float speedMps)
    {
        // Near zero speed, the velocity direction is undefined and dividing by speed would blow
        // up, so the pip sits at center.
        if (speedMps <= 1e-6f)
        {
            return Vector2.Zero;
        }

        // The conjugate of the orientation turns the world-space direction into the vehicle's
        // local axes. This relies on the orientation being a unit quaternion, where the conjugate
        // equals the inverse.
        var invOrientation = Quaternion.Conjugate(kinematics.Orientation);
        // The velocity is normalized before rotation, so the local vector has unit length and each
        // component lies in -1..1.
        var localVelocity = Vector3.Transform(kinematics.LinearVelocity / speedMps, invOrientation);

        // Map 3D local velocity to 2D screen plane (X right, Y up)
        var pip2d = new Vector2(localVelocity.X, -localVelocity.Y);
        // Local Y is negated so that upward motion moves the pip the way the screen convention
        // expects. The result is clamped to the unit circle, keeping the pip on the boundary even
        // when the components put it outside.
        return DeterministicMath.ClampUnitCircle(pip2d);
    }
}
