namespace BeltaZa.PeldaTor.Core.Crafting;

/// <summary>
/// A rule set describing inputs, outputs, and optional byproduct for raw mineral refining.
/// Separate from <see cref="CraftingRecipe"/> — designed for smelting raw ore into bars/minerals.
/// </summary>
/// <param name="RecipeId">Unique server-assigned recipe identifier.</param>
/// <param name="Name">Display name shown in the UI.</param>
/// <param name="RawOreItemId">The item ID of the raw ore to consume.</param>
/// <param name="RawOreQuantity">How many raw ore units are required.</param>
/// <param name="EnergyCost">Energy units required to process this recipe.</param>
/// <param name="RefinedOutputItemId">The item ID of the refined output to produce.</param>
/// <param name="RefinedOutputQuantity">How many refined output units are created.</param>
/// <param name="BonusByproductItemId">The item ID of the bonus byproduct.</param>
/// <param name="BonusByproductQuantity">How many byproduct units are created if the roll succeeds.</param>
/// <param name="BonusChance">Probability (0.0–1.0) of producing the bonus byproduct.</param>
/// <param name="CatalystItemId">Optional catalyst item consumed alongside ore (0 = none).</param>
/// <param name="CatalystQuantity">How many catalyst units are consumed.</param>
public readonly record struct MineralRefineryRecipe(
    uint RecipeId,
    string Name,
    uint RawOreItemId,
    int RawOreQuantity,
    int EnergyCost,
    uint RefinedOutputItemId,
    int RefinedOutputQuantity,
    uint BonusByproductItemId,
    int BonusByproductQuantity,
    float BonusChance,
    uint CatalystItemId = 0,
    int CatalystQuantity = 0);
