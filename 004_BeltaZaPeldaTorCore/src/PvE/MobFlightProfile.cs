namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Mathematical configuration blueprint defining an entity's kinematic flight capabilities.
/// All speed values are expressed in physical meters-per-second (m/s) to enforce scalar consistency.
/// </summary>
public readonly record struct MobFlightProfile(
    MobArchetype Archetype,
    float CruiseSpeedMps,
    float MaxSpeedMps,
    float LinearAccelerationMps2,
    float LinearDecelerationMps2,
    float MaxTurnRateRadPerSec,
    float AngularAccelerationRadPerSec2,
    float CollisionRadiusMeters,
    float CollisionMassKg)
{
    /// <summary>
    /// Default agile swarm profile. High acceleration (80 m/s²), fast peak speed (175 m/s),
    /// and a responsive turn rate (2.4 rad/s / ~137 deg/s).
    /// </summary>
    public static MobFlightProfile SwarmDroneDefault => new(
        Archetype: MobArchetype.SwarmDrone,
        CruiseSpeedMps: 130f,
        MaxSpeedMps: 175f,
        LinearAccelerationMps2: 80f,
        LinearDecelerationMps2: 110f,
        MaxTurnRateRadPerSec: 2.4f,
        AngularAccelerationRadPerSec2: 14f,
        CollisionRadiusMeters: 3.5f,
        CollisionMassKg: 1200f);

    /// <summary>
    /// Default slow heavy siege boss profile. Low acceleration (10 m/s²), max speed (30 m/s),
    /// and massive collision mass (250,000 kg) for physical impact.
    /// </summary>
    public static MobFlightProfile AirCruiserBossDefault => new(
        Archetype: MobArchetype.AirCruiserBoss,
        CruiseSpeedMps: 20f,
        MaxSpeedMps: 30f,
        LinearAccelerationMps2: 10f,
        LinearDecelerationMps2: 18f,
        MaxTurnRateRadPerSec: 0.35f,
        AngularAccelerationRadPerSec2: 1.5f,
        CollisionRadiusMeters: 45f,
        CollisionMassKg: 250000f);

    /// <summary>
    /// Default ground flak turret profile. Stationary entity with no translational movement capabilities.
    /// </summary>
    public static MobFlightProfile GroundFlakTurretDefault => new(
        Archetype: MobArchetype.GroundFlakTurret,
        CruiseSpeedMps: 0f,
        MaxSpeedMps: 0f,
        LinearAccelerationMps2: 0f,
        LinearDecelerationMps2: 0f,
        MaxTurnRateRadPerSec: 1.8f,
        AngularAccelerationRadPerSec2: 10f,
        CollisionRadiusMeters: 5f,
        CollisionMassKg: 50000f);

    /// <summary>
    /// Default heavy tank profile. Extremely slow limited mobility chassis movement (12 m/s² acceleration, 30 m/s top speed).
    /// </summary>
    public static MobFlightProfile GroundSiegeTankDefault => new(
        Archetype: MobArchetype.GroundSiegeTank,
        CruiseSpeedMps: 20f,
        MaxSpeedMps: 30f,
        LinearAccelerationMps2: 12f,
        LinearDecelerationMps2: 20f,
        MaxTurnRateRadPerSec: 1.2f,
        AngularAccelerationRadPerSec2: 8f,
        CollisionRadiusMeters: 5.5f,
        CollisionMassKg: 42000f);

    /// <summary>
    /// Default high-tier pilot profile. Slightly faster and more agile than standard swarm drones.
    /// </summary>
    public static MobFlightProfile NpcPilotDefault => new(
        Archetype: MobArchetype.NpcPilot,
        CruiseSpeedMps: 150f,
        MaxSpeedMps: 210f,
        LinearAccelerationMps2: 85f,
        LinearDecelerationMps2: 115f,
        MaxTurnRateRadPerSec: 2.6f,
        AngularAccelerationRadPerSec2: 16f,
        CollisionRadiusMeters: 3.8f,
        CollisionMassKg: 1350f);

    /// <summary>
    /// Resolves the default baseline flight blueprint matching the specified unit classification.
    /// </summary>
    public static MobFlightProfile ForArchetype(MobArchetype archetype)
    {
        // Any archetype without its own arm, including values outside the enum, falls back to the
        // swarm drone profile rather than throwing. A new archetype must be added here or it
        // silently flies like a drone. Each property builds a new struct per call, so callers can
        // use `with` on the result without touching a shared default.
        return archetype switch
        {
            MobArchetype.SwarmDrone => SwarmDroneDefault,
            MobArchetype.AirCruiserBoss => AirCruiserBossDefault,
            MobArchetype.GroundFlakTurret => GroundFlakTurretDefault,
            MobArchetype.GroundSiegeTank => GroundSiegeTankDefault,
            MobArchetype.NpcPilot => NpcPilotDefault,
            _ => SwarmDroneDefault
        };
    }
}
