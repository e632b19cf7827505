using System;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Core.Crafting;

/// <summary>
/// Stateless resolver for mineral refinery (smelting) recipes.
/// Operates on raw ore inputs and produces refined bars/minerals + optional byproduct.
/// </summary>
public static class MineralRefineryResolver
{
    /// <summary>
    /// Checks whether <paramref name="inventory"/> holds enough raw ore and catalyst
    /// to pay for <paramref name="recipe"/>.
    /// </summary>
    public static bool CanRefine(in MineralRefineryRecipe recipe, InventoryBag inventory)
    {
        // CatalystItemId > 0 behaves the same as != 0 because the ID is unsigned.
        ArgumentNullException.ThrowIfNull(inventory);

        // A zero or negative ore quantity skips the check, so such a recipe needs no ore.
        if (recipe.RawOreQuantity > 0 &&
            inventory.CountItem(recipe.RawOreItemId) < recipe.RawOreQuantity)
            return false;

        if (recipe.CatalystQuantity > 0 && recipe.CatalystItemId > 0 &&
            inventory.CountItem(recipe.CatalystItemId) < recipe.CatalystQuantity)
            return false;

        return true;
    }

    /// <summary>
    /// Attempts to execute <paramref name="recipe"/> using the supplied raw ore inventory.
    /// Returns <see langword="false"/> when the inventory cannot pay for the recipe or hold its output.
    /// </summary>
    /// <param name="rollChance0To1">
    /// Pre-rolled value in <c>[0, 1)</c> compared against the bonus chance.
    /// </param>
    public static bool TryRefine(
        in MineralRefineryRecipe recipe,
        InventoryBag inventory,
        float rollChance0To1,
        out int refinedCount,
        out int byproductCount)
    {
        refinedCount = 0;
        byproductCount = 0;

        // Inputs are checked before anything is removed, so a false return never changes the
        // inventory.
        if (!CanRefine(in recipe, inventory))
            return false;

        // The slots are copied first, so an output that finds no room puts the inputs back.
        InventorySlot[] before = inventory.Slots.ToArray();

        // Consume raw ore
        if (recipe.RawOreQuantity > 0)
        {
            // Inputs are consumed before outputs are added. If an output is missing from
            // CommodityCatalog, the ore is still spent and the reported count stays 0.
            inventory.TryRemoveItem(recipe.RawOreItemId, recipe.RawOreQuantity);
        }

        // Consume catalyst
        if (recipe.CatalystQuantity > 0 && recipe.CatalystItemId != 0)
        {
            inventory.TryRemoveItem(recipe.CatalystItemId, recipe.CatalystQuantity);
        }

        // Produce refined output
        if (recipe.RefinedOutputQuantity > 0 && CommodityCatalog.TryGetCommodity(recipe.RefinedOutputItemId, out var outputItem))
        {
            if (!inventory.TryAddItem(outputItem, recipe.RefinedOutputQuantity, out _))
            {
                inventory.RestoreSlots(before);
                return false;
            }
            refinedCount = recipe.RefinedOutputQuantity;
        }

        // Roll bonus byproduct
        if (recipe.BonusByproductQuantity > 0 && recipe.BonusChance > 0f &&
            rollChance0To1 <= recipe.BonusChance)
        {
            // Uses <=, so with BonusChance 0.25 a roll of exactly 0.25 still gives the bonus. A
            // zero chance is excluded before this point.
            if (CommodityCatalog.TryGetCommodity(recipe.BonusByproductItemId, out var bonusItem))
            {
                inventory.TryAddItem(bonusItem, recipe.BonusByproductQuantity, out int unplacedByproduct);
                byproductCount = recipe.BonusByproductQuantity - unplacedByproduct;
            }
        }

        // Returns true once inputs are paid, even if no output was produced.
        return true;
    }
}
