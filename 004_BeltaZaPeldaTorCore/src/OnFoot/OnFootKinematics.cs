/*
 * Immutable snapshot of one fixed on-foot tick: position, yaw, velocity, ground flag, motion state
 * with its tick count, and the coyote and jump-buffer counters. The stepper builds each next
 * snapshot from the last one, and the tick runner blends two of them for display.
 */
using System.Numerics;
using System.Runtime.InteropServices;
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.OnFoot;

[StructLayout(LayoutKind.Auto)]
public readonly record struct OnFootKinematics(
    uint Tick,
    Vector3 Position,
    float YawRad,
    Vector3 Velocity,
    bool IsGrounded,
    OnFootMotionState State,
    int StateTicks,
    int CoyoteTicksRemaining,
    int JumpBufferTicksRemaining)
{
    public float HorizontalSpeed => MathF.Sqrt((this.Velocity.X * this.Velocity.X) + (this.Velocity.Z * this.Velocity.Z));
    public Vector3 Forward => new(-MathF.Sin(this.YawRad), 0.0f, -MathF.Cos(this.YawRad));

    public static OnFootKinematics CreateInitial(Vector3 position, float yawRad = 0.0f) => new(
        0,
        position,
        OnFootMotionMath.WrapAngle(yawRad),
        Vector3.Zero,
        false,
        OnFootMotionState.Falling,
        0,
        0,
        0);

    /// <summary>
    /// Position and velocity blend linearly, and yaw follows the shorter arc through the wrapped
    /// delta. Tick, grounding, state and timers come from current unchanged. Alpha is clamped to
    /// 0..1.
    /// </summary>
    public static OnFootKinematics Interpolate(in OnFootKinematics previous, in OnFootKinematics current, float alpha)
    {
        alpha = Math.Clamp(alpha, 0.0f, 1.0f);
        var yawDelta = OnFootMotionMath.WrapAngle(current.YawRad - previous.YawRad);
        return current with
        {
            Position = Vector3.Lerp(previous.Position, current.Position, alpha),
            YawRad = OnFootMotionMath.WrapAngle(previous.YawRad + (yawDelta * alpha)),
            Velocity = Vector3.Lerp(previous.Velocity, current.Velocity, alpha),
        };
    }
}
