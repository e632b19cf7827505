using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Zones;

/// <summary>
/// WarpGateDefinition defines a gate portal's position, orientation, activation bounds, 
/// alignment requirements, warp timing, and corridor exit dispersion parameters.
/// </summary>
public readonly record struct WarpGateDefinition(
    uint GateId,
    string GateName,
    uint SourceZoneId,
    uint TargetZoneId,
    uint TargetGateId,
    Vector3 Position,
    Quaternion Orientation,
    float ActivationRadiusMeters = 35f,
    float ApproachConeAngleRad = 1.047f,
    float MinEntrySpeedMps = 40f,
    float WarpChargeTimeSeconds = 1.5f,
    float WarpGraceDurationSeconds = 5f,
    float ExitRadiusMeters = 120f,
    float ExitVectorSpreadConeRad = 0.35f)
{
    /// <summary>
    /// Gets the gate's forward directional vector transformed by the gate orientation.
    /// Standard gate portal forward projects along negative Z-axis under this framework.
    /// </summary>
    public Vector3 Forward
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => Vector3.Transform(-Vector3.UnitZ, Orientation);
    }

    /// <summary>
    /// Returns true if the craft coordinates are within the gate's activation sphere.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsInActivationRadius(Vector3 craftPosition)
    {
        // Squared distances avoid a square root and give the same comparison, with the sphere's
        // surface counted as inside.
        float distSq = Vector3.DistanceSquared(Position, craftPosition);
        return distSq <= (ActivationRadiusMeters * ActivationRadiusMeters);
    }

    /// <summary>
    /// Evaluates if the craft velocity vector satisfies trajectory alignment constraints:
    /// minimum entry speed and inbound cone requirement.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsApproachAligned(Vector3 craftVelocity)
    {
        float speed = craftVelocity.Length();
        if (speed < MinEntrySpeedMps)
            return false;

        // Dividing by the length is safe only because speed is at least MinEntrySpeedMps here; a
        // zero minimum would let a zero velocity divide by zero and yield NaN, which fails the
        // cone test.
        var velocityNormalized = craftVelocity / speed;
        float dot = Vector3.Dot(velocityNormalized, Forward);
        // The cone angle is the full aperture, so halve it: the default 1.047 rad accepts headings
        // within about 30 degrees of Forward, cos 0.5235 ≈ 0.866.
        float minDot = MathF.Cos(ApproachConeAngleRad * 0.5f);

        return dot >= minDot;
    }

    /// <summary>
    /// Computes an exit spawn position around the target gate portal
    /// based on normalized continuous spatial disturbances (Roll, Pitch, and Radial Fractions).
    /// </summary>
    public Vector3 CalculateDispersedExitPosition(
        Vector3 targetGatePosition,
        Quaternion targetGateOrientation,
        float rollAngleRad,
        float pitchOffsetRad,
        float radialFraction)
    {
        var forward = Vector3.Transform(-Vector3.UnitZ, targetGateOrientation);
        var up = Vector3.Transform(Vector3.UnitY, targetGateOrientation);
        var right = Vector3.Transform(Vector3.UnitX, targetGateOrientation);

        // Pitch is clamped to the spread cone and the radial fraction to 0..1, so out-of-range
        // inputs only push the spawn point to the edge of its band.
        float clampedPitch = MathF.Max(-ExitVectorSpreadConeRad, MathF.Min(ExitVectorSpreadConeRad, pitchOffsetRad));
        float clampedRadial = MathF.Max(0f, MathF.Min(1f, radialFraction));

        // Exit distance ranges between 80% and 120% of the exit radius
        float exitDist = ExitRadiusMeters * (0.8f + (0.4f * clampedRadial));

        // Pitch in radians times the exit distance is used directly as the sideways offset, so at
        // the defaults of 0.35 rad and 120 m the ship lands up to 42 m off the axis; the roll
        // angle picks the direction around the axis.
        var cornerDir =
            (right * (MathF.Cos(rollAngleRad) * clampedPitch * exitDist)) +
            (up * (MathF.Sin(rollAngleRad) * clampedPitch * exitDist)) +
            (forward * exitDist);

        return targetGatePosition + cornerDir;
    }
}
