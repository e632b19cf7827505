/*
 * Checks and removes the mineral and event-token amounts a CraftingRecipe requires from an
 * InventoryBag. HasRequiredMaterials only reads counts and changes nothing. DeductMaterials then
 * removes the same amounts in two steps, base fields first and advanced fields second. Several
 * pairs of fields map to the same item ID, so the check adds each pair before comparing, and the
 * two deduction steps together take the summed amount from that stack.
 */
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Core.Crafting;

internal static class FactoryCraftingInventoryHelper
{
    /// <summary>
    /// Each field is checked against its own item ID. Fields that share an ID (9002, 9003, 9004)
    /// are checked against their sum, since both amounts are deducted from the same stack.
    /// </summary>
    internal static bool HasRequiredMaterials(in CraftingRecipe recipe, InventoryBag inventory)
    {
        // Check Raw/Titanium
        if (recipe.RequiredTitaniumOre > 0 && inventory.CountItem(9001) < recipe.RequiredTitaniumOre)
            return false;
        if (recipe.RequiredHyperAlloy > 0 && inventory.CountItem(9002) < recipe.RequiredHyperAlloy)
            return false;
        if (recipe.RequiredMicrochips > 0 && inventory.CountItem(9003) < recipe.RequiredMicrochips)
            return false;
        if (recipe.RequiredEnergyCores > 0 && inventory.CountItem(9004) < recipe.RequiredEnergyCores)
            return false;

        // Check Advanced minerals
        if (recipe.RequiredSilicateCrystal > 0 && inventory.CountItem(9002) < recipe.RequiredSilicateCrystal + (recipe.RequiredHyperAlloy > 0 ? recipe.RequiredHyperAlloy : 0))
            return false;
        // Example: RequiredMicrochips 4 and RequiredCobaltiteOre 6 both draw on 9003, so 10 must
        // be held; a stack of 9 passes the earlier check against 4 but fails here.
        if (recipe.RequiredCobaltiteOre > 0 && inventory.CountItem(9003) < recipe.RequiredCobaltiteOre + (recipe.RequiredMicrochips > 0 ? recipe.RequiredMicrochips : 0))
            return false;
        if (recipe.RequiredHyperAlloyScrap > 0 && inventory.CountItem(9004) < recipe.RequiredHyperAlloyScrap + (recipe.RequiredEnergyCores > 0 ? recipe.RequiredEnergyCores : 0))
            return false;
        if (recipe.RequiredDarkMatterResidue > 0 && inventory.CountItem(9005) < recipe.RequiredDarkMatterResidue)
            return false;

        // Check Event Tokens
        if (recipe.RequiredEventTokens > 0 && recipe.EventTokenItemId != 0)
        {
            // The token check applies only when both the amount and the ID are non-zero; an ID of
            // 0 means the recipe asks for no tokens, whatever the amount.
            if (inventory.CountItem(recipe.EventTokenItemId) < recipe.RequiredEventTokens)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Does not test the inventory and ignores the result of each removal, so the amounts taken
    /// match the ones HasRequiredMaterials verified only when that check passed first.
    /// </summary>
    internal static void DeductMaterials(in CraftingRecipe recipe, InventoryBag inventory)
    {
        DeductBaseMaterials(in recipe, inventory);
        DeductAdvancedMinerals(in recipe, inventory);
    }

    private static void DeductBaseMaterials(in CraftingRecipe recipe, InventoryBag inventory)
    {
        if (recipe.RequiredTitaniumOre > 0)
        {
            inventory.TryRemoveItem(9001, recipe.RequiredTitaniumOre);
        }

        if (recipe.RequiredHyperAlloy > 0)
        {
            inventory.TryRemoveItem(9002, recipe.RequiredHyperAlloy);
        }

        if (recipe.RequiredMicrochips > 0)
        {
            inventory.TryRemoveItem(9003, recipe.RequiredMicrochips);
        }

        if (recipe.RequiredEnergyCores > 0)
        {
            inventory.TryRemoveItem(9004, recipe.RequiredEnergyCores);
        }
    }

    /// <summary>
    /// Takes the second share from IDs 9002–9004 after DeductBaseMaterials took the first. It also
    /// removes 9005 and any event tokens, using the same zero-ID rule as the check.
    /// </summary>
    private static void DeductAdvancedMinerals(in CraftingRecipe recipe, InventoryBag inventory)
    {
        if (recipe.RequiredSilicateCrystal > 0)
        {
            inventory.TryRemoveItem(9002, recipe.RequiredSilicateCrystal);
        }

        if (recipe.RequiredCobaltiteOre > 0)
        {
            inventory.TryRemoveItem(9003, recipe.RequiredCobaltiteOre);
        }

        if (recipe.RequiredHyperAlloyScrap > 0)
        {
            inventory.TryRemoveItem(9004, recipe.RequiredHyperAlloyScrap);
        }

        if (recipe.RequiredDarkMatterResidue > 0)
        {
            inventory.TryRemoveItem(9005, recipe.RequiredDarkMatterResidue);
        }

        if (recipe.RequiredEventTokens > 0 && recipe.EventTokenItemId != 0)
        {
            inventory.TryRemoveItem(recipe.EventTokenItemId, recipe.RequiredEventTokens);
        }
    }
}
