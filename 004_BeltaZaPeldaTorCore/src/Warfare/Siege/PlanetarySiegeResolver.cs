/*
 * Turns the phases of the two factions' motherships into a campaign outcome, then turns that
 * outcome into a war chest for the winner. EvaluateOutcome's result is meant as the input to
 * ResolveWarChest. The two methods share only the reward constants and keep no state.
 */
using BeltaZa.PeldaTor.Core.Zones;
using BeltaZa.PeldaTor.Core.Warfare.CapitalShips;

namespace BeltaZa.PeldaTor.Core.Warfare.Siege;

/// <summary>
/// Authoritative planetary siege resolver managing decisive campaign outcomes and victory reward dispatches.
/// </summary>
public static class PlanetarySiegeResolver
{
    /// <summary>
    /// Both factions receive the same fixed credits, alloy and prestige marks. Only the faction
    /// field of the chest differs.
    /// </summary>
    private const uint VictoryCredits = 150000u;
    private const uint VictoryAlloy = 250u;
    private const uint VictoryPrestigeMarks = 50u;

    public static PlanetaryWarOutcome EvaluateOutcome(
        MothershipPhaseKind directorateMothershipPhase,
        MothershipPhaseKind syndicateMothershipPhase)
    {
        if (syndicateMothershipPhase == MothershipPhaseKind.Destroyed &&
            directorateMothershipPhase != MothershipPhaseKind.Destroyed)
        {
            return PlanetaryWarOutcome.DirectorateVictory;
        }

        if (directorateMothershipPhase == MothershipPhaseKind.Destroyed &&
            syndicateMothershipPhase != MothershipPhaseKind.Destroyed)
        {
            return PlanetaryWarOutcome.SyndicateVictory;
        }

        // Reached when both motherships are Destroyed or neither is, so a mutual kill never
        // declares a winner.
        return PlanetaryWarOutcome.ContestedSiege;
    }

    public static PlanetaryVictoryWarChest ResolveWarChest(PlanetaryWarOutcome outcome)
    {
        if (outcome == PlanetaryWarOutcome.DirectorateVictory)
        {
            return new PlanetaryVictoryWarChest(
                ZoneFaction.BeltaZaDirectorate,
                outcome,
                VictoryCredits,
                VictoryAlloy,
                VictoryPrestigeMarks,
                true);
        }

        if (outcome == PlanetaryWarOutcome.SyndicateVictory)
        {
            return new PlanetaryVictoryWarChest(
                ZoneFaction.SovereignSyndicate,
                outcome,
                VictoryCredits,
                VictoryAlloy,
                VictoryPrestigeMarks,
                true);
        }

        // Any other outcome, including ContestedSiege, yields the shared Empty chest.
        return PlanetaryVictoryWarChest.Empty;
    }
}
