/*
 * Supplies the constants that the kiting gates read for each hostile archetype: engagement window,
 * fire interval, chase and flank speeds, projectile lead speed and phase-switch interval.
 * ForArchetype returns one of five static presets, which are built once, and builds a generic spec
 * for any other archetype. Each preset copies its minimum range from a weapon catalog entry, so
 * MinimumRangeKeeper's disengage check and fire window follow that weapon's own minimum.
 */
namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Per-archetype AI orchestration spec. Range / cooldown / lead constants are sourced from a
/// single immutable struct.
/// </summary>
public readonly record struct MobArchetypeTuningSpec(
    MobArchetype Archetype,
    float EngagementRangeMeters,
    float PrimaryFireIntervalSeconds,
    float ChaseSpeedMetersPerSec,
    float FlankSpeedMetersPerSec,
    float ProjectileLeadSpeedMetersPerSec = 600f,
    float PhaseSwitchIntervalSeconds = 4f,
    float MinimumEngagementRangeMeters = 0f)
{
    /// <summary>
    /// <c>SwarmDrone</c> keeps its minimum range at
    /// <see cref="MobWeaponCatalog.DronePulseLaser"/>'s <c>MinRangeMeters</c>.
    /// </summary>
    public static MobArchetypeTuningSpec SwarmDroneDefault { get; } = new MobArchetypeTuningSpec(
        Archetype: MobArchetype.SwarmDrone,
        EngagementRangeMeters: 400f,
        PrimaryFireIntervalSeconds: 0.5f,
        ChaseSpeedMetersPerSec: 175f,
        FlankSpeedMetersPerSec: 120f,
        ProjectileLeadSpeedMetersPerSec: 600f,
        PhaseSwitchIntervalSeconds: 4f,
        MinimumEngagementRangeMeters: MobWeaponCatalog.DronePulseLaser.MinRangeMeters);
    /// <summary>
    /// Zero chase and flank speeds and a zero phase-switch interval describe a stationary
    /// emplacement; its fire window runs from the flak cannon's minimum range out to 800 m, with
    /// one shot per 1.2 s.
    /// </summary>
    public static MobArchetypeTuningSpec GroundFlakTurretDefault { get; } = new MobArchetypeTuningSpec(
        Archetype: MobArchetype.GroundFlakTurret,
        EngagementRangeMeters: 800f,
        PrimaryFireIntervalSeconds: 1.2f,
        ChaseSpeedMetersPerSec: 0f,
        FlankSpeedMetersPerSec: 0f,
        ProjectileLeadSpeedMetersPerSec: 600f,
        PhaseSwitchIntervalSeconds: 0f,
        MinimumEngagementRangeMeters: MobWeaponCatalog.TurretFlakCannon.MinRangeMeters);
    /// <summary>
    /// The boss has the widest engagement ceiling, 1200 m, a slow 20 m/s chase and no flank speed;
    /// TryFire resets its cooldown to 0.75 s after each shot.
    /// </summary>
    public static MobArchetypeTuningSpec AirCruiserBossDefault { get; } = new MobArchetypeTuningSpec(
        Archetype: MobArchetype.AirCruiserBoss,
        EngagementRangeMeters: 1200f,
        PrimaryFireIntervalSeconds: 0.75f,
        ChaseSpeedMetersPerSec: 20f,
        FlankSpeedMetersPerSec: 0f,
        ProjectileLeadSpeedMetersPerSec: 600f,
        PhaseSwitchIntervalSeconds: 0f,
        MinimumEngagementRangeMeters: MobWeaponCatalog.BossHeavyBarrage.MinRangeMeters);

    /// <summary>
    /// Siege tank — a smaller engagement range than the boss but larger than the NPC pilot's,
    /// with a tight flank envelope. Minimum range follows
    /// <see cref="MobWeaponCatalog.TurretFlakCannon"/>.
    /// </summary>
    public static MobArchetypeTuningSpec GroundSiegeTankDefault { get; } = new MobArchetypeTuningSpec(
        Archetype: MobArchetype.GroundSiegeTank,
        EngagementRangeMeters: 650f,
        PrimaryFireIntervalSeconds: 1.5f,
        ChaseSpeedMetersPerSec: 20f,
        FlankSpeedMetersPerSec: 10f,
        ProjectileLeadSpeedMetersPerSec: 600f,
        PhaseSwitchIntervalSeconds: 0f,
        MinimumEngagementRangeMeters: MobWeaponCatalog.TurretFlakCannon.MinRangeMeters);

    /// <summary>
    /// NPC pilot — sustained kiting with a 450m engagement ceiling; minimum range follows
    /// <see cref="MobWeaponCatalog.DronePulseLaser"/>.
    /// </summary>
    public static MobArchetypeTuningSpec NpcPilotDefault { get; } = new MobArchetypeTuningSpec(
        Archetype: MobArchetype.NpcPilot,
        EngagementRangeMeters: 450f,
        PrimaryFireIntervalSeconds: 0.4f,
        ChaseSpeedMetersPerSec: 190f,
        FlankSpeedMetersPerSec: 130f,
        ProjectileLeadSpeedMetersPerSec: 600f,
        PhaseSwitchIntervalSeconds: 3.5f,
        MinimumEngagementRangeMeters: MobWeaponCatalog.DronePulseLaser.MinRangeMeters);

    /// <summary>
    /// Known archetypes get the shared presets, and because the presets are record structs, callers
    /// receive copies and cannot change them.
    /// </summary>
    public static MobArchetypeTuningSpec ForArchetype(MobArchetype archetype)
    {
        // The fallback leaves MinimumEngagementRangeMeters at its default of 0, so ShouldDisengage
        // never triggers and TryFire accepts any distance from 0 to 400 m; for example, at 10 m
        // with a cooldown of 0 it fires and resets the cooldown to 1.0 s.
        return archetype switch
        {
            MobArchetype.SwarmDrone => SwarmDroneDefault,
            MobArchetype.GroundFlakTurret => GroundFlakTurretDefault,
            MobArchetype.AirCruiserBoss => AirCruiserBossDefault,
            MobArchetype.GroundSiegeTank => GroundSiegeTankDefault,
            MobArchetype.NpcPilot => NpcPilotDefault,
            _ => new MobArchetypeTuningSpec(
                archetype,
                EngagementRangeMeters: 400f,
                PrimaryFireIntervalSeconds: 1.0f,
                ChaseSpeedMetersPerSec: 50f,
                FlankSpeedMetersPerSec: 50f,
                ProjectileLeadSpeedMetersPerSec: 600f,
                PhaseSwitchIntervalSeconds: 4f),
        };
    }
}
