namespace BeltaZa.PeldaTor.Core.Weapons;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Immutable configuration blueprint for a standard direct-fire Arms weapon.
/// All properties are strictly in simulation metric units (meters, radians, seconds).
/// </summary>
public readonly record struct StandardWeaponSpec(
    uint WeaponId,
    [NotNull] string Name,
    float Damage,
    float PierceRating,
    float AccuracyRating,
    float ProjectileSpeed,
    float ProjectileLifetimeSeconds,
    float ReattackTimeSeconds,
    float HeatPerShot,
    float CoolingRatePerSecond,
    float OverheatThreshold,
    float PenaltyCoolingDurationSeconds,
    DamageKind DamageType = DamageKind.Kinetic,
    float AutoAimAngleRad = 0f,
    float OptimalRangeMeters = 0f,
    float MaxRangeMeters = 0f,
    bool IsShieldPenetrating = false,
    float MinElevationAngleRad = -0.2617994f,  // -15 degrees
    float MaxElevationAngleRad = 1.4835298f,  // 85 degrees
    int BarrelsPerVolley = 1,
    float BarrelLateralSpacingMeters = 0f,
    float MinRangeMeters = 0f,
    float ProjectileDragCoefficient = 0f,
    float ProjectileGravityMps2 = 0f,
    float BaseSpreadAngleRad = 0f,
    float MaxSpreadBloomRad = 0f,
    float BloomPerShotRad = 0f,
    float BloomRecoveryRateRadPerSec = 0f,
    float LinearRecoilImpulseMps = 0f,
    float PitchRecoilImpulseRadPerSec = 0f)
{
    /// <summary>
    /// Constructs the default VX-101 Vulcan Cannon data blueprint.
    /// </summary>
    public static StandardWeaponSpec CreateDefaultVulcan()
    {
        // The elevation angles repeat the parameter defaults; 0.2617994 rad is 15 degrees and
        // 1.4835298 rad is 85 degrees. At 7.5 heat per shot, 14 shots reach the 100 threshold,
        // about 1.4 seconds of sustained fire at 10 rounds per second, ignoring cooling.
        return new StandardWeaponSpec(
            WeaponId: 101u,
            Name: "VX-101 Vulcan Cannon",
            Damage: 45.0f,
            PierceRating: 250.0f,
            AccuracyRating: 600.0f,
            ProjectileSpeed: 850.0f,
            ProjectileLifetimeSeconds: 2.0f,
            ReattackTimeSeconds: 0.100f,        // 10.0 rounds per second fire rate
            HeatPerShot: 7.5f,
            CoolingRatePerSecond: 25.0f,
            OverheatThreshold: 100.0f,
            PenaltyCoolingDurationSeconds: 2.5f,
            MinElevationAngleRad: -0.2617994f,  // -15° dip
            MaxElevationAngleRad: 1.4835298f);  // 85° pitch
    }
}

/// <summary>
/// Lightweight runtime snapshot tracking reattack cooldown and thermal buildup.
/// </summary>
public readonly record struct StandardWeaponState(
    float ReattackCooldownRemaining,
    float CurrentHeat,
    bool IsOverheated,
    float OverheatPenaltyTimer)
{
    /// <summary>
    /// Evaluates if weapon is ready to discharge.
    /// </summary>
    public bool CanFire => !IsOverheated && ReattackCooldownRemaining <= 0f;

    /// <summary>
    /// Calculates normalized thermal buildup percentage [0.0 to 1.0].
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public float GetHeatRatio(in StandardWeaponSpec spec)
    {
        // A zero or negative threshold yields 0 instead of dividing by zero. Heat above the
        // threshold reports 1, so 120 heat on a 100 threshold shows as full, not 1.2.
        return spec.OverheatThreshold > 0f
            ? Math.Clamp(CurrentHeat / spec.OverheatThreshold, 0f, 1f)
            : 0f;
    }

    /// <summary>
    /// Resets tracker to clean ground state.
    /// </summary>
    public static StandardWeaponState Initial => new(
        ReattackCooldownRemaining: 0f,
        CurrentHeat: 0f,
        IsOverheated: false,
        OverheatPenaltyTimer: 0f);
}
