using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Siege;

/// <summary>
/// Telemetry structure for planetary siege HUD indicators, war chest alerts, and broadcast notifications.
/// </summary>
public readonly record struct PlanetarySiegeHudTelemetry(
    PlanetaryWarOutcome Outcome,
    ZoneFaction VictoriousFaction,
    int ActiveSiegeProjectilesCount,
    string GlobalBroadcastMessage,
    uint WarChestCredits,
    bool IsVictoryDeclared)
{
    /// <summary>
    /// Default for a siege with no winner: neutral faction, empty message, no credits, no victory.
    /// </summary>
    public static readonly PlanetarySiegeHudTelemetry Contested = new(
        PlanetaryWarOutcome.ContestedSiege,
        ZoneFaction.Neutral,
        0,
        string.Empty,
        0,
        false);
}
