using System.Diagnostics.CodeAnalysis;

namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Generates an item stat roll quality multiplier between 0.95x and 1.25x,
/// determined deterministically from a random seed and its item rarity tier.
/// </summary>
public static class ItemStatRollGenerator
{
    /// <summary>
    /// Computes the stat roll quality multiplier for a given seed and rarity tier.
    /// </summary>
    public static float ComputeStatRollMultiplier(uint seed, ItemRarity rarity)
    {
        // Deterministic quality roll from seed using xorshift bit-mixing
        uint hash = seed;
        // The shift amounts 13, 17, 5 must stay in this order for the output to match earlier
        // rolls of the same seed; a seed of 0 stays 0 and gives the range minimum.
        hash ^= hash << 13;
        hash ^= hash >> 17;
        hash ^= hash << 5;

        // Normalize to 0.0 - 1.0 range
        float normalized = (hash & 0xFFFFFF) / (float)0x1000000;

        // Unknown rarities collapse to a flat 1.0 multiplier instead of failing.
        var (min, max) = rarity switch
        {
            ItemRarity.Standard => (0.95f, 1.05f),
            ItemRarity.Advanced => (0.98f, 1.08f),
            ItemRarity.Rare => (1.02f, 1.12f),
            ItemRarity.Heroic => (1.06f, 1.18f),
            ItemRarity.Legendary => (1.10f, 1.25f),
            _ => (1.0f, 1.0f),
        };

        // Only the low 24 bits are used, so normalized lies in [0, 1) and the result never reaches
        // max; for Rare, normalized 0.5 gives 1.02 + 0.5 * 0.10 = 1.07.
        return min + (normalized * (max - min));
    }
}
