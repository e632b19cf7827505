using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Balancing;

/// <summary>
/// Evaluates faction pilot demographics and territorial control to trigger dynamic balancing measures.
/// Completely pure logic, zero heap allocations.
/// </summary>
public static class UnderdogEquilibriumResolver
{
    /// <summary>
    /// Deficit threshold ratio (e.g. 0.45 means a faction is underdog if their pilot share is below 45%).
    /// </summary>
    public const float ParityThresholdRatio = 0.45f;

    /// <summary>
    /// Outpost turret shield multiplier boost.
    /// </summary>
    public const float OutpostTurretShieldBoost = 1.25f;

    /// <summary>
    /// Evaluates population stats to produce an Underdog Equilibrium State.
    /// </summary>
    public static UnderdogEquilibriumState Evaluate(int directoratePilots, int syndicatePilots)
    {
        // Negative counts are floored at zero so ratios stay within 0 to 1.
        int dirPilots = Math.Max(0, directoratePilots);
        int synPilots = Math.Max(0, syndicatePilots);
        int total = dirPilots + synPilots;

        // Avoids dividing by zero when nobody is online.
        if (total == 0)
        {
            return UnderdogEquilibriumState.Parity;
        }

        // Both ratios sum to 1, so at most one can fall below 0.45; checking the Directorate first
        // decides nothing extra.
        float dirRatio = (float)dirPilots / total;
        float synRatio = (float)synPilots / total;

        // Check for Directorate being Underdog
        if (dirRatio < ParityThresholdRatio)
        {
            return BuildUnderdogState(dirPilots, synPilots, dirRatio, synRatio, ZoneFaction.BeltaZaDirectorate, dirRatio);
        }

        // Check for Syndicate being Underdog
        if (synRatio < ParityThresholdRatio)
        {
            return BuildUnderdogState(dirPilots, synPilots, dirRatio, synRatio, ZoneFaction.SovereignSyndicate, synRatio);
        }

        // Parity / No underdog
        return new UnderdogEquilibriumState(
            dirPilots, synPilots, dirRatio, synRatio,
            ZoneFaction.Neutral,
            1.0f, 1.0f, 1.0f, 0, false);
    }

    /// <summary>
    /// The deficit scales 0 at a 45% share to 1 at 0%; a 20% share gives (0.45 - 0.2) / 0.45 ≈
    /// 0.56, so 1.2 + 0.3 × 0.56 ≈ 1.37 for war points and salvage.
    /// </summary>
    private static UnderdogEquilibriumState BuildUnderdogState(int dirPilots, int synPilots, float dirRatio, float synRatio, ZoneFaction underdogFaction, float underdogRatio)
    {
        // Calculate multiplier boost based on deficit severity
        // If way down (e.g. 10%), boost is higher (up to 1.5x war points & salvage)
        // If mildly down (e.g. 40%), boost is smaller (around 1.2x)
        float clampedDeficit = Math.Clamp((ParityThresholdRatio - underdogRatio) / ParityThresholdRatio, 0.0f, 1.0f);
        
        float warPointMult = 1.2f + (0.3f * clampedDeficit);
        float salvageMult = 1.2f + (0.3f * clampedDeficit);
        
        // Using the same scale, 0.56 gives 2 wings; an empty faction (0% share, deficit 1) gets 3.
        int escortWings = clampedDeficit switch
        {
            <= 0.33f => 1,
            <= 0.66f => 2,
            _ => 3
        };

        return new UnderdogEquilibriumState(
            dirPilots, synPilots,
            dirRatio, synRatio,
            underdogFaction,
            warPointMult,
            salvageMult,
            OutpostTurretShieldBoost,
            escortWings,
            true);
    }
}
