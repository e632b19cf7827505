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
            maxShield: 8000.0f, maxHull: 4000.0f, defense: 250.0f, evasion: 50.0f, rechargeRate: 150.0f, delayTicks: 180u),
        PortBatteryVitals: FrameVitalsState.CreateDefault(
            maxShield: 3000.0f, maxHull: 2000.0f, defense: 200.0f, evasion: 80.0f, rechargeRate: 150.0f, delayTicks: 180u),
        StarboardBatteryVitals: FrameVitalsState.CreateDefault(
            maxShield: 3000.0f, maxHull: 2000.0f, defense: 200.0f, evasion: 80.0f, rechargeRate: 150.0f, delayTicks: 180u),
        BridgeCoreVitals: FrameVitalsState.CreateDefault(
            maxShield: 12000.0f, maxHull: 15000.0f, defense: 350.0f, evasion: 40.0f, rechargeRate: 150.0f, delayTicks: 180u));

    /// <summary>
    /// Advances subsystem vitals by one deterministic tick.
    /// </summary>
    public AirCruiserSubsystemVitals StepTick(float dt) => new(
        ShieldGeneratorVitals: ShieldGeneratorVitals.StepTick(dt),
        PortBatteryVitals: PortBatteryVitals.StepTick(dt),
        StarboardBatteryVitals: StarboardBatteryVitals.StepTick(dt),
        BridgeCoreVitals: BridgeCoreVitals.StepTick(dt));
}
