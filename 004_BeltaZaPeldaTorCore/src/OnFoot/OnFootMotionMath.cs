/*
 * Pure angle and direction helpers for on-foot motion, in a space where yaw 0 faces -Z.
 */
using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.OnFoot;

public static class OnFootMotionMath
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float WrapAngle(float radians)
    {
        // Maps into [-π, π). For example, 4 rad gives floor((4+π)/2π) = 1, so the result is 4 − 2π
        // ≈ -2.28. The next line catches rounding that lands exactly on π.
        var wrapped = radians - ((MathF.PI * 2.0f) * MathF.Floor((radians + MathF.PI) / (MathF.PI * 2.0f)));
        return wrapped >= MathF.PI ? wrapped - (MathF.PI * 2.0f) : wrapped;
    }

    public static Vector3 ComputeWishDirection(Vector2 move, float cameraYawRad, float deadzone)
    {
        var magnitude = move.Length();
        if (!float.IsFinite(magnitude) || magnitude <= deadzone)
        {
            return Vector3.Zero;
        }

        // Input inside the deadzone or non-finite gives zero. Input longer than 1 is normalized,
        // and shorter input keeps its length, so partial deflection means partial speed. Move
        // (0,1) at yaw 0 yields (0,0,-1).
        var clamped = magnitude > 1.0f ? move / magnitude : move;
        var sin = MathF.Sin(cameraYawRad);
        var cos = MathF.Cos(cameraYawRad);

        // Right-handed space with -Z as forward. Camera yaw is zero when facing -Z.
        return new Vector3(
            (clamped.X * cos) - (clamped.Y * sin),
            0.0f,
            (-clamped.X * sin) - (clamped.Y * cos));
    }

    public static float YawFromDirection(Vector3 direction) => MathF.Atan2(-direction.X, -direction.Z);

    public static float TurnToward(float currentYaw, float targetYaw, float maxStepRad)
    {
        // Turns the shorter way round, by at most maxStepRad per call.
        var delta = WrapAngle(targetYaw - currentYaw);
        var clampedStep = Math.Clamp(delta, -maxStepRad, maxStepRad);
        return WrapAngle(currentYaw + clampedStep);
    }

    public static Vector3 MoveTowardsPlanar(Vector3 current, Vector3 target, float maxDelta)
    {
        var dx = target.X - current.X;
        var dz = target.Z - current.Z;
        var distance = MathF.Sqrt((dx * dx) + (dz * dz));
        // X and Z step at most maxDelta toward the target and snap to it once within reach. Y is
        // kept from current.
        if (distance <= maxDelta || distance <= float.Epsilon)
        {
            return new Vector3(target.X, current.Y, target.Z);
        }

        var scale = maxDelta / distance;
        return new Vector3(
            current.X + (dx * scale),
            current.Y,
            current.Z + (dz * scale));
    }
}
