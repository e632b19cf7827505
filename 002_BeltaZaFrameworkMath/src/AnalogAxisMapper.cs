using System.Runtime.CompilerServices;
using System.Numerics;

namespace BeltaZa.Framework.Math;

/// <summary>
/// Analog axis mapper with runtime-configurable sensitivity. Enforces inner deadzone
/// suppression of stick drift and scales physical deflection through a normalized
/// power curve (Sensitivity Exponent).
/// </summary>
public static class AnalogAxisMapper
{
    /// <summary>
    /// Maps a raw, single-axis analog deflection input through deadzone filters
    /// and the sensitivity exponent curve.
    /// </summary>
    /// <param name="rawValue">Raw physical deflection input, range [-1.0, 1.0].</param>
    /// <param name="innerDeadzone">Inner drift suppression radius, range [0.0, 0.45].</param>
    /// <param name="outerSaturation">Outer physical stick-wall saturation threshold, range [0.55, 1.0].</param>
    /// <param name="sensitivityExponent">Aiming curve exponent, range [1.0, 3.0].</param>
    /// <param name="invert">Invert the scaled output axis mapping.</param>
    /// <returns>Suppressed, curve-scaled analog axis float in range [-1.0, 1.0].</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float MapAxis(
        float rawValue,
        float innerDeadzone = 0.080f,
        float outerSaturation = 0.950f,
        float sensitivityExponent = 1.0f,
        bool invert = false)
    {
        // Guard against NaN or infinity from driver-level jitter or hardware noise spikes
        if (float.IsNaN(rawValue) || float.IsInfinity(rawValue))
        {
            // Non-finite input maps to no deflection instead of spreading NaN into the curve and
            // the sign.
            return 0f;
        }

        // The sign is taken off here and put back after the curve, so the deadzone and the power
        // curve only ever see the magnitude and treat both directions the same.
        float sign = rawValue < 0f ? -1.0f : 1.0f;
        float absoluteValue = System.MathF.Abs(rawValue);

        // Sanitize runtime parameter boundaries
        float clampedInner = System.Math.Clamp(innerDeadzone, 0.0f, 0.45f);
        // The lower bound keeps the saturation at least 0.05 above the deadzone, so the divisor in
        // the remap is never zero or negative.
        float clampedOuter = System.Math.Clamp(outerSaturation, clampedInner + 0.05f, 1.0f);
        float clampedExponent = System.Math.Clamp(sensitivityExponent, 1.0f, 3.0f);

        // --- Phase 1: Drift Suppression ---
        if (absoluteValue <= clampedInner)
        {
            // Inputs at or inside the deadzone give exactly zero. MapStick2D relies on this to
            // detect a resting stick.
            return 0.0f;
        }

        // --- Phase 2: Deadzone Remapping ---
        float normalized = (absoluteValue - clampedInner) / (clampedOuter - clampedInner);
        // Deflection beyond the outer saturation reaches 1 and stops there. Example with inner
        // 0.08 and outer 0.95: raw 0.515 gives (0.515 - 0.08) / 0.87 = 0.5. With exponent 2 the
        // output is then 0.25.
        float clamped = System.Math.Clamp(normalized, 0.0f, 1.0f);

        // --- Phase 3: Power Curve Scaling ---
        float scaled = (clampedExponent == 1.0f)
            ? clamped
            : System.MathF.Pow(clamped, clampedExponent);

        // Pow over [0, 1] stays in [0, 1], so the output keeps the same range as the input.
        float output = sign * scaled;
        return invert ? -output : output;
    }

    /// <summary>
    /// Maps a 2D analog stick vector (X, Y) through a circular radial deadzone,
    /// normalizing both axes to prevent diagonal deflection bounds from exceeding the unit circle.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Vector2 MapStick2D(
        Vector2 rawStick,
        float innerDeadzone = 0.080f,
        float outerSaturation = 0.950f,
        float sensitivityExponent = 1.0f,
        bool invertY = false)
    {
        float rawMagnitude = rawStick.Length();
        // This skips the division below when the magnitude is near zero. Any such magnitude is
        // inside the clamped deadzone and would map to zero anyway.
        if (rawMagnitude <= 0.0001f)
        {
            return Vector2.Zero;
        }

        // The deadzone and curve are applied to the radial length, not to each axis. A full
        // diagonal push therefore has length at most 1. The magnitude is non-negative, so no
        // inversion is wanted here.
        float mappedMagnitude = MapAxis(rawMagnitude, innerDeadzone, outerSaturation, sensitivityExponent, invert: false);
        if (mappedMagnitude <= 0.0f)
        {
            return Vector2.Zero;
        }

        // This gives the unit direction. Scaling it by the mapped magnitude keeps the stick angle
        // unchanged.
        Vector2 direction = rawStick / rawMagnitude;
        float outputY = invertY ? -direction.Y : direction.Y;

        return new Vector2(direction.X, outputY) * mappedMagnitude;
    }
}
