using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Visuals
{
    /// <summary>
    /// Pure client logic factory tracking animated shield hit ripples calculation on
    /// directorate cyan or syndicate crimson spherical impact envelopes.
    /// </summary>
    public static class ShieldRippleImpactMath
    {
        public const float DefaultRippleDurationSeconds = 0.45f;
        public const float WaveRingFrequency = 14.0f;
        public const float WaveEnvelopeDecay = 3.2f;

        public static readonly Vector3 DirectorateShieldColor = new Vector3(0.0f, 0.941f, 1.0f); // Cyan
        public static readonly Vector3 SyndicateShieldColor = new Vector3(1.0f, 0.231f, 0.188f); // Crimson
        public static readonly Vector3 AmberShieldColor = new Vector3(1.0f, 0.722f, 0.180f);     // Amber

        /// <summary>
        /// Steps shield ripple animation timing, computing elapsed normalized completion progress.
        /// </summary>
        public static bool StepProgress(float elapsedSeconds, float durationSeconds, out float progress)
        {
            // Durations of 0.001 s or less, including zero and negatives, use the 0.45 s default,
            // avoiding a divide by zero.
            durationSeconds = durationSeconds > 0.001f ? durationSeconds : DefaultRippleDurationSeconds;
            progress = Math.Clamp(elapsedSeconds / durationSeconds, 0.0f, 1.0f);
            // Returns false once the ripple has finished, so callers can drop it.
            return progress < 1.0f;
        }

        /// <summary>
        /// Evaluates the radial wave intensity displacement profile at a specified angular distance from the hit point.
        /// </summary>
        public static float EvaluateWaveIntensity(float angularDistanceRad, float progress, float intensity = 1.0f)
        {
            // Finished or not-yet-started ripples contribute nothing.
            if (progress >= 1.0f || progress < 0.0f)
            {
                return 0.0f;
            }

            // At progress 0.5 the front is at pi/2 rad, a quarter circle from the hit point.
            float waveFrontAngularPos = progress * MathF.PI; // Travels across the complete opposite spherical face
            float delta = MathF.Abs(angularDistanceRad - waveFrontAngularPos);

            // Spherical expanding annular exponential envelope profile
            float envelope = MathF.Exp(-delta * WaveEnvelopeDecay);
            // The clamp limits the cosine to one ring: beyond 2pi/14 rad, about 0.45 rad from the
            // front, it stays at its peak of 1 and only the envelope decays.
            float cosWave = MathF.Cos(Math.Clamp(delta * WaveRingFrequency, 0.0f, 2.0f * MathF.PI)) * 0.5f + 0.5f;
            
            // Strength falls linearly to zero as the ripple completes.
            float timeFade = (1.0f - progress) * intensity;
            return cosWave * envelope * timeFade;
        }

        /// <summary>
        /// Compiles a localized normal align vector betw projectile hit point and object core.
        /// </summary>
        public static Vector3 ComputeImpactNormal(in Vector3 targetCenter, in Vector3 impactPoint)
        {
            Vector3 diff = impactPoint - targetCenter;
            // A hit at the centre has no direction, so -Z is used instead of normalizing a zero
            // vector.
            return diff.LengthSquared() > 0.001f ? Vector3.Normalize(diff) : -Vector3.UnitZ;
        }
    }
}
