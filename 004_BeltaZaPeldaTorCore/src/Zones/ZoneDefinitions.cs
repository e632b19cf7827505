namespace BeltaZa.PeldaTor.Core.Zones;

/// <summary>
/// Position of a craft relative to the airspace boundary.
/// </summary>
public enum AirspaceBoundaryState
{
    /// <summary>
    /// Safe is the default value.
    /// </summary>
    Safe,
    Warning,
    Violation
}

/// <summary>
/// Phase of a warp gate transit.
/// </summary>
public enum WarpTransitionPhase
{
    /// <summary>
    /// None is the default value, meaning no transit.
    /// </summary>
    None,
    Charging,
    Transitioning,
    GraceCloaked
}

/// <summary>
/// Environment type of a zone.
/// </summary>
public enum ZoneBiome
{
    /// <summary>
    /// TemperateRunway is the default value.
    /// </summary>
    TemperateRunway,
    BedrockCanyon,
    AsteroidBelt,
    OrbitalStation,
    VolcanicFoundry,
    GlacialHollows,
    SpaceportHub
}

/// <summary>
/// Faction controlling a zone.
/// </summary>
public enum ZoneFaction
{
    /// <summary>
    /// Neutral is the default value.
    /// </summary>
    Neutral,
    BeltaZaDirectorate,
    SovereignSyndicate,
    Contested,
    Alliance,
    Astra,
    Zaibatsu,
    Rustworks,
    Horde,
    Heritage,
    ConcordiumReach,
    TaoCommand,
    DropZoneVSecurity,
    MoorkroftIndustrial
}
