using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Siege;

/// <summary>
/// Immutable historical world victory war chest reward data structure.
/// Contains victorious faction, final outcome, War Chest Credits, and Rare Mineral Alloy yield.
/// </summary>
/// <param name="VictoriousFaction">Faction that successfully claimed planetary sovereignty.</param>
/// <param name="Outcome">Evaluated planetary war outcome enum.</param>
/// <param name="WarChestCredits">Historical war chest credits added to vault.</param>
/// <param name="RareMineralAlloyYield">Rare Mineral Alloy extraction yield.</param>
/// <param name="NationalPrestigeMarks">National War prestige marks stipend.</param>
/// <param name="ZoneSovereigntyClaimed">Whether planetary zone sovereignty flag flipped to victorious faction.</param>
public readonly record struct PlanetaryVictoryWarChest(
    ZoneFaction VictoriousFaction,
    PlanetaryWarOutcome Outcome,
    uint WarChestCredits,
    uint RareMineralAlloyYield,
    uint NationalPrestigeMarks,
    bool ZoneSovereigntyClaimed)
{
    /// <summary>
    /// Empty initial war chest state during active planetary siege contest.
    /// </summary>
    public static readonly PlanetaryVictoryWarChest Empty = new(
        ZoneFaction.Neutral,
        PlanetaryWarOutcome.ContestedSiege,
        0u,
        0u,
        0u,
        false);
}
