/*
 * Checks and removes the five mineral amounts of an UpgradeMaterialCost, each against its own item
 * ID from 9001 to 9005; no two fields share an ID, so no amounts are summed.
 */
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Core.Crafting;

internal static class ItemUpgradeInventoryHelper
{
    /// <summary>
    /// A quantity of zero or less skips its check, so an all-zero cost always passes.
    /// </summary>
    internal static bool HasSufficientUpgradeMinerals(InventoryBag inventory, in UpgradeMaterialCost cost)
    {
        if (cost.TitaniumOreQty > 0 && inventory.CountItem(9001) < cost.TitaniumOreQty)
            return false;

        if (cost.SilicateCrystalQty > 0 && inventory.CountItem(9002) < cost.SilicateCrystalQty)
            return false;

        if (cost.CobaltiteOreQty > 0 && inventory.CountItem(9003) < cost.CobaltiteOreQty)
            return false;

        if (cost.HyperAlloyQty > 0 && inventory.CountItem(9004) < cost.HyperAlloyQty)
            return false;

        if (cost.DarkMatterQty > 0 && inventory.CountItem(9005) < cost.DarkMatterQty)
            return false;

        return true;
    }

    /// <summary>
    /// Removal results are not checked, so the removed amounts match the cost only when
    /// HasSufficientUpgradeMinerals passed first.
    /// </summary>
    internal static void DeductUpgradeMinerals(InventoryBag inventory, in UpgradeMaterialCost cost)
    {
        if (cost.TitaniumOreQty > 0)
            inventory.TryRemoveItem(9001, cost.TitaniumOreQty);

        if (cost.SilicateCrystalQty > 0)
            inventory.TryRemoveItem(9002, cost.SilicateCrystalQty);

        if (cost.CobaltiteOreQty > 0)
            inventory.TryRemoveItem(9003, cost.CobaltiteOreQty);

        if (cost.HyperAlloyQty > 0)
            inventory.TryRemoveItem(9004, cost.HyperAlloyQty);

        if (cost.DarkMatterQty > 0)
            inventory.TryRemoveItem(9005, cost.DarkMatterQty);
    }
}
