/*
 * Groups the tuning numbers for flight camera effects into one immutable value and offers a preset
 * of defaults; the struct only holds data and computes nothing itself.
 */
namespace BeltaZa.PeldaTor.Core.Camera;

public readonly record struct FlightCameraEffectsConfig(
    float BaseFovDegrees,
    float MaxBoostFovDegrees,
    float CruiseSpeedThresholdMps,
    float MaxSpeedMps,
    float FovKickDampingSpeed,
    float MinTurnGForce,
    float MaxTurnGForce,
    float BoostRumbleIntensity,
    float RumbleDampingSpeed,
    float MaxRumblePositionOffsetMeters,
    float MaxRumbleRotationOffsetRad,
    float NearMissHitRadiusMeters,
    float NearMissTriggerRadiusMeters,
    float NearMissDecaySpeed,
    float MaxNearMissShudderMeters,
    float SpeedLinesDampingSpeed)
{
    /// <summary>
    /// In each paired range of the preset, the lower bound sits under the upper one: field of view
    /// runs 75 to 88 degrees, speed 140 to 220 m/s, turn force 2.5 to 8.5 g, and near-miss radius
    /// 4.5 to 18 meters.
    /// </summary>
    public static FlightCameraEffectsConfig Default => new(
        BaseFovDegrees: 75.0f,
        MaxBoostFovDegrees: 88.0f,
        CruiseSpeedThresholdMps: 140.0f,
        MaxSpeedMps: 220.0f,
        FovKickDampingSpeed: 8.0f,

        MinTurnGForce: 2.5f,
        MaxTurnGForce: 8.5f,
        BoostRumbleIntensity: 0.35f,
        RumbleDampingSpeed: 14.0f,
        MaxRumblePositionOffsetMeters: 0.06f,
        MaxRumbleRotationOffsetRad: 0.0075f,

        NearMissHitRadiusMeters: 4.5f,
        NearMissTriggerRadiusMeters: 18.0f,
        NearMissDecaySpeed: 10.0f,
        MaxNearMissShudderMeters: 0.22f,

        SpeedLinesDampingSpeed: 12.0f);
}
