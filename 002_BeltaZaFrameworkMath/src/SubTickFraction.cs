using System;
using System.Runtime.CompilerServices;

namespace BeltaZa.Framework.Math;

/// <summary>
/// Extremely compactable quantized byte representation of a normalized sub-tick fractional alpha value.
/// Maps normalized floating point range [0.0, 1.0) into a compact 8-bit integer scale space [0, 255].
/// This structure is used to communicate sub-frame projectile arrival timing and spatial interpolation weight
/// without incurring high bandwidth padding costs.
/// </summary>
/// <param name="QuantizedValue">Quantized byte value [0, 255] representing interpolation weight (0.0 to 1.0).</param>
public readonly record struct SubTickFraction(byte QuantizedValue)
{
    /// <summary>
    /// Inverse quantization scale precalculated constant for zero-allocation floating point conversion [1 / 256].
    /// </summary>
    public const float InverseMax = 1.0f / 256.0f;

    /// <summary>
    /// Zero fraction value representing the start of the current 60Hz simulation tick window.
    /// </summary>
    public static readonly SubTickFraction Zero = new(0);

    /// <summary>
    /// Mid-tick fraction value representing normalized interpolation weight of 0.5 (50% window elapsed).
    /// </summary>
    public static readonly SubTickFraction Half = new(128);

    /// <summary>
    /// Maximum fraction value representing interpolation weight of ~1.0 (100% of fixed tick window) 
    /// without ever crossing into a new tick boundary frame.
    /// </summary>
    public static readonly SubTickFraction Max = new(255);

    /// <summary>
    /// Normalized fractional interpolation weight [0.0f, 1.0f) mapped calculated from the stored byte integer.
    /// </summary>
    public float Normalized => QuantizedValue * InverseMax;

    /// <summary>
    /// Remaining fractional weight relative to standard 60Hz server tick duration [0.0f, 1.0f].
    /// </summary>
    public float RemainingFraction => 1.0f - Normalized;

    /// <summary>
    /// Constructs a SubTickFraction from a normalized floating point interpolation weight [0.0f, 1.0f].
    /// Quantizes the floating point alpha value into an 8-bit integer byte fraction.
    /// </summary>
    /// <param name="alpha">Normalized floating point fractional offset [0.0, 1.0].</param>
    /// <returns>Compact 1-byte quantized sub-tick alpha representation.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static SubTickFraction FromNormalized(float alpha)
    {
        // The upper clamp keeps the product below 256, so the cast cannot wrap around. The cast
        // truncates. Example: 0.5 gives 128, and 0.9999 gives 255.
        float clampedAlpha = System.Math.Clamp(alpha, 0.0f, 0.9999f);
        byte quantized = (byte)(clampedAlpha * 256.0f);
        return new SubTickFraction(quantized);
    }

    /// <summary>
    /// Constructs a SubTickFraction from a fixed-point 64-bit microsecond elapsed time delta
    /// relative to the current 60Hz tick boundary origin.
    /// </summary>
    /// <param name="elapsedUsec">Elapsed integer microseconds since tick boundary origin.</param>
    /// <param name="tickDurationUsec">Standard fixed tick duration constant in microseconds (defaults to 16,667 usec).</param>
    /// <returns>Compact quantized sub-tick fraction alpha byte alignment offset.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static SubTickFraction FromElapsedMicroseconds(ulong elapsedUsec, ulong tickDurationUsec = 16667UL)
    {
        if (tickDurationUsec == 0 || elapsedUsec >= tickDurationUsec)
        {
            // Elapsed time at or past the tick end saturates to Max rather than wrapping into the
            // next tick. A zero duration with zero elapsed gives Zero.
            return (elapsedUsec == 0) ? Zero : Max;
        }

        // Example: 8333 / 16667 ≈ 0.49997, and 0.49997 × 256 ≈ 127.99, which truncates to 127, one
        // step below Half.
        float alpha = (float)elapsedUsec / (float)tickDurationUsec;
        return FromNormalized(alpha);
    }

    /// <summary>
    /// Converts the quantized sub-tick fraction byte back into elapsed seconds scale
    /// offset relative to the fixed 60Hz simulation step size.
    /// </summary>
    /// <param name="fixedDeltaTimeSeconds">Fixed simulation step size float constant (e.g. 1.0f / 60.0f).</param>
    /// <returns>Elapsed duration offset in seconds since current tick start.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public float ToElapsedSeconds(float fixedDeltaTimeSeconds) => Normalized * fixedDeltaTimeSeconds;

    /// <summary>
    /// Converts the quantized sub-tick fraction byte representing remaining trajectory scale duration
    /// until the next server simulation boundary window crossing.
    /// </summary>
    /// <param name="fixedDeltaTimeSeconds">Fixed simulation step size float constant (e.g. 1.0f / 60.0f).</param>
    /// <returns>Remaining trajectory duration offset in seconds till next tick boundary.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public float ToRemainingSeconds(float fixedDeltaTimeSeconds) => RemainingFraction * fixedDeltaTimeSeconds;
}
