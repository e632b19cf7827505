/*
 * Places the segments of a missile's spiralling contrail and gives each one its width and
 * transparency. A segment's fraction along the trail, from 0 at the missile head to 1 at the tail,
 * sets how far behind the head it sits, how wide the spiral and ribbon are and how faded it is.
 * The spiral turns in a plane perpendicular to the flight direction, built by
 * ComputeOrthonormalBasis, with a phase that moves with time and differs per missile seed.
 */
using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Visuals
{
    /// <summary>
    /// Pure client math translation layer tracking dynamic corkscrew guidance vapor curves
    /// and atmospheric alpha fade-out gradients for precision guided munitions.
    /// </summary>
    public static class MissileCorkscrewContrailMath
    {
        public const float DefaultSpiralSpeedRadPerSec = 18.0f;
        public const float DefaultWaveNumberRadPerMeter = 0.55f;
        public const float DefaultMaxSpiralRadiusMeters = 0.95f;
        public const float DefaultContrailLengthMeters = 20.0f;

        /// <summary>
        /// Evaluates the exact localized 3D spatial placement coordinates and alpha intensities
        /// for a given index segment along the contrail vapor trail path.
        /// </summary>
        public static void EvaluateSegment(
            in Vector3 headPosition,
            in Vector3 velocity,
            float lifetimeSeconds,
            uint missileSeed,
            int segmentIndex,
            int totalSegments,
            float totalLengthMeters,
            out Vector3 centerlinePosition,
            out Vector3 spiralOffset,
            out float ribbonWidth,
            out float alpha)
        {
            // At least two segments keep the divisor below non-zero; a negative index clamps to t
            // = 0.
            totalSegments = Math.Max(2, totalSegments);
            // With 11 segments, index 5 gives t = 0.5, which over 20 m puts the segment 10 m
            // behind the head.
            float t = Math.Clamp((float)segmentIndex / (totalSegments - 1), 0.0f, 1.0f);
            float distanceBehindMeters = t * totalLengthMeters;

            // A speed below 0.1 m/s cannot give a stable direction, so the trail then points along
            // -Z.
            Vector3 fwd = velocity.LengthSquared() > 0.01f ? Vector3.Normalize(velocity) : -Vector3.UnitZ;
            ComputeOrthonormalBasis(in fwd, out Vector3 side, out Vector3 up);

            // Phase rises with time and falls with distance, so the twist pattern drifts back
            // along the trail at 18 / 0.55 ≈ 32.7 m/s.
            float phaseRad = lifetimeSeconds * DefaultSpiralSpeedRadPerSec - (distanceBehindMeters * DefaultWaveNumberRadPerMeter) + (missileSeed * 1.6180339f);
            // Grows from 0.12 m at the head; at t = 0.5 it is 0.595 m, and the clamp caps it at
            // 0.95 m from about t = 0.87 onward.
            float currentRadius = Math.Clamp(0.12f + t * DefaultMaxSpiralRadiusMeters, 0.12f, DefaultMaxSpiralRadiusMeters);

            float cosPhi = MathF.Cos(phaseRad);
            float sinPhi = MathF.Sin(phaseRad);

            spiralOffset = (side * cosPhi + up * sinPhi) * currentRadius;
            // The returned position already includes the spiral offset.
            centerlinePosition = headPosition - (fwd * distanceBehindMeters) + spiralOffset;

            // Not clamped, so the ribbon widens from 0.22 m to 1.17 m at the tail.
            ribbonWidth = 0.22f + t * DefaultMaxSpiralRadiusMeters;
            // Fades from 0.9 at the head to 0 at the tail, e.g. 0.45 at t = 0.5.
            alpha = Math.Clamp((1.0f - t) * 0.9f, 0.0f, 1.0f);
        }

        /// <summary>
        /// Expects a unit forward vector; side and up then come out unit length and mutually
        /// perpendicular.
        /// </summary>
        public static void ComputeOrthonormalBasis(in Vector3 forward, out Vector3 side, out Vector3 up)
        {
            // A nearly vertical forward vector would make the cross product with UnitY almost
            // zero, so UnitX is used instead.
            Vector3 globalUp = MathF.Abs(forward.Y) < 0.9f ? Vector3.UnitY : Vector3.UnitX;
            side = Vector3.Normalize(Vector3.Cross(forward, globalUp));
            up = Vector3.Cross(side, forward);
        }
    }
}
