/*
 * Turns a pixel cursor position into two normalized readings: an aim point scaled against an outer
 * ring, and a steering offset. The steering offset stays zero inside an inner deadzone and then
 * grows along a curved response out to that ring. Evaluate depends only on its config and inputs
 * and keeps no state between calls. FreeLookConfig holds tuning values with a default set.
 */
namespace BeltaZa.PeldaTor.Core.Control;

using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using BeltaZa.Framework.Math;

public readonly record struct DualCursorSample(
    Vector2 AimCursorNormalized,
    Vector2 SteeringRingOffset,
    bool IsInsideInnerDeadzone);

public readonly record struct DualCursorConfig(
    float InnerDeadzoneRadiusNormalized,
    float OuterRingRadiusNormalized,
    float SteeringResponseExponent)
{
    public static DualCursorConfig Default => new(
        InnerDeadzoneRadiusNormalized: 0.12f,
        OuterRingRadiusNormalized: 0.75f,
        SteeringResponseExponent: 1.35f);
}

public static class DualCursorComputer
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DualCursorSample Evaluate(
        in DualCursorConfig config,
        Vector2 cursorPositionPixels,
        Vector2 viewportSizePixels)
    {
        // Positions are measured in units of half the viewport height, with a floor of 1 pixel so
        // a zero-height viewport cannot divide by zero; for a 1920x1080 viewport, a cursor at
        // (1230, 540) gives (0.5, 0).
        float minSide = MathF.Max(1.0f, viewportSizePixels.Y * 0.5f);
        Vector2 viewportCenter = viewportSizePixels * 0.5f;
        Vector2 rawCenteredPixels = cursorPositionPixels - viewportCenter;
        Vector2 currentAimCursorNormalized = rawCenteredPixels / minSide;

        float magnitude = currentAimCursorNormalized.Length();
        // This keeps the ring span used below at 0.01 or more whatever the config says, so its
        // division never meets zero or a negative span.
        float effectiveOuterRadiusMaxNormalized = MathF.Max(
            config.InnerDeadzoneRadiusNormalized + 0.01f,
            config.OuterRingRadiusNormalized);

        Vector2 clampedAimCursorNormalized = magnitude > 1.0e-6f
            ? DeterministicMath.ClampUnitCircle(currentAimCursorNormalized / effectiveOuterRadiusMaxNormalized)
            : Vector2.Zero;

        // Inside the deadzone the aim point is still reported, but steering is zeroed.
        if (magnitude <= config.InnerDeadzoneRadiusNormalized || magnitude <= 1.0e-6f)
        {
            return new DualCursorSample(
                AimCursorNormalized: clampedAimCursorNormalized,
                SteeringRingOffset: Vector2.Zero,
                IsInsideInnerDeadzone: true);
        }

        Vector2 direction = currentAimCursorNormalized / magnitude;
        float absoluteRingSpan = effectiveOuterRadiusMaxNormalized - config.InnerDeadzoneRadiusNormalized;
        // With the defaults and magnitude 0.5, linearT = (0.5 - 0.12) / 0.63 ≈ 0.603.
        float linearT = Math.Clamp((magnitude - config.InnerDeadzoneRadiusNormalized) / absoluteRingSpan, 0.0f, 1.0f);
        // 0.603 raised to 1.35 gives about 0.505. The floor of 0.1 stops a zero or negative
        // exponent from flattening or inverting the curve.
        float mappedT = MathF.Pow(linearT, MathF.Max(0.1f, config.SteeringResponseExponent));

        return new DualCursorSample(
            AimCursorNormalized: clampedAimCursorNormalized,
            SteeringRingOffset: direction * mappedT,
            IsInsideInnerDeadzone: false);
    }
}

public readonly record struct FreeLookConfig(
    float MouseSensitivityRadPerPixel,
    float MaxYawAngleRad,
    float MaxPitchAngleRad,
    float RecenterSpeedRadPerSec)
{
    public static FreeLookConfig Default => new(
        MouseSensitivityRadPerPixel: 0.0045f,
        MaxYawAngleRad: 2.96706f,
        MaxPitchAngleRad: 1.39626f,
        RecenterSpeedRadPerSec: 10.5f);
}
