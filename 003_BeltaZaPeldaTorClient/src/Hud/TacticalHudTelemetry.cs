using System.Numerics;
using BeltaZa.PeldaTor.Core.Audio;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Control;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Radar;
using BeltaZa.PeldaTor.Core.Warfare;
using BeltaZa.PeldaTor.Core.Warfare.Balancing;
using BeltaZa.PeldaTor.Core.Warfare.CapitalShips;
using BeltaZa.PeldaTor.Core.Warfare.Siege;
using BeltaZa.PeldaTor.Core.Warfare.Territory;
using BeltaZa.PeldaTor.Client.Hud;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Pure presentation state. No gameplay or networking logic. Written by Core, consumed by renderer.
/// Carries the tactical role, evasive frames, and radar telemetry alongside the steering coordinates and colors.
/// </summary>
/// <param name="AimReticlePositionPixels">The current screen-space position of the radial offset marker from screen center.</param>
/// <param name="VelocityVectorPipNormalized">The normalised velocity vector pip offset inside the outer steering ring.</param>
/// <param name="InnerDeadzoneRadiusPixels">The screen-space radius of the inner circular deadzone boundary.</param>
/// <param name="OuterSteeringRingRadiusPixels">The screen-space radius of the outer steering ring.</param>
/// <param name="SpeedMetersPerSec">The instantaneous scalar speed in meters per second.</param>
/// <param name="SpeedKilometersPerHour">The instantaneous scalar speed converted to kilometers per hour.</param>
/// <param name="ThrottleRatio">The normalised thrust throttle ratio.</param>
/// <param name="BoostEnergyRatio">The normalised boost energy storage ratio ranging between 0.0 (empty) and 1.0 (fully charged).</param>
/// <param name="IsInsideInnerDeadzone">True when the radial offset lies inside the inner deadzone, false otherwise.</param>
/// <param name="IsFreeLookActive">True when free-look mode is active, false during active frame steering.</param>
/// <param name="ActiveFrameRole">The active tactical frame role.</param>
/// <param name="ActiveLocomotionDomain">The active locomotion domain stored separately from tactical role.</param>
/// <param name="ActiveTacticalState">The active tactical state explicitly causing the role, when one exists.</param>
/// <param name="HasEvasiveImmunityFrames">True while an evasive immunity window is active.</param>
/// <param name="Radar">The pre-projected active target data and inactive reason consumed by the renderer.</param>
/// <param name="ActiveDevice">The active input device.</param>
/// <param name="StandardWeaponHeatRatio">The current standard weapon heat ratio.</param>
/// <param name="IsStandardWeaponOverheated">True when the standard weapon is overheated.</param>
/// <param name="RadarLockState">The current radar lock state.</param>
/// <param name="RadarLockProgress">The normalized radar lock acquisition progress (0.0..1.0).</param>
/// <param name="LockedTargetScreenPixels">The screen-space position of the locked target indicator pip.</param>
/// <param name="HasLockedTargetOnScreen">True if the locked target is projected on screen.</param>
/// <param name="LockedTargetRangeMeters">The range to the locked target in meters.</param>
/// <param name="ShieldRatio">The current ship shield ratio (0.0..1.0).</param>
/// <param name="HullRatio">The current ship hull ratio (0.0..1.0).</param>
/// <param name="BurstDps">The primary weapon DPS.</param>
/// <param name="AggregateDps">The total DPS of all weapons.</param>
/// <param name="HitRatio">The current hit ratio (0.0..1.0).</param>
/// <param name="RadialCrosshair">Shield, hull, heat and secondary ammo arcs drawn around the inner deadzone.</param>
/// <param name="Vitals">Pilot frame vitals (shield, hull, fuel, SP, ammo) for the vitals glass cluster.</param>
/// <param name="AutoAimConeAngleRad">Primary weapon auto-aim cone angle; zero draws no cone.</param>
/// <param name="HasPredictiveLeadOnScreen">True if the predictive lead pip of the locked target is projected on screen.</param>
/// <param name="PredictiveLeadScreenPixels">The screen-space position of the predictive lead pip.</param>
/// <param name="HasLockedTargetVitals">True if the locked target's shield and hull ratios are known.</param>
/// <param name="LockedTargetShieldRatio">The locked target's shield ratio (0.0..1.0).</param>
/// <param name="LockedTargetHullRatio">The locked target's hull ratio (0.0..1.0).</param>
/// <param name="LockedTargetName">The locked target's display name, empty when unknown.</param>
/// <param name="AllocatedMissilesToCurrentTarget">Missiles of the next salvo allocated to the locked target.</param>
/// <param name="MultiLockState">Multi-target lock slots and their missile allocations.</param>
/// <param name="IsBoostDepletionLocked">True while the boost capacitor is locked out after depletion.</param>
/// <param name="SpeedLinesIntensity">Radial speed line intensity (0.0..1.0).</param>
/// <param name="CombatIntensity">Combat intensity driving the music phase (0.0..1.0).</param>
/// <param name="CombatPhase">Combat music phase shown on the intensity badge.</param>
/// <param name="StrategicPoint">Strategic point banner state.</param>
/// <param name="Mothership">Mothership card state.</param>
/// <param name="PlanetarySiege">Planetary siege banner state.</param>
/// <param name="ConflictMap">Global conflict map state.</param>
/// <param name="Underdog">Underdog balancing banner state.</param>
public readonly record struct TacticalHudTelemetry(
    Vector2 AimReticlePositionPixels,
    Vector2 VelocityVectorPipNormalized,
    float InnerDeadzoneRadiusPixels,
    float OuterSteeringRingRadiusPixels,
    float SpeedMetersPerSec,
    float SpeedKilometersPerHour,
    float ThrottleRatio,
    float BoostEnergyRatio,
    bool IsInsideInnerDeadzone,
    bool IsFreeLookActive,
    FrameRole ActiveFrameRole = FrameRole.Interceptor,
    LocomotionDomain ActiveLocomotionDomain = LocomotionDomain.Aerial,
    TacticalStateKind ActiveTacticalState = TacticalStateKind.NormalFlight,
    bool HasEvasiveImmunityFrames = false,
    TacticalRadarTelemetry Radar = default,
    InputDeviceType ActiveDevice = InputDeviceType.KeyboardMouse,
    float StandardWeaponHeatRatio = 0.0f,
    bool IsStandardWeaponOverheated = false,
    RadarLockState RadarLockState = RadarLockState.Idle,
    float RadarLockProgress = 0.0f,
    Vector2 LockedTargetScreenPixels = default,
    bool HasLockedTargetOnScreen = false,
    float LockedTargetRangeMeters = 0.0f,
    float ShieldRatio = 1.0f,
    float HullRatio = 1.0f,
    float BurstDps = 0.0f,
    float AggregateDps = 0.0f,
    float HitRatio = 0.0f,
    CrosshairRadialTelemetry RadialCrosshair = default,
    PilotVitalsTelemetry Vitals = default,
    float AutoAimConeAngleRad = 0.0f,
    bool HasPredictiveLeadOnScreen = false,
    Vector2 PredictiveLeadScreenPixels = default,
    bool HasLockedTargetVitals = false,
    float LockedTargetShieldRatio = 0.0f,
    float LockedTargetHullRatio = 0.0f,
    string LockedTargetName = "",
    int AllocatedMissilesToCurrentTarget = 0,
    MultiTargetLockState MultiLockState = default,
    bool IsBoostDepletionLocked = false,
    float SpeedLinesIntensity = 0.0f,
    float CombatIntensity = 0.0f,
    CombatMusicPhase CombatPhase = CombatMusicPhase.PatrolLiquid,
    StrategicPointHudTelemetry StrategicPoint = default,
    MothershipHudTelemetry Mothership = default,
    PlanetarySiegeHudTelemetry PlanetarySiege = default,
    GlobalConflictMapTelemetry ConflictMap = default,
    UnderdogHudTelemetry Underdog = default)
{
    /// <summary>
    /// Primary navy color #0A1424 (RGBA32: 0x0A1424E6).
    /// </summary>
    public const uint PrimaryNavyRgba = 0x0A1424E6;

    /// <summary>
    /// Active cyan color #00F0FF (RGBA32: 0x00F0FFFF).
    /// </summary>
    public const uint ActiveCyanRgba = 0x00F0FFFF;
}
