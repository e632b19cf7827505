using BeltaZa.PeldaTor.Core.Combat;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Represents the vitals of the four key target subsystems of the hostile battleship.
/// Tracks individual subsystem hit points, shield caps, and armor durability.
/// </summary>
public readonly record struct AirCruiserSubsystemVitals(
    FrameVitalsState ShieldGeneratorVitals,
    FrameVitalsState PortBatteryVitals,
    FrameVitalsState StarboardBatteryVitals,
    FrameVitalsState BridgeCoreVitals)
{
    /// <summary>
    /// Returns true when the target shield generator has been destroyed by player strikes.
    /// </summary>
    public bool IsShieldGeneratorDestroyed => !ShieldGeneratorVitals.IsAlive;

    /// <summary>
    /// Returns true when the bridge core is destroyed.
    /// </summary>
    public bool IsBossDefeated => !BridgeCoreVitals.IsAlive;

    /// <summary>
    /// Returns shield mitigation multiplier for the final Bridge Core.
    /// If the shield generator is destroyed (targeted first), core receives 0% shield mitigation.
    /// If the shield generator is still active, core takes 80% mitigation.
    /// </summary>
    public float BridgeCoreShieldMitigationFactor => IsShieldGeneratorDestroyed ? 0.0f : 0.80f;

    /// <summary>
    /// Creates the standard Air Cruiser subsystem vitals initialized to max capacity.
    /// </summary>
    public static AirCruiserSubsystemVitals CreateDefault() => new(
        ShieldGeneratorVitals: FrameVitalsState.CreateDefault(
            maxHeat: 8000.0f, criticalThreshold: 4000.0f, shellMitigationPercent: 250.0f, eMmitigationPercent: 50.0f, armorThickness: 150.0f, scanResolution: 180u),
        PortBatteryVitals: FrameVitalsState.CreateDefault(
            maxHeat: 3000.0f, criticalThreshold: 2000.0f, shellMitigationPercent: 200.0f, eMmitigationPercent: 80.0f, armorThickness: 150.0f, scanResolution: 180u),
        StarboardBatteryVitals: FrameVitalsState.CreateDefault(
            maxHeat: 3000.0f, criticalThreshold: 2000.0f, shellMitigationPercent: 200.0f, eMmitigationPercent: 80.0f, armorThickness: 150.0f, scanResolution: 180u),
        BridgeCoreVitals: FrameVitalsState.CreateDefault(
            maxHeat: 12000.0f, criticalThreshold: 15000.0f, shellMitigationPercent: 350.0f, eMmitigationPercent: 40.0f, armorThickness: 150.0f, scanResolution: 180u));

    /// <summary>
    /// Advances subsystem vitals by one deterministic tick.
    /// </summary>
    public AirCruiserSubsystemVitals StepTick(float dt) => new(
        ShieldGeneratorVitals: ShieldGeneratorVitals.StepTick(dt),
        PortBatteryVitals: PortBatteryVitals.StepTick(dt),
        StarboardBatteryVitals: StarboardBatteryVitals.StepTick(dt),
        BridgeCoreVitals: BridgeCoreVitals.StepTick(dt));
}
