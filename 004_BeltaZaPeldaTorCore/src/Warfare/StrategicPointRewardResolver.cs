/*
 * Picks one of the preset reward bundles from a battle's end state and from whether the player's
 * faction matches the victor.
 */
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare;

public static class StrategicPointRewardResolver
{
    /// <summary>
    /// Example: Captured with the player's faction equal to the victor gives MajorVictory, while
    /// Captured with a different victor gives ValiantEffort.
    /// </summary>
    public static StrategicPointRewardBundle CalculateRewards(
        StrategicPointStateKind state,
        ZoneFaction playerFaction,
        ZoneFaction victoriousFaction)
    {
        // Only a finished battle, Defended or Captured, pays out; every other state gets nothing.
        if (state is not (StrategicPointStateKind.Defended or StrategicPointStateKind.Captured))
        {
            return StrategicPointRewardBundle.None;
        }

        if (playerFaction == victoriousFaction)
        {
            // Only Defended or Captured can reach this point, so any state that is not Captured is
            // Defended.
            return state == StrategicPointStateKind.Captured
                ? StrategicPointRewardBundle.MajorVictory
                : StrategicPointRewardBundle.SuccessfulDefense;
        }

        // Any faction that is not the victor, Neutral included, gets this smaller bundle.
        return StrategicPointRewardBundle.ValiantEffort;
    }
}
