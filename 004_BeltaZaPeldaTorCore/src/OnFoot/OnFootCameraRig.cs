/*
 * Updates an orbit camera's yaw and pitch from look input: non-finite deltas leave the state
 * unchanged, yaw is wrapped and pitch is clamped to fixed limits.
 */
using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.OnFoot;

public static class OnFootCameraRig
{
    public const float MinPitchRad = -0.35f;
    public const float MaxPitchRad = 1.20f;

    public static OrbitCameraState Default => new(0f, 0.25f);

    public static OrbitCameraState ApplyLook(in OrbitCameraState state, Vector2 lookDeltaRad)
    {
        if (!float.IsFinite(lookDeltaRad.X) || !float.IsFinite(lookDeltaRad.Y))
        {
            return state;
        }

        // Horizontal input is subtracted from yaw; a pitch of 1.1 plus 0.3 clamps to 1.20.
        return new OrbitCameraState(
            OnFootMotionMath.WrapAngle(state.YawRad - lookDeltaRad.X),
            Math.Clamp(state.PitchRad + lookDeltaRad.Y, MinPitchRad, MaxPitchRad));
    }
}
