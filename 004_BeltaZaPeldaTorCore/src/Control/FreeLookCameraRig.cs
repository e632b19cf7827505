using System;
using System.Runtime.CompilerServices;
using System.Numerics;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.Control;

/// <summary>
/// Immutable state holding the angular offset between the free-look camera viewpoint
/// and the physical ship hull.
/// </summary>
public readonly record struct FreeLookCameraState(
    float YawOffsetRad,
    float PitchOffsetRad,
    bool IsActive)
{
    public static FreeLookCameraState Identity => new(0.0f, 0.0f, false);
}

/// <summary>
/// Deterministic mathematical core calculating free-look look-around camera orientations.
/// Applies mouse input only while look-around is active.
/// </summary>
public static class FreeLookCameraRig
{
    /// <summary>
    /// Updates free-look parameters on fixed simulation steps.
    /// Moves back towards the hull center once the input key is released.
    /// </summary>
    /// <param name="config">Lockstep free-look configuration profile.</param>
    /// <param name="currentState">Active camera offset snapshot state.</param>
    /// <param name="mouseDeltaPixels">Raw pixel mouse deviations logged in this frame.</param>
    /// <param name="isFreeLookActive">True if look-around mode is pressed this frame.</param>
    /// <param name="fixedDeltaTimeSeconds">Fixed simulation timestep interval.</param>
    /// <returns>Recalculated deterministic free-look camera state.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static FreeLookCameraState Advance(
        in FreeLookConfig config,
        in FreeLookCameraState currentState,
        Vector2 mouseDeltaPixels,
        bool isFreeLookActive,
        float fixedDeltaTimeSeconds)
    {
        // While held, mouse input steers the offset and recentering is skipped entirely; no
        // recenter speed or timestep is used in this branch.
        if (isFreeLookActive)
        {
            // Map mouse pixel movements into clamped bounded angle space
            float targetYaw = System.Math.Clamp(
                currentState.YawOffsetRad - (mouseDeltaPixels.X * config.MouseSensitivityRadPerPixel),
                -config.MaxYawAngleRad,
                config.MaxYawAngleRad);

            // Both axes subtract the mouse delta, so moving right or down turns the view the
            // opposite way in angle space; the same sensitivity applies to yaw and pitch.
            float targetPitch = System.Math.Clamp(
                currentState.PitchOffsetRad - (mouseDeltaPixels.Y * config.MouseSensitivityRadPerPixel),
                -config.MaxPitchAngleRad,
                config.MaxPitchAngleRad);

            // Clamping after adding the delta keeps the offset within the limits however large one
            // frame's mouse movement is, e.g. limit 1.2 rad and 1.5 rad of input gives 1.2.
            return new FreeLookCameraState(targetYaw, targetPitch, true);
        }
        else
        {
            // Interpolate camera back to hull centerline linearly
            float maxInterpolationStep = config.RecenterSpeedRadPerSec * fixedDeltaTimeSeconds;

            // The step is constant per tick, not proportional to distance, so the return is linear
            // and reaches exactly zero; e.g. 2 rad/s at 0.02 s moves 0.04 rad per tick.
            float interpolatedYaw = DeterministicMath.MoveTowards(
                currentState.YawOffsetRad,
                0.0f,
                maxInterpolationStep);

            // Pitch shares the same step as yaw, so the smaller offset reaches zero first and the
            // two axes do not arrive together.
            float interpolatedPitch = DeterministicMath.MoveTowards(
                currentState.PitchOffsetRad,
                0.0f,
                maxInterpolationStep);

            // IsActive goes false on the first released tick even though the offset may still be
            // nonzero while easing back.
            return new FreeLookCameraState(interpolatedYaw, interpolatedPitch, false);
        }
    }

    /// <summary>
    /// Compounds the core ship physical quaternion with the looking viewpoint offset angles.
    /// </summary>
    /// <param name="hullOrientation">Authoritative ship hull quaternion.</param>
    /// <param name="state">Active look-around camera state.</param>
    /// <returns>Final concatenated world look-around Quaternion.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Quaternion ComputeWorldOrientation(Quaternion hullOrientation, in FreeLookCameraState state)
    {
        // Near-zero offsets skip the quaternion build; the 1e-6 rad threshold avoids composing a
        // rotation that would not be visible.
        if (MathF.Abs(state.YawOffsetRad) <= 1e-6f &&
            MathF.Abs(state.PitchOffsetRad) <= 1e-6f)
        {
            // The hull input is normalized here as well, so both return paths give a unit
            // quaternion even from a drifted hull orientation.
            return Quaternion.Normalize(hullOrientation);
        }

        // Compose look offset relative to hull orientation
        Quaternion lookTransform = Quaternion.CreateFromYawPitchRoll(
            state.YawOffsetRad,
            state.PitchOffsetRad,
            0.0f);

        // Concatenate applies the look rotation first and the hull second, so the offset is taken
        // in the hull's local frame and follows the ship as it turns.
        return Quaternion.Normalize(Quaternion.Concatenate(lookTransform, hullOrientation));
    }
}
