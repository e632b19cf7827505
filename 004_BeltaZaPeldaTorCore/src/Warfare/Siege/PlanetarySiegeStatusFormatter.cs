namespace BeltaZa.PeldaTor.Core.Warfare.Siege;

/// <summary>
/// Deterministic static formatter for planetary siege victory/defeat broadcast messages.
/// </summary>
public static class PlanetarySiegeStatusFormatter
{
    private const string DirectorateWinBroadcast = "PLANETARY SOVEREIGNTY CLAIMED // DIRECTORATE SUPREMACY ESTABLISHED";
    private const string SyndicateWinBroadcast = "PLANETARY SECTOR LIBERATED // SYNDICATE FLAGSHIP ANNIHILATED ALL OPPOSITION";
    private const string ActiveSiegeBroadcast = "HEAVY SIEGE ARTILLERY & ORBITAL STRIKES ACTIVE // BREACH MOTHERSHIP TRENCHES";

    /// <summary>
    /// Formats live planetary war telemetry broadcast message string (zero-heap generation flow).
    /// </summary>
    public static string FormatBroadcastMessage(PlanetaryWarOutcome outcome)
    {
        // Any outcome other than the two victories, including ContestedSiege, falls back to the
        // active-siege text.
        return outcome switch
        {
            PlanetaryWarOutcome.DirectorateVictory => DirectorateWinBroadcast,
            PlanetaryWarOutcome.SyndicateVictory => SyndicateWinBroadcast,
            _ => ActiveSiegeBroadcast,
        };
    }
}
