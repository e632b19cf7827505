using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Spatial;

namespace BeltaZa.PeldaTor.Core.Kinematics;

/// <summary>
/// Normative server-authoritative aerial kinematics and hull metrics.
/// </summary>
public readonly record struct FlightHullProfile(
    float CruiseSpeedMetersPerSec,
    float AfterburnerSpeedMetersPerSec,
    float MinAirBrakeSpeedMetersPerSec,
    float LinearAccelerationMetersPerSecSq,
    float BrakingDecelerationMetersPerSecSq,
    float MaxPitchRateRadPerSec,
    float MaxYawRateRadPerSec,
    float MaxRollRateRadPerSec,
    float AngularAccelerationRadPerSecSq,
    float AutoBankFactor,
    float MaxSpecificEnergy,
    float AfterburnerDrainPerSec,
    float SpecificEnergyRegenPerSec)
{
    /// <summary>
    /// Default aerial interceptor: aggressive snap-reversals, high-acceleration brawl profile.
    /// </summary>
    public static FlightHullProfile DefaultInterceptor => new(
        CruiseSpeedMetersPerSec: 120f,
        AfterburnerSpeedMetersPerSec: 210f,
        MinAirBrakeSpeedMetersPerSec: 0f,
        LinearAccelerationMetersPerSecSq: 95f,
        BrakingDecelerationMetersPerSecSq: 130f,
        MaxPitchRateRadPerSec: 2.6f,
        MaxYawRateRadPerSec: 1.8f,
        MaxRollRateRadPerSec: 4.2f,
        AngularAccelerationRadPerSecSq: 18.0f,
        AutoBankFactor: 0.65f,
        MaxSpecificEnergy: 100f,
        AfterburnerDrainPerSec: 25f,
        SpecificEnergyRegenPerSec: 15f
    );

    /// <summary>
    /// Heavy bomber profile: slower turn rates, larger inertia, longer afterburner fuel pool.
    /// </summary>
    public static FlightHullProfile DefaultBomber => new(
        CruiseSpeedMetersPerSec: 100f,
        AfterburnerSpeedMetersPerSec: 175f,
        MinAirBrakeSpeedMetersPerSec: 0f,
        LinearAccelerationMetersPerSecSq: 70f,
        BrakingDecelerationMetersPerSecSq: 110f,
        MaxPitchRateRadPerSec: 1.8f,
        MaxYawRateRadPerSec: 1.4f,
        MaxRollRateRadPerSec: 2.2f,
        AngularAccelerationRadPerSecSq: 14.0f,
        AutoBankFactor: 0.45f,
        MaxSpecificEnergy: 110f,
        AfterburnerDrainPerSec: 22f,
        SpecificEnergyRegenPerSec: 16f
    );

    /// <summary>
    /// Support VTOL profile: agile yaw, strong braking, large energy pool.
    /// </summary>
    public static FlightHullProfile DefaultSupportVtol => new(
        CruiseSpeedMetersPerSec: 90f,
        AfterburnerSpeedMetersPerSec: 150f,
        MinAirBrakeSpeedMetersPerSec: 0f,
        LinearAccelerationMetersPerSecSq: 85f,
        BrakingDecelerationMetersPerSecSq: 140f,
        MaxPitchRateRadPerSec: 2.2f,
        MaxYawRateRadPerSec: 2.4f,
        MaxRollRateRadPerSec: 3.0f,
        AngularAccelerationRadPerSecSq: 20.0f,
        AutoBankFactor: 0.50f,
        MaxSpecificEnergy: 130f,
        AfterburnerDrainPerSec: 18f,
        SpecificEnergyRegenPerSec: 22f
    );

    /// <summary>
    /// Hybrid assault profile: slow, low-banking heavy hull.
    /// </summary>
    public static FlightHullProfile DefaultAssaultHybrid => new(
        CruiseSpeedMetersPerSec: 68f,
        AfterburnerSpeedMetersPerSec: 105f,
        MinAirBrakeSpeedMetersPerSec: 0f,
        LinearAccelerationMetersPerSecSq: 55f,
        BrakingDecelerationMetersPerSecSq: 95f,
        MaxPitchRateRadPerSec: 1.4f,
        MaxYawRateRadPerSec: 1.9f,
        MaxRollRateRadPerSec: 1.8f,
        AngularAccelerationRadPerSecSq: 12.0f,
        AutoBankFactor: 0.25f,
        MaxSpecificEnergy: 120f,
        AfterburnerDrainPerSec: 20f,
        SpecificEnergyRegenPerSec: 18f
    );
}
