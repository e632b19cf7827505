using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Evaluates deterministic probability modifications for elite spawn representations.
/// </summary>
public static class EliteSpawnEvaluator
{
    public const float ShinyGoldSpawnChance = 0.08f;
    public const float SpectralVioletSpawnChance = 0.04f;
    public const float OverchargedCrimsonSpawnChance = 0.03f;

    /// <summary>
    /// Evaluates an entity spawn roll based on a PRNG stream.
    /// Returns a configured elite modifier or the standard modifier.
    /// </summary>
    public static EliteSpawnModifier EvaluateRoll(ref Xoroshiro128StarStar prng)
    {
        // Each roll consumes one value from the stream, so results stay reproducible for the same
        // seed and call order.
        float roll = prng.NextSingle();

        // The bands stack: below 0.08 gold, below 0.12 violet, below 0.15 crimson, leaving a 0.85
        // chance of standard.
        if (roll < ShinyGoldSpawnChance)
        {
            return EliteSpawnModifier.CreateShinyGold();
        }
        else if (roll < ShinyGoldSpawnChance + SpectralVioletSpawnChance)
        {
            return EliteSpawnModifier.CreateSpectralViolet();
        }
        else if (roll < ShinyGoldSpawnChance + SpectralVioletSpawnChance + OverchargedCrimsonSpawnChance)
        {
            return EliteSpawnModifier.CreateOverchargedCrimson();
        }

        return EliteSpawnModifier.CreateStandard();
    }
}
