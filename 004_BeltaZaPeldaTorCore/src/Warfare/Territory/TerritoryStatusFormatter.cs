/*
 * Picks one of four fixed banner strings from the two factions' zone counts.
 */
namespace BeltaZa.PeldaTor.Core.Warfare.Territory;

/// <summary>
/// Converts macro-warfare territorial matrix telemetry into broadcast strings and UI status banners.
/// </summary>
public static class TerritoryStatusFormatter
{
    private const string DirectorateDominated = "DIRECTORATE STRATEGIC SUPERIORITY // FRONTLINES ADVANCING";
    private const string SyndicateDominated = "SYNDICATE INSURGENCY EXPANDING // SECTOR CORRIDORS BREACHED";
    private const string ContestedFrontline = "GLOBAL CONFLICT IN BALANCE // HEAVY WARFARE ON BORDERS";
    private const string ParityStalemate = "TACTICAL STALEMATE // DISPATCH OUTPOST SUPPLY CONVOYS";

    public static string FormatGlobalConflictStatus(int directorateZones, int syndicateZones)
    {
        // A side must lead by two or more zones to be called dominant. Equal counts give the
        // stalemate text, and a one-zone lead, such as 4 against 3, gives ContestedFrontline.
        if (directorateZones > syndicateZones + 1) return DirectorateDominated;
        if (syndicateZones > directorateZones + 1) return SyndicateDominated;
        if (directorateZones == syndicateZones) return ParityStalemate;
        return ContestedFrontline;
    }
}
