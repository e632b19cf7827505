/*
 * Immutable value type holding the tuning numbers for a guided secondary munition: damage,
 * kinematics, fuse radius, range, salvo layout and hardpoint offsets. Most parameters have
 * defaults, so callers supply only the core flight and damage values. Computed properties derive
 * lock range, turn rate in degrees, launch speed and flight range from the stored fields. Two
 * static factories return ready-made presets.
 */
namespace BeltaZa.PeldaTor.Core.Weapons;

using System;
using BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Deep-immutable structural manifest defining an active homing secondary / guided munition.
/// Tracks standard kinematic LOCK-ON TURN parameters, impact payloads, and proximity fuse bounds.
/// </summary>
public readonly record struct SecondaryWeaponSpec(
    uint WeaponId,
    string Name,
    float MissileDamage,
    float PierceRating,
    float AccuracyRating,
    float MissileSpeed,
    float MaxTurnRateRadPerSec,
    float ProximityFuseRadius,
    float LifetimeSeconds,
    DamageKind DamageType     = DamageKind.Explosive,
    float AutoAimAngleRad     = 25.0f * (MathF.PI / 180.0f),
    float OptimalRangeMeters  = 600.0f,
    float MaxRangeMeters      = 1500.0f,
    bool IsShieldPenetrating  = false,
    int SalvoCount            = 2,
    float HardpointLateralOffsetMeters  = 2.2f,
    float HardpointVerticalOffsetMeters = -0.6f,
    float HardpointForwardOffsetMeters  = -0.5f,
    int BaseMaxTargets        = 4,
    int VolleyCount           = 1,
    int MissilesPerVolley     = 2,
    float AccelerationMps2  = 140.0f)
{
    /// <summary>
    /// Lock range has no field of its own, so it always equals MaxRangeMeters.
    /// </summary>
    public float MaxSecondaryLockRangeMeters => MaxRangeMeters;
    /// <summary>
    /// Converts radians to degrees, e.g. the 3.5 rad/s preset gives about 200.5 deg/s.
    /// </summary>
    public float SecondaryTurnRateDegPerSec => MaxTurnRateRadPerSec * (180.0f / MathF.PI);
    /// <summary>
    /// Launch speed is half the top speed, e.g. 320 m/s gives 160 m/s at release.
    /// </summary>
    public float SecondaryLaunchSpeedMps => MissileSpeed * 0.5f;
    public float SecondaryAccelerationMps2 => AccelerationMps2;
    public float SecondaryMaxSpeedMps => MissileSpeed;
    /// <summary>
    /// Flight range is 1.5 times the targeting range, e.g. 1500 m gives 2250 m.
    /// </summary>
    public float MaxFlightRangeFromOriginMeters => MaxRangeMeters * 1.5f;

    /// <summary>
    /// Hardpoint offsets and AccelerationMps2 are not passed, so they take the defaults: 2.2, -0.6,
    /// -0.5 m and 140 m/s².
    /// </summary>
    public static SecondaryWeaponSpec CreateDefaultSidewinder2x1()
    {
        return new SecondaryWeaponSpec(
            WeaponId: 201,
            Name: "SR-201 Sidewinder Missile Rack",
            MissileDamage: 280.0f,
            PierceRating: 350.0f,
            AccuracyRating: 800.0f,
            MissileSpeed: 320.0f,
            MaxTurnRateRadPerSec: 3.5f,
            ProximityFuseRadius: 8.0f,
            LifetimeSeconds: 6.0f,
            DamageType: DamageKind.Explosive,
            AutoAimAngleRad: 25.0f * (MathF.PI / 180.0f),
            OptimalRangeMeters: 600.0f,
            MaxRangeMeters: 1500.0f,
            IsShieldPenetrating: false,
            SalvoCount: 2,
            BaseMaxTargets: 4,
            VolleyCount: 1,
            MissilesPerVolley: 2);
    }

    /// <summary>
    /// Only the lateral offset is overridden, to 2.5 m. The vertical and forward offsets and the
    /// acceleration keep their defaults.
    /// </summary>
    public static SecondaryWeaponSpec CreateHawkySwarm8x2()
    {
        return new SecondaryWeaponSpec(
            WeaponId: 202,
            Name: "SR-208 Hawky Swarm Pod",
            MissileDamage: 165.0f,
            PierceRating: 300.0f,
            AccuracyRating: 820.0f,
            MissileSpeed: 340.0f,
            MaxTurnRateRadPerSec: 4.2f,
            ProximityFuseRadius: 6.5f,
            LifetimeSeconds: 5.5f,
            DamageType: DamageKind.Explosive,
            AutoAimAngleRad: 30.0f * (MathF.PI / 180.0f),
            OptimalRangeMeters: 500.0f,
            MaxRangeMeters: 1200.0f,
            IsShieldPenetrating: false,
            SalvoCount: 8,
            HardpointLateralOffsetMeters: 2.5f,
            BaseMaxTargets: 4,
            VolleyCount: 1,
            MissilesPerVolley: 2);
    }
}
