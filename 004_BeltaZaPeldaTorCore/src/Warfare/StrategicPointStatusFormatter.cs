/*
 * Maps a skirmish state, the controlling and victorious factions, and an emitter count to one of a
 * fixed set of preset strings, so the same inputs always return the same text and no string is
 * built per call.
 */
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare;

/// <summary>
/// Generates concise, deterministic status strings representing the current Skirmish state.
/// </summary>
public static class StrategicPointStatusFormatter
{
    /// <summary>
    /// Indexed directly by the active emitter count, so the entry at position n reads n of 4
    /// emitters.
    /// </summary>
    private static readonly string[] ActiveEmitterStatusStrings = new string[]
    {
        "SHIELD ACTIVE [0/4 EMITTERS]",
        "SHIELD ACTIVE [1/4 EMITTERS]",
        "SHIELD ACTIVE [2/4 EMITTERS]",
        "SHIELD ACTIVE [3/4 EMITTERS]",
        "SHIELD ACTIVE [4/4 EMITTERS]"
    };

    private const string BreachedStatusString = "WARNING: SHIELD BREACHED // CORE VULNERABLE";
    private const string StandbyStatusString = "SECTOR 42 REACTOR CORE // STANDBY";
    private const string CapturedDirectorateString = "TERRITORY CAPTURED // BeltaZaDirectorate SOVEREIGNTY";
    private const string CapturedSyndicateString = "TERRITORY CAPTURED // FrontierSyndicate SOVEREIGNTY";
    private const string DefendedDirectorateString = "DEFENSE SUCCESSFUL // BeltaZaDirectorate HOLDS SECTOR";
    private const string DefendedSyndicateString = "DEFENSE SUCCESSFUL // FrontierSyndicate HOLDS SECTOR";

    /// <summary>
    /// The switch clamps activeEmitters to 0..4, so a value such as -1 or 7 still lands on the
    /// first or last entry instead of going out of range.
    /// </summary>
    public static string FormatStatusMessage(StrategicPointStateKind state, ZoneFaction controllingFaction, ZoneFaction victoriousFaction, int activeEmitters)
    {
        // Captured reads the victorious faction while Defended reads the controlling faction; any
        // faction other than BeltaZaDirectorate gets the syndicate string, and every state without
        // its own arm, such as Dormant, gets the standby string.
        return state switch
        {
            StrategicPointStateKind.ShieldActive => ActiveEmitterStatusStrings[Math.Clamp(activeEmitters, 0, 4)],
            StrategicPointStateKind.ShieldBreached => BreachedStatusString,
            StrategicPointStateKind.Captured => victoriousFaction == ZoneFaction.BeltaZaDirectorate ? CapturedDirectorateString : CapturedSyndicateString,
            StrategicPointStateKind.Defended => controllingFaction == ZoneFaction.BeltaZaDirectorate ? DefendedDirectorateString : DefendedSyndicateString,
            _ => StandbyStatusString
        };
    }
}
