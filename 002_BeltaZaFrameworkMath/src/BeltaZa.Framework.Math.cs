/*
 * Deterministic numeric helpers for a simulation: combat formulas, smoothing and orientation
 * integration, a projectile lead solver, a PID controller, and seeded random number generators.
 * The combat formulas map ratings onto a bounded fraction with rating / (rating +
 * scalingConstant), so raising a rating gives smaller and smaller gains. The [0, 1] result of
 * CalculateEffectivePierce has the range that CalculateMitigatedDamage takes as effectivePierce.
 * PID state passes by ref through PidController.Step, and AngularPidRig holds three configs and
 * three states, one per axis. Xoroshiro128StarStar seeds its two state words from two SplitMix64
 * outputs. The static classes hold only constants, so all mutable state lives in structs the
 * caller owns.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Numerics;
namespace BeltaZa.Framework.Math
{
    /// <summary>
    /// Evasion, hit chance, pierce and damage mitigation utilities.
    /// </summary>
    public static class CombatMath
    {
        /// <summary>
        /// The rating at which rating / (rating + constant) reaches one half, so a rating of 1000
        /// scales to 0.5.
        /// </summary>
        public const float DefaultScalingConstant = 1000f;
        /// <summary>
        /// Default evasion cap; the scaled rating is below 1 for ordinary ratings, so effective
        /// evasion approaches this value as the rating grows.
        /// </summary>
        public const float MaxEffectiveEvasion = 0.75f;
        /// <summary>
        /// Default hit floor; with the default evasion cap the raw hit chance never drops below
        /// 0.25 (1 - 0.75), so the floor only takes effect when a caller passes a larger
        /// maxEvasion.
        /// </summary>
        public const float MinHitFloor = 0.15f;
        /// <summary>
        /// Default mitigation cap; with it, at least 20% of raw damage always gets through.
        /// </summary>
        public const float MaxDamageMitigation = 0.8f;

        /// <summary>
        /// Scales the rating and multiplies by maxEvasion: a rating of 1000 at the default constant
        /// gives 0.5 × 0.75 = 0.375. Ratings of zero or below return 0 before the division runs.
        /// Math.Clamp throws ArgumentException when maxEvasion is negative, because its min would
        /// then exceed its max.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float CalculateEffectiveEvasion(
            float evasionRating,
            float scalingConstant = DefaultScalingConstant,
            float maxEvasion = MaxEffectiveEvasion)
        {
            if (evasionRating <= 0f)
            {
                return 0f;
            }

            float scaled = evasionRating / (evasionRating + scalingConstant);
            return System.Math.Clamp(scaled * maxEvasion, 0f, maxEvasion);
        }

        /// <summary>
        /// Applies evasion reduction before enforcing a minimum hit chance floor.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float CalculateHitProbability(
            float accuracyRating,
            float evasionRating,
            float scalingConstant = DefaultScalingConstant,
            float maxEvasion = MaxEffectiveEvasion,
            float minHitFloor = MinHitFloor)
        {
            float effectiveEvasion = CalculateEffectiveEvasion(evasionRating, scalingConstant, maxEvasion);
            float accuracyPenalty = 0f;

            if (accuracyRating > 0f)
            {
                // Accuracy uses the same curve as evasion, so accuracy 1000 gives a penalty of
                // 0.5, which halves the evasion effect.
                accuracyPenalty = accuracyRating / (accuracyRating + scalingConstant);
            }

            // Accuracy scales evasion down by multiplication rather than subtraction: evasion 1000
            // (0.375) against accuracy 1000 (0.5) gives 0.1875 and a hit chance of 0.8125, and
            // with no accuracy the chance is 0.625.
            float combinedEvasionReduction = effectiveEvasion * (1f - accuracyPenalty);
            float rawHitChance = 1f - combinedEvasionReduction;

            // Math.Clamp throws if minHitFloor is above 1.
            return System.Math.Clamp(rawHitChance, minHitFloor, 1f);
        }

        /// <summary>
        /// Pierce formula. Scaled pierce minus half the scaled defense,
        /// kept in [0, 1].
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float CalculateEffectivePierce(
            float pierceRating,
            float defenseRating,
            float scalingConstant = DefaultScalingConstant)
        {
            // No pierce always means 0, whatever the defense.
            if (pierceRating <= 0f)
            {
                return 0f;
            }

            float scaledPierce = pierceRating / (pierceRating + scalingConstant);
            float scaledDefense = defenseRating <= 0f ? 0f : defenseRating / (defenseRating + scalingConstant);
            // Defense counts at half weight: pierce 1000 against defense 1000 gives 0.5 - 0.25 =
            // 0.25, while pierce 500 against defense 3000 gives about 0.333 - 0.375, which is
            // negative and clamps to 0.
            float effectivePierce = scaledPierce - (scaledDefense * 0.5f);

            return System.Math.Clamp(effectivePierce, 0f, 1f);
        }

        /// <summary>
        /// Mitigation hard-capped to 80%. Once piercing negates the full defense
        /// shield, the incoming hit returns raw damage.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float CalculateMitigatedDamage(
            float rawDamage,
            float defenseRating,
            float effectivePierce,
            float scalingConstant = DefaultScalingConstant,
            float maxMitigation = MaxDamageMitigation)
        {
            // Zero or negative raw damage returns 0, so negative damage never passes through.
            if (rawDamage <= 0f)
            {
                return 0f;
            }

            // With no defense, pierce is ignored and raw damage is returned, which also keeps the
            // division below away from a zero denominator.
            if (defenseRating <= 0f)
            {
                return rawDamage;
            }

            float scaledDefense = defenseRating / (defenseRating + scalingConstant);
            float baseMitigation = scaledDefense * maxMitigation;
            // Pierce removes mitigation in proportion, so a pierce of 1 leaves none and raw damage
            // comes back. The argument is not range-checked: values above 1 go negative and clamp
            // to 0, and negative pierce raises mitigation but stays under maxMitigation.
            float damageMitigation = baseMitigation * (1f - effectivePierce);
            damageMitigation = System.Math.Clamp(damageMitigation, 0f, maxMitigation);

            // Example: defense 1000 gives 0.5 × 0.8 = 0.4 base mitigation, pierce 0.25 cuts that
            // to 0.3, and 100 raw damage becomes 70.
            return rawDamage * (1f - damageMitigation);
        }
    }

    /// <summary>
    /// Consolidates repeated frame smoothing and quaternion integration helpers.
    /// </summary>
    public static class DeterministicMath
    {
        /// <summary>
        /// MoveTowards uses this as a squared-distance snap threshold (a distance of about 0.001),
        /// and PidController.Step uses it as the smallest timestep it accepts.
        /// </summary>
        public const float Epsilon = 0.000001f;
        /// <summary>
        /// Squared-length threshold, so angular speeds below about 1e-6 rad/s count as no rotation.
        /// </summary>
        private const float AxisEpsilonSquared = 0.000000000001f;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float ClampSymmetricUnit(float value)
        {
            return System.Math.Clamp(value, -1f, 1f);
        }

        /// <summary>
        /// Vectors inside or on the unit circle come back unchanged. Longer ones are rescaled to
        /// length 1 with their direction kept, so (3, 4) becomes (0.6, 0.8). Testing the squared
        /// length skips the square root in the common case.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector2 ClampUnitCircle(Vector2 vector)
        {
            float lengthSquared = vector.LengthSquared();
            if (lengthSquared > 1f)
            {
                return vector / MathF.Sqrt(lengthSquared);
            }

            return vector;
        }

        /// <summary>
        /// Steps at most maxDelta toward target and snaps to it once within reach: from 0 toward 10
        /// with step 3 gives 3, and from 9 gives 10. CopySign takes the step direction from the
        /// remaining difference.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            float delta = target - current;
            if (MathF.Abs(delta) <= maxDelta)
            {
                return target;
            }

            return current + MathF.CopySign(maxDelta, delta);
        }

        /// <summary>
        /// Same rule for vectors, but a leftover squared distance under Epsilon also snaps, which
        /// keeps the later division by distance away from zero. From the origin toward (6, 8, 0)
        /// with step 5, the distance is 10 and the result is (3, 4, 0).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta)
        {
            Vector3 delta = target - current;
            float distanceSquared = delta.LengthSquared();

            if (distanceSquared <= Epsilon || distanceSquared <= maxDelta * maxDelta)
            {
                return target;
            }

            float distance = MathF.Sqrt(distanceSquared);
            return current + (delta / distance) * maxDelta;
        }

        /// <summary>
        /// Treats the velocity vector as a rotation axis scaled by its rate and turns by rate × dt:
        /// (0, 0, π) with dt 0.5 is a quarter turn about local Z. Every path, including the
        /// no-rotation one, normalizes the result so float drift does not build up over many steps.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Quaternion IntegrateLocalAngularVelocity(
            Quaternion orientation,
            Vector3 localAngularVelocityRadPerSec,
            float fixedDeltaTimeSeconds)
        {
            float lengthSquared = localAngularVelocityRadPerSec.LengthSquared();
            if (lengthSquared <= AxisEpsilonSquared)
            {
                return Quaternion.Normalize(orientation);
            }

            float length = MathF.Sqrt(lengthSquared);
            float deltaAngleRadians = length * fixedDeltaTimeSeconds;
            // Dividing by the length gives the unit axis that Quaternion.CreateFromAxisAngle
            // expects.
            Vector3 axisInverse = localAngularVelocityRadPerSec / length;

            Quaternion deltaQuaternion = Quaternion.CreateFromAxisAngle(axisInverse, deltaAngleRadians);
            // Concatenate applies deltaQuaternion first and orientation second (orientation ×
            // delta), so the step turns about the body's own axes.
            Quaternion integratedOrientation = Quaternion.Concatenate(deltaQuaternion, orientation);

            return Quaternion.Normalize(integratedOrientation);
        }
    }

    /// <summary>
    /// Closed-form constant-velocity intercept for fixed-speed projectiles.
    /// </summary>
    public static class LeadTargetPredictor
    {
        /// <summary>
        /// Solves |r + v t| = s t squared, giving (v·v − s²)t² + 2(r·v)t + r·r = 0 with the a, b
        /// and c below. The out values are set to the target position and zero first, so every
        /// false return leaves them that way. Projectile speeds of 0.001 or less fail.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool TryPredictLeadIntercept(
            Vector3 shooterPosition,
            Vector3 targetPosition,
            Vector3 targetVelocity,
            float projectileSpeed,
            out Vector3 interceptPosition,
            out float timeToInterceptSeconds)
        {
            interceptPosition = targetPosition;
            timeToInterceptSeconds = 0f;

            if (projectileSpeed <= 0.001f)
            {
                return false;
            }

            Vector3 relativePosition = targetPosition - shooterPosition;
            float distanceSquared = relativePosition.LengthSquared();

            // A target within 0.01 units counts as already reached: success with zero time and the
            // target's current position.
            if (distanceSquared <= 0.0001f)
            {
                return true;
            }

            float projectileSpeedSquared = projectileSpeed * projectileSpeed;
            float targetSpeedSquared = targetVelocity.LengthSquared();

            float a = targetSpeedSquared - projectileSpeedSquared;
            float b = 2f * Vector3.Dot(relativePosition, targetVelocity);
            float c = distanceSquared;

            float time;

            // When target speed equals projectile speed, the equation becomes b t + c = 0, which
            // has a positive root only when b is negative, meaning the target is closing. For r =
            // (10, 0, 0), v = (-5, 0, 0) and speed 5: b = -100, c = 100, t = 1, intercept (5, 0,
            // 0).
            if (System.Math.Abs(a) < 0.0001f)
            {
                // With b also near zero there is no finite time to solve for.
                if (System.Math.Abs(b) < 0.0001f)
                {
                    return false;
                }

                float linearTime = -c / b;
                if (linearTime <= 0f)
                {
                    return false;
                }

                timeToInterceptSeconds = linearTime;
                interceptPosition = targetPosition + targetVelocity * linearTime;
                return true;
            }

            float discriminant = b * b - 4f * a * c;
            // No real root means no time at which the projectile can reach the target.
            if (discriminant < 0f)
            {
                return false;
            }

            float sqrtDiscriminant = MathF.Sqrt(discriminant);
            // Example: a stationary target 10 away at speed 5 gives a = -25, b = 0, c = 100,
            // discriminant 10000, t0 = 2 and t1 = -2, so the time is 2.
            float inverseDenominator = 1f / (2f * a);

            float t0 = (-b - sqrtDiscriminant) * inverseDenominator;
            float t1 = (-b + sqrtDiscriminant) * inverseDenominator;

            time = -1f;

            // The earliest positive root is taken; both roots can be positive when the target is
            // faster than the projectile but approaching.
            if (t0 > 0f && t1 > 0f)
            {
                time = MathF.Min(t0, t1);
            }
            else if (t0 > 0f)
            {
                time = t0;
            }
            else if (t1 > 0f)
            {
                time = t1;
            }

            if (time <= 0f)
            {
                return false;
            }

            timeToInterceptSeconds = time;
            interceptPosition = targetPosition + targetVelocity * time;
            return true;
        }
    }

    /// <summary>
    /// Immutable per-axis configuration for deterministic PID evaluation.
    /// </summary>
    public readonly record struct PidConfig(
        float ProportionalGain,
        float IntegralGain,
        float DerivativeGain,
        float IntegralLimit,
        float OutputLimit)
    {
        /// <summary>
        /// Default gains for the pitch and yaw axes.
        /// </summary>
        public static PidConfig DefaultPitchYaw => new(
            ProportionalGain: 14f,
            IntegralGain: 1.5f,
            DerivativeGain: 0.35f,
            IntegralLimit: 4f,
            OutputLimit: 24f);

        /// <summary>
        /// Default gains for the roll axis.
        /// </summary>
        public static PidConfig DefaultRoll => new(
            ProportionalGain: 16f,
            IntegralGain: 1f,
            DerivativeGain: 0.4f,
            IntegralLimit: 4f,
            OutputLimit: 28f);
    }

    /// <summary>
    /// Mutable per-axis accumulator.
    /// </summary>
    public record struct PidState(float IntegralAccumulator, float PreviousError, bool HasPreviousSample)
    {
        /// <summary>
        /// The same state Reset leaves: zero accumulator, zero previous error and no previous
        /// sample.
        /// </summary>
        public static PidState Zero => new();

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Reset()
        {
            IntegralAccumulator = 0f;
            PreviousError = 0f;
            HasPreviousSample = false;
        }
    }

    /// <summary>
    /// Pure deterministic PID kernel.
    /// </summary>
    public static class PidController
    {
        /// <summary>
        /// Advances the state by one sample and returns the clamped output. A timestep at or below
        /// Epsilon returns 0 and leaves the state untouched, which also keeps the derivative
        /// division safe. IntegralLimit and OutputLimit must not be negative, since Math.Clamp
        /// throws when its min exceeds its max.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float Step(
            in PidConfig config,
            ref PidState state,
            float setpoint,
            float measurement,
            float fixedDeltaTimeSeconds)
        {
            if (fixedDeltaTimeSeconds <= DeterministicMath.Epsilon)
            {
                return 0f;
            }

            float error = setpoint - measurement;

            float integralAccumulator =
                state.IntegralAccumulator + (error * fixedDeltaTimeSeconds);

            // Clamping before storing keeps the accumulator within ±IntegralLimit, so a
            // long-lasting error cannot wind it up without limit.
            integralAccumulator = System.Math.Clamp(
                integralAccumulator,
                -config.IntegralLimit,
                config.IntegralLimit);

            // The first sample after construction or Reset has no real previous error, so its
            // derivative is 0 instead of a jump measured from the default zero.
            float derivativeTerm = state.HasPreviousSample
                ? (error - state.PreviousError) / fixedDeltaTimeSeconds
                : 0f;

            // State is written only after every term has been computed from the previous values.
            state.IntegralAccumulator = integralAccumulator;
            state.PreviousError = error;
            state.HasPreviousSample = true;

            // DefaultPitchYaw with setpoint 1, measurement 0 and dt 0.02 gives 14 × 1 + 1.5 × 0.02
            // + 0 = 14.03 on the first call; the same error again gives 14.06, as the integral
            // reaches 0.04.
            float outputValue =
                (config.ProportionalGain * error)
                + (config.IntegralGain * integralAccumulator)
                + (config.DerivativeGain * derivativeTerm);

            return System.Math.Clamp(outputValue, -config.OutputLimit, config.OutputLimit);
        }
    }

    /// <summary>
    /// Convenience 3-axis rig for angular acceleration control in body-local space.
    /// Input and output are both ordered as (pitch, yaw, roll).
    /// </summary>
    public record struct AngularPidRig : IEquatable<AngularPidRig>
    {
        /// <summary>
        /// Configs are fixed at construction, and the three states change on each
        /// ComputeAngularAcceleration. Because the rig is a mutable struct, calls made on a copy
        /// advance the copy's state and not the original's. The generated record equality compares
        /// the states as well.
        /// </summary>
        private readonly PidConfig _pitchConfig;
        private readonly PidConfig _yawConfig;
        private readonly PidConfig _rollConfig;

        private PidState _pitchState;
        private PidState _yawState;
        private PidState _rollState;

        public AngularPidRig(
            PidConfig pitchConfig,
            PidConfig yawConfig,
            PidConfig rollConfig)
        {
            _pitchConfig = pitchConfig;
            _yawConfig = yawConfig;
            _rollConfig = rollConfig;

            _pitchState = PidState.Zero;
            _yawState = PidState.Zero;
            _rollState = PidState.Zero;
        }

        /// <summary>
        /// Pitch and yaw share one set of gains, and roll gets its own.
        /// </summary>
        public static AngularPidRig CreateDefault()
        {
            return new AngularPidRig(
                PidConfig.DefaultPitchYaw,
                PidConfig.DefaultPitchYaw,
                PidConfig.DefaultRoll);
        }

        /// <summary>
        /// Feeds X, Y and Z to the pitch, yaw and roll controllers independently, with no coupling
        /// between axes. A default-initialized rig has all-zero configs, so every output clamps to
        /// zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Vector3 ComputeAngularAcceleration(
            Vector3 targetAngularVelocity,
            Vector3 currentAngularVelocity,
            float fixedDeltaTimeSeconds)
        {
            float pitch = PidController.Step(
                _pitchConfig,
                ref _pitchState,
                targetAngularVelocity.X,
                currentAngularVelocity.X,
                fixedDeltaTimeSeconds);

            float yaw = PidController.Step(
                _yawConfig,
                ref _yawState,
                targetAngularVelocity.Y,
                currentAngularVelocity.Y,
                fixedDeltaTimeSeconds);

            float roll = PidController.Step(
                _rollConfig,
                ref _rollState,
                targetAngularVelocity.Z,
                currentAngularVelocity.Z,
                fixedDeltaTimeSeconds);

            return new Vector3(pitch, yaw, roll);
        }

        /// <summary>
        /// Clears the three accumulators but keeps the configs.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Reset()
        {
            _pitchState.Reset();
            _yawState.Reset();
            _rollState.Reset();
        }
    }

    /// <summary>
    /// 64-bit generator: each NextUInt64 adds a fixed increment to the state and then mixes it, so
    /// the same seed always gives the same sequence. Copying the struct duplicates its position in
    /// that sequence. Xoroshiro128StarStar.Create uses it to expand one seed into two state words.
    /// </summary>
    public struct SplitMix64 : IEquatable<SplitMix64>
    {
        private ulong _state;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public SplitMix64(ulong seed)
        {
            _state = seed;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ulong NextUInt64()
        {
            // The compound assignment advances the stored state, and z starts from the new value.
            ulong z = _state += 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }

        public readonly bool Equals(SplitMix64 other) => _state == other._state;

        public override readonly bool Equals(object obj) => obj is SplitMix64 other && Equals(other);

        public override readonly int GetHashCode() => _state.GetHashCode();

        public static bool operator ==(SplitMix64 left, SplitMix64 right) => left.Equals(right);

        public static bool operator !=(SplitMix64 left, SplitMix64 right) => !left.Equals(right);
    }

    /// <summary>
    /// Small deterministic xoroshiro128** pseudo-random number generator seeded through SplitMix64.
    /// </summary>
    public struct Xoroshiro128StarStar : IEquatable<Xoroshiro128StarStar>
    {
        private ulong _s0;
        private ulong _s1;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Xoroshiro128StarStar(ulong s0, ulong s1)
        {
            // An all-zero state would make NextUInt64 return zero forever, since its update maps
            // (0, 0) to (0, 0) with a result of 0, so that seed is replaced with fixed nonzero
            // words.
            if (s0 == 0 && s1 == 0)
            {
                s0 = 0x9E3779B97F4A7C15UL;
                s1 = 0xBF58476D1CE4E5B9UL;
            }
            _s0 = s0;
            _s1 = s1;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Xoroshiro128StarStar Create(ulong seed)
        {
            var sm = new SplitMix64(seed);
            // Two consecutive outputs of one SplitMix64 fill the two state words.
            ulong s0 = sm.NextUInt64();
            ulong s1 = sm.NextUInt64();
            return new Xoroshiro128StarStar(s0, s1);
        }

        /// <summary>
        /// Derives a generator from a seed and a simulation tick in constant time.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Xoroshiro128StarStar CreateFromTick(uint seed, ulong tick)
        {
            // Spread the time axis using the Golden Ratio constant
            ulong scrambledTick = tick * 0x9E3779B97F4A7C15UL;
            // Place the seed in the upper 32 bits and mix in the scrambled tick
            ulong combinedSeed = ((ulong)seed << 32) ^ scrambledTick;

            // Runs in constant time rather than advancing a generator once per tick. Multiplying
            // by an odd constant is invertible mod 2^64, so distinct ticks under the same seed
            // give distinct combined seeds.
            return Create(combinedSeed);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ulong NextUInt64()
        {
            // 128-bit internal state transition
            ulong s0 = _s0;
            ulong s1 = _s1;
            // The output comes from the old s0 before the state update, so the first value depends
            // only on the initial s0.
            ulong result = BitOperations.RotateLeft(s0 * 5, 7) * 9;

            s1 ^= s0;
            _s0 = BitOperations.RotateLeft(s0, 24) ^ s1 ^ (s1 << 16);
            _s1 = BitOperations.RotateLeft(s1, 37);

            return result;
        }

        /// <summary>
        /// Takes the high 32 bits of the 64-bit output.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public uint NextUInt32() => (uint)(NextUInt64() >> 32);

        /// <summary>
        /// 24 bits fit exactly in a float's significand, so every result is an exactly
        /// representable multiple of 2^-24.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float NextSingle()
        {
            // Top 24 bits scaled into [0, 1)
            return (NextUInt32() >> 8) * (1.0f / 16777216.0f);
        }

        /// <summary>
        /// min 2 and max 6 give values from 2 up to 6, with 6 itself excluded apart from float
        /// rounding; reversed bounds give values counting down from min instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public float NextSingle(float min, float max)
        {
            return min + NextSingle() * (max - min);
        }

        /// <summary>
        /// max is exclusive: min -5 and max 5 give a range of 10 and results -5 through 4. An empty
        /// or reversed range returns min without drawing. The unchecked subtraction lets a span
        /// wider than int.MaxValue still become the right unsigned count.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public int NextInt32(int min, int max)
        {
            if (max <= min) return min;
            uint range = unchecked((uint)(max - min));
            return min + unchecked((int)(NextUInt32() % range));
        }

        /// <summary>
        /// Returns true with the given probability.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool RollProbability(float probability)
        {
            // The boundary cases return without drawing, so the state does not advance, and later
            // values depend on which probabilities were passed.
            if (probability <= 0f) return false;
            if (probability >= 1f) return true;
            return NextSingle() < probability;
        }

        /// <summary>
        /// Two generators are equal when both state words match, so they will produce the same
        /// sequence from here on.
        /// </summary>
        public readonly bool Equals(Xoroshiro128StarStar other) => _s0 == other._s0 && _s1 == other._s1;

        public override readonly bool Equals(object obj) => obj is Xoroshiro128StarStar other && Equals(other);

        public override readonly int GetHashCode() => HashCode.Combine(_s0, _s1);

        public static bool operator ==(Xoroshiro128StarStar left, Xoroshiro128StarStar right) => left.Equals(right);

        public static bool operator !=(Xoroshiro128StarStar left, Xoroshiro128StarStar right) => !left.Equals(right);
    }
}
