using System;
using System.Numerics;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.Weapons;

/// <summary>
/// Deterministically tracks temporal spread cone expansion (bloom) and linear recoil perturbations.
/// Guaranteed zero allocations per physics tick step.
/// </summary>
public sealed class RecoilAndBloomController
{
    private float _currentSpreadAngleRad;
    private ulong _prngState;

    public RecoilAndBloomController(ulong seed = 1337UL, float initialSpreadRad = 0.005f)
    {
        // A zero seed is replaced with 1, so a default-constructed or zeroed seed still yields a
        // usable PRNG sequence.
        _prngState = seed == 0UL ? 1UL : seed;
        _currentSpreadAngleRad = initialSpreadRad;
    }

    /// <summary>Current spread angle in radians.</summary>
    public float CurrentSpreadAngleRad => _currentSpreadAngleRad;

    /// <summary>
    /// Records cannon discharge event and updates bloom state parameters.
    /// </summary>
    public void RecordDischarge(
        in StandardWeaponSpec spec,
        out Vector3 linearRecoilImpulse,
        out float pitchRecoilPerturbationRad)
    {
        // Each shot widens the cone by BloomPerShotRad, capped at MaxSpreadBloomRad; e.g. 0.005 +
        // 0.002 per shot reaches a 0.011 cap after three shots.
        _currentSpreadAngleRad = MathF.Min(
            spec.MaxSpreadBloomRad,
            _currentSpreadAngleRad + spec.BloomPerShotRad);

        linearRecoilImpulse = new Vector3(0.0f, 0.0f, spec.LinearRecoilImpulseMps);
        pitchRecoilPerturbationRad = spec.PitchRecoilImpulseRadPerSec;
    }

    /// <summary>
    /// Decays spread cone expansion back down to stable baseline metrics.
    /// </summary>
    public void DecayBloom(in StandardWeaponSpec spec, float dt)
    {
        // Decay only runs above the base spread, so a spread set below base by the constructor or
        // Reset is left as it is.
        if (_currentSpreadAngleRad > spec.BaseSpreadAngleRad)
        {
            _currentSpreadAngleRad = MathF.Max(
                spec.BaseSpreadAngleRad,
                _currentSpreadAngleRad - (spec.BloomRecoveryRateRadPerSec * dt));
        }
    }

    /// <summary>
    /// Applies uniformly random cone angle deviation to a base aim vector using zero-allocation math.
    /// </summary>
    public Vector3 ApplyDispersion(Vector3 baseDirection)
    {
        if (_currentSpreadAngleRad <= 0.0001f || baseDirection.LengthSquared() <= 0.001f)
        {
            return baseDirection;
        }

        // The first draw becomes the stored state, so each call advances the sequence and
        // identical seeds replay identical dispersion.
        var rng = new SplitMix64(_prngState);
        _prngState = rng.NextUInt64();

        // Only the low 24 bits are used, so the value fits a float mantissa exactly and maps onto
        // 0..1 inclusive.
        float u1 = (_prngState & 0xFFFFFFul) / 16777215f;
        ulong r2Bits = rng.NextUInt64();
        float u2 = (r2Bits & 0xFFFFFFul) / 16777215f;

        float phi = u1 * MathF.PI * 2.0f;
        // Taking the square root of u2 spreads hits evenly over the cone's disc instead of
        // bunching them at the centre.
        float theta = MathF.Sqrt(u2) * _currentSpreadAngleRad;

        Vector3 normalizedBase = Vector3.Normalize(baseDirection);
        // Switching to UnitX when the aim is near vertical keeps the cross product from collapsing
        // toward zero length.
        Vector3 referenceAxis = MathF.Abs(normalizedBase.Y) < 0.9f ? Vector3.UnitY : Vector3.UnitX;
        Vector3 basisU = Vector3.Normalize(Vector3.Cross(normalizedBase, referenceAxis));
        Vector3 basisV = Vector3.Cross(basisU, normalizedBase);

        float x = MathF.Cos(phi) * MathF.Sin(theta);
        float y = MathF.Sin(phi) * MathF.Sin(theta);
        float z = MathF.Cos(theta);

        return Vector3.Normalize((basisU * x) + (basisV * y) + (normalizedBase * z));
    }

    public void Reset(ulong seed = 1337UL, float baseSpreadRad = 0.005f)
    {
        _prngState = seed == 0UL ? 1UL : seed;
        _currentSpreadAngleRad = baseSpreadRad;
    }
}
