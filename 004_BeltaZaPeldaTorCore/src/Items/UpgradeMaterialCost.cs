namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Represents a structural data holder defining the tiered resource requirements needed to perform a technical upgrade step.
/// Optimized for zero-allocation, thread-safe hot-path execution inside game tick loops.
/// </summary>
/// <param name="TitaniumOreQty">Required quantity of common metal ores.</param>
/// <param name="SilicateCrystalQty">Required quantity of common silicate resources.</param>
/// <param name="CobaltiteOreQty">Required quantity of mid-tier rare mineral ores.</param>
/// <param name="HyperAlloyQty">Required quantity of advanced refined alloy materials.</param>
/// <param name="DarkMatterQty">Required quantity of exotic, high-tier anomaly materials.</param>
public readonly record struct UpgradeMaterialCost(
    int TitaniumOreQty = 0,
    int SilicateCrystalQty = 0,
    int CobaltiteOreQty = 0,
    int HyperAlloyQty = 0,
    int DarkMatterQty = 0)
{
    /// <summary>
    /// Gets the global zero-allocation empty cost instance singleton instance.
    /// Guarantees zero heap allocations when returning non-upgradable placeholder states.
    /// </summary>
    public static UpgradeMaterialCost Zero { get; } = new(0, 0, 0, 0, 0);

    /// <summary>
    /// Gets a value indicating whether this cost block specifies zero material requirements.
    /// Fast inline utility code used extensively inside upgrade execution guards.
    /// </summary>
    public bool IsEmpty => TitaniumOreQty == 0 && SilicateCrystalQty == 0 &&
                           CobaltiteOreQty == 0 && HyperAlloyQty == 0 && DarkMatterQty == 0;
}
