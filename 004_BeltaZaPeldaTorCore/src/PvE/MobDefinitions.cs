namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Categorization of hostile, server-side PvE controlled mob entities.
/// </summary>
public enum MobArchetype
{
    /// <summary>
    /// None is the default value, so an uninitialized field reads as no archetype.
    /// </summary>
    None,
    SwarmDrone,
    GroundFlakTurret,
    AirCruiserBoss,
    GroundSiegeTank,
    NpcPilot,
    Lancer,
    StealthSentry
}

/// <summary>
/// Movement controller behaviours used by mob navigation logic.
/// </summary>
public enum MobAiBehaviorKind
{
    /// <summary>
    /// None is the default value, meaning no behavior assigned.
    /// </summary>
    None,
    PatrolOrbit,
    DogfightFlank,
    StrafeRun,
    TurretTrackAndFire,
    CapitalBarrage,
    Disengage,
    AirspaceBackpedal,
    StopAndPopFire
}

/// <summary>
/// Color visual overlay classification of elite status variants.
/// </summary>
public enum EliteModifierKind
{
    /// <summary>
    /// None is the default value, meaning not elite.
    /// </summary>
    None,
    ShinyGold,
    SpectralViolet,
    OverchargedCrimson,
    Lethal,
    Chaos,
    BossRaid
}
