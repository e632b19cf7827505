/*
 * Describes one flight engine as an immutable value: its ID, name, the single frame role it may
 * mount on, its speed envelope, boost drain, acceleration and deceleration, turn rates in radians
 * per second and the cargo weight it adds. CanMountOn gates fitting by role. Four factory methods
 * build preset engines, each locked to a different role, with ID and name overridable through
 * optional parameters.
 */
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.Items;

public readonly record struct EngineItemSpec(
    uint ItemId,
    string Name,
    FrameRole AllowedFrameRole,
    float MinSpeedMps,
    float CruiseSpeedMps,
    float BoostSpeedMps,
    float BoostDrainPerSecond,
    float AccelerationMps2,
    float DecelerationMps2,
    float PitchRateRadPerSec,
    float RollRateRadPerSec,
    float YawRateRadPerSec,
    float MaxCargoWeightBonusKg)
{
    /// <summary>
    /// A Universal engine fits any role; otherwise the roles must be equal, so a
    /// CreateIFrameSprintEngine engine returns true for Interceptor and false for Bomber.
    /// </summary>
    public bool CanMountOn(FrameRole role) =>
        AllowedFrameRole == FrameRole.Universal || AllowedFrameRole == role;

    /// <summary>
    /// Interceptor preset with the highest speeds, acceleration and turn rates of the four presets,
    /// a 50 m/s floor and no cargo bonus.
    /// </summary>
    public static EngineItemSpec CreateIFrameSprintEngine(uint itemId = 301, string name = "VX-S9000 Hyper Sprint Turbine") =>
        new(
            ItemId: itemId,
            Name: name,
            AllowedFrameRole: FrameRole.Interceptor,
            MinSpeedMps: 50.0f,
            CruiseSpeedMps: 280.0f,
            BoostSpeedMps: 480.0f,
            BoostDrainPerSecond: 28.0f,
            AccelerationMps2: 140.0f,
            DecelerationMps2: 120.0f,
            PitchRateRadPerSec: 3.2f,
            RollRateRadPerSec: 5.5f,
            YawRateRadPerSec: 2.2f,
            MaxCargoWeightBonusKg: 0.0f);

    /// <summary>
    /// VTOL preset; its zero minimum speed, shared only with the siege drive, allows standing
    /// still, and it adds 400 kg of cargo.
    /// </summary>
    public static EngineItemSpec CreateMFrameVtolHoverEngine(uint itemId = 302, string name = "Aegis-V Omnidirectional VTOL Thruster") =>
        new(
            ItemId: itemId,
            Name: name,
            AllowedFrameRole: FrameRole.SupportVtol,
            MinSpeedMps: 0.0f,
            CruiseSpeedMps: 140.0f,
            BoostSpeedMps: 240.0f,
            BoostDrainPerSecond: 18.0f,
            AccelerationMps2: 85.0f,
            DecelerationMps2: 150.0f,
            PitchRateRadPerSec: 2.0f,
            RollRateRadPerSec: 2.8f,
            YawRateRadPerSec: 2.0f,
            MaxCargoWeightBonusKg: 400.0f);

    /// <summary>
    /// Assault preset with the lowest cruise (110) and boost (190) speeds but the strongest
    /// deceleration (160) and an 800 kg cargo bonus.
    /// </summary>
    public static EngineItemSpec CreateAFrameSiegeDrive(uint itemId = 303, string name = "Bastion Heavy Dual-Drive Siege Engine") =>
        new(
            ItemId: itemId,
            Name: name,
            AllowedFrameRole: FrameRole.AssaultHybrid,
            MinSpeedMps: 0.0f,
            CruiseSpeedMps: 110.0f,
            BoostSpeedMps: 190.0f,
            BoostDrainPerSecond: 22.0f,
            AccelerationMps2: 70.0f,
            DecelerationMps2: 160.0f,
            PitchRateRadPerSec: 1.6f,
            RollRateRadPerSec: 1.8f,
            YawRateRadPerSec: 1.6f,
            MaxCargoWeightBonusKg: 800.0f);

    /// <summary>
    /// Bomber preset with a 25 m/s floor and the largest cargo bonus of the four, 1500 kg.
    /// </summary>
    public static EngineItemSpec CreateBFrameHaulerEngine(uint itemId = 304, string name = "Harbinger High-Torque Heavy Lifter") =>
        new(
            ItemId: itemId,
            Name: name,
            AllowedFrameRole: FrameRole.Bomber,
            MinSpeedMps: 25.0f,
            CruiseSpeedMps: 160.0f,
            BoostSpeedMps: 290.0f,
            BoostDrainPerSecond: 24.0f,
            AccelerationMps2: 90.0f,
            DecelerationMps2: 110.0f,
            PitchRateRadPerSec: 2.0f,
            RollRateRadPerSec: 2.4f,
            YawRateRadPerSec: 1.8f,
            MaxCargoWeightBonusKg: 1500.0f);
}
