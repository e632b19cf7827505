/*
 * Holds a fixed list of five refinery recipes and looks them up by ID for MineralRefineryResolver.
 * Each recipe turns one raw ore into one refined item, with a chance of an extra byproduct. The
 * catalyst fields keep their default of 0, so none of the five needs a catalyst. Several outputs
 * feed other recipes: 9105 is a byproduct of recipes 1, 2 and 4 and the ore of recipe 5, while the
 * byproducts of recipes 3 and 5 are the refined outputs of recipes 1 and 2.
 */
using System;

namespace BeltaZa.PeldaTor.Core.Crafting;

/// <summary>
/// Static catalog of the Mineral Refinery smelting recipes.
/// Separate from <see cref="CraftingCatalog"/> (item crafting) — these operate
/// on raw ore and produce refined outputs.
/// </summary>
public static class MineralRefineryCatalog
{
    /// <summary>
    /// Recipe IDs 1 to 5 are used in the array below; a new recipe needs an ID not already listed,
    /// since lookup returns the first match.
    /// </summary>
    public const uint TitaniumSmeltingRecipeId          = 1;
    public const uint SilicateCrystallizationRecipeId   = 2;
    public const uint CobaltiteHeavyExtractionRecipeId  = 3;
    public const uint HyperAlloySmeltingRecipeId        = 4;
    public const uint DarkMatterCentrifugeRecipeId      = 5;

    /// <summary>
    /// Ore per refined unit rises down the list: 10/5 = 2, 12/4 = 3, 15/3 = 5, 10/4 = 2.5 and 20/1
    /// = 20. With MineralRefineryResolver, recipe 1 yields its 2 byproduct units when the roll is
    /// at most 0.25.
    /// </summary>
    private static readonly MineralRefineryRecipe[] Recipes =
    [
        // ── 1. Titanium Smelting ─────────────────────────────────────────────
        // 10 raw ore + Energy Cost 15 → 5 refined. Bonus: (25%) 2 byproduct.
        new MineralRefineryRecipe(
            RecipeId:              TitaniumSmeltingRecipeId,
            Name:                  "Titanium Smelting",
            RawOreItemId:          9103,
            RawOreQuantity:        10,
            EnergyCost:            15,
            RefinedOutputItemId:   9001,
            RefinedOutputQuantity: 5,
            BonusByproductItemId:  9105,
            BonusByproductQuantity: 2,
            BonusChance:           0.25f),

        // ── 2. Silicate Crystallization ──────────────────────────────────────
        // 12 raw ore + Energy Cost 20 → 4 refined. Bonus: (20%) 1 byproduct.
        new MineralRefineryRecipe(
            RecipeId:              SilicateCrystallizationRecipeId,
            Name:                  "Silicate Crystallization",
            RawOreItemId:          9102,
            RawOreQuantity:        12,
            EnergyCost:            20,
            RefinedOutputItemId:   9002,
            RefinedOutputQuantity: 4,
            BonusByproductItemId:  9105,
            BonusByproductQuantity: 1,
            BonusChance:           0.20f),

        // ── 3. Cobaltite Heavy Extraction ────────────────────────────────────
        // 15 raw ore + Energy Cost 35 → 3 refined. Bonus: (15%) 1 byproduct.
        new MineralRefineryRecipe(
            RecipeId:              CobaltiteHeavyExtractionRecipeId,
            Name:                  "Cobaltite Heavy Extraction",
            RawOreItemId:          9101,
            RawOreQuantity:        15,
            EnergyCost:            35,
            RefinedOutputItemId:   9003,
            RefinedOutputQuantity: 3,
            BonusByproductItemId:  9001,
            BonusByproductQuantity: 1,
            BonusChance:           0.15f),

        // ── 4. Hyper-Alloy Smelting ──────────────────────────────────────────
        // 10 raw ore + Energy Cost 25 → 4 refined. Bonus: (30%) 3 byproduct.
        new MineralRefineryRecipe(
            RecipeId:              HyperAlloySmeltingRecipeId,
            Name:                  "Hyper-Alloy Smelting",
            RawOreItemId:          9104,
            RawOreQuantity:        10,
            EnergyCost:            25,
            RefinedOutputItemId:   9004,
            RefinedOutputQuantity: 4,
            BonusByproductItemId:  9105,
            BonusByproductQuantity: 3,
            BonusChance:           0.30f),

        // ── 5. Dark Matter Centrifuge ────────────────────────────────────────
        // 20 raw ore + Energy Cost 50 → 1 refined. Bonus: (10%) 2 byproduct.
        new MineralRefineryRecipe(
            RecipeId:              DarkMatterCentrifugeRecipeId,
            Name:                  "Dark Matter Centrifuge",
            RawOreItemId:          9105,
            RawOreQuantity:        20,
            EnergyCost:            50,
            RefinedOutputItemId:   9005,
            RefinedOutputQuantity: 1,
            BonusByproductItemId:  9002,
            BonusByproductQuantity: 2,
            BonusChance:           0.10f),
    ];

    /// <summary>
    /// Scans the array in order and stops at the first matching ID. An unknown ID returns false
    /// with a default recipe whose Name is null and whose quantities are 0.
    /// </summary>
    public static bool TryGetRecipe(uint recipeId, out MineralRefineryRecipe recipe)
    {
        foreach (var r in Recipes)
        {
            if (r.RecipeId == recipeId)
            {
                recipe = r;
                return true;
            }
        }

        recipe = default;
        return false;
    }

    /// <summary>
    /// Exposes the private array as a read-only span, so callers can iterate over the entries
    /// without changing them.
    /// </summary>
    public static ReadOnlySpan<MineralRefineryRecipe> AllRecipes => Recipes;
}
