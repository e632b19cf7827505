using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Kinematics;

/// <summary>
/// Represents the authoritative kinematic flight snapshot at a specific simulation step.
/// All operations are designed to support allocation-free execution paths.
/// </summary>
/// <param name="Tick">The global tick index for sequential simulation verification.</param>
/// <param name="Position">Absolute arena space world position vector (X, Y, Z).</param>
/// <param name="Orientation">Unit quaternion representing local vessel orientation.</param>
/// <param name="LinearVelocity">Translational velocity vector in meters per second.</param>
/// <param name="AngularVelocity">Rotational velocity components about local X, Y, Z axes in radians per second.</param>
/// <param name="SpecificEnergy">Specific Energy Height (E_s) metric defined as v^2 / 2g + z.</param>
public readonly record struct FlightKinematics(
    uint Tick,
    Vector3 Position,
    Quaternion Orientation,
    Vector3 LinearVelocity,
    Vector3 AngularVelocity,
    float SpecificEnergy)
{
    /// <summary>
    /// Standard forward-facing direction vector (-Z axis relative to orientation).
    /// </summary>
    public Vector3 Forward
    {
        // Forward is the negative Z axis, not positive Z. Code that assumes +Z forward will point
        // ships backwards. The result is unit length only while Orientation stays normalized, and
        // Interpolate and the record constructor do not enforce that.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        get => Vector3.Transform(-Vector3.UnitZ, Orientation);
    }

    /// <summary>
    /// Standard up-facing direction vector (+Y axis relative to orientation).
    /// </summary>
    public Vector3 Up
    {
        // The rotated +Y axis. With a unit Orientation it is perpendicular to Forward and Right.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        get => Vector3.Transform(Vector3.UnitY, Orientation);
    }

    /// <summary>
    /// Side-facing right direction vector (+X axis relative to orientation).
    /// </summary>
    public Vector3 Right
    {
        // The rotated +X axis. Together with Up and Forward (−Z) it forms the local frame for the
        // current Orientation.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        get => Vector3.Transform(Vector3.UnitX, Orientation);
    }

    /// <summary>
    /// Calculates absolute translational velocity magnitude.
    /// </summary>
    public float Speed
    {
        // This is computed with a square root on every read. Cache the value if it is needed
        // several times in one step.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        get => LinearVelocity.Length();
    }

    /// <summary>
    /// Generates a zero-velocity initialization snapshot at the given position.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static FlightKinematics CreateInitial(Vector3 position, Quaternion orientation, float specificEnergy = 100f)
    {
        // Orientation is normalized here so the direction properties get a unit quaternion and
        // return unit-length vectors. Specific energy is floored at zero, so a negative argument
        // yields 0 and not an error. Tick always starts at 0 and both velocities at zero, whatever
        // the caller passes in.
        return new FlightKinematics(
            Tick: 0,
            Position: position,
            Orientation: Quaternion.Normalize(orientation),
            LinearVelocity: Vector3.Zero,
            AngularVelocity: Vector3.Zero,
            SpecificEnergy: MathF.Max(0f, specificEnergy));
    }

    /// <summary>
    /// Interpolates smoothly between two snapshots to render high framerate motion.
    /// Fully deterministic for local client replays.
    /// </summary>
    [System.Diagnostics.Contracts.Pure]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static FlightKinematics Interpolate(in FlightKinematics previous, in FlightKinematics current, float alpha)
    {
        // Alpha is clamped so a render frame running early or late never extrapolates past either
        // snapshot. Without it, an alpha of 1.5 would push position and energy beyond the current
        // tick. With alpha 0.25, previous energy 100 and current energy 140, the result is 100 +
        // 40 × 0.25 = 110.
        var clampedAlpha = Math.Clamp(alpha, 0f, 1f);
        // Tick is taken from the current snapshot whatever the alpha, so an interpolated state
        // reports the newer tick even at alpha 0. Position and the velocities use a linear blend.
        // Orientation uses a spherical blend, so the blended quaternion stays unit length when
        // both inputs are unit quaternions. Specific energy is blended by hand with the same
        // linear formula as the vectors.
        return new FlightKinematics(
            Tick: current.Tick,
            Position: Vector3.Lerp(previous.Position, current.Position, clampedAlpha),
            Orientation: Quaternion.Slerp(previous.Orientation, current.Orientation, clampedAlpha),
            LinearVelocity: Vector3.Lerp(previous.LinearVelocity, current.LinearVelocity, clampedAlpha),
            AngularVelocity: Vector3.Lerp(previous.AngularVelocity, current.AngularVelocity, clampedAlpha),
            SpecificEnergy: previous.SpecificEnergy + ((current.SpecificEnergy - previous.SpecificEnergy) * clampedAlpha));
    }
}
