/*
 * Performs the placement step of vault transfers once AccountWarehouseVault has checked tab
 * indices, locks and source quantity. Each method adds to the destination bag first and only then
 * deducts from the source slot, taking only what was actually placed. Methods ending in Any let
 * the destination bag choose slots, and the Specific ones target a single slot index.
 */
namespace BeltaZa.PeldaTor.Core.Inventory;

internal static class WarehouseTransferResolver
{
    public static WarehouseTransferResult DepositAny(InventoryBag playerBag, int bagSlotIndex, InventorySlot srcSlot, WarehouseTab targetTab, int quantity)
    {
        // A leftover in remainingUnplaced counts as failure even when the call itself returned
        // true.
        if (!targetTab.Bag.TryAddItem(srcSlot.Item, quantity, out int remainingUnplaced) || remainingUnplaced > 0)
        {
            // On a partial fit the units that did land are still deducted from the source, yet the
            // caller gets DestinationFull. Example: depositing 10 with room for 6 moves 6 and
            // leaves 4 in the player's bag.
            int quantityPlaced = quantity - remainingUnplaced;
            if (quantityPlaced > 0)
                playerBag.TryDeductFromSlot(bagSlotIndex, quantityPlaced);

            return WarehouseTransferResult.DestinationFull;
        }

        // Deduction comes only after a full placement, so a failed add takes nothing from the
        // player.
        playerBag.TryDeductFromSlot(bagSlotIndex, quantity);
        return WarehouseTransferResult.Success;
    }

    public static WarehouseTransferResult DepositSpecific(InventoryBag playerBag, int bagSlotIndex, InventorySlot srcSlot, WarehouseTab targetTab, int targetSlotIndex, int quantity)
    {
        // The unsigned cast rejects negative indices and indices at or past Capacity in a single
        // comparison.
        if ((uint)targetSlotIndex >= (uint)targetTab.Bag.Capacity)
            return WarehouseTransferResult.InvalidIndex;

        // When TryPlaceInSlot reports failure nothing is deducted, unlike the partial handling in
        // DepositAny.
        if (!targetTab.Bag.TryPlaceInSlot(targetSlotIndex, srcSlot.Item, quantity))
            return WarehouseTransferResult.DestinationFull;

        playerBag.TryDeductFromSlot(bagSlotIndex, quantity);
        return WarehouseTransferResult.Success;
    }

    /// <summary>
    /// Mirrors DepositAny, with the player bag as destination and the tab's bag as source.
    /// </summary>
    public static WarehouseTransferResult WithdrawAny(WarehouseTab sourceTab, int sourceSlotIndex, InventorySlot srcSlot, InventoryBag playerBag, int quantity)
    {
        if (!playerBag.TryAddItem(srcSlot.Item, quantity, out int remainingUnplaced) || remainingUnplaced > 0)
        {
            int quantityPlaced = quantity - remainingUnplaced;
            if (quantityPlaced > 0)
                sourceTab.Bag.TryDeductFromSlot(sourceSlotIndex, quantityPlaced);

            return WarehouseTransferResult.DestinationFull;
        }

        sourceTab.Bag.TryDeductFromSlot(sourceSlotIndex, quantity);
        return WarehouseTransferResult.Success;
    }

    public static WarehouseTransferResult WithdrawSpecific(WarehouseTab sourceTab, int sourceSlotIndex, InventorySlot srcSlot, InventoryBag playerBag, int targetBagSlotIndex, int quantity)
    {
        // Same slot check as DepositSpecific, made against the player bag's Capacity.
        if ((uint)targetBagSlotIndex >= (uint)playerBag.Capacity)
            return WarehouseTransferResult.InvalidIndex;

        if (!playerBag.TryPlaceInSlot(targetBagSlotIndex, srcSlot.Item, quantity))
            return WarehouseTransferResult.DestinationFull;

        sourceTab.Bag.TryDeductFromSlot(sourceSlotIndex, quantity);
        return WarehouseTransferResult.Success;
    }

    /// <summary>
    /// Joins the Any and Specific paths for moves between tabs; a negative targetSlotIndex selects
    /// automatic placement.
    /// </summary>
    public static WarehouseTransferResult TransferTab(WarehouseTab sourceTab, int sourceSlotIndex, InventorySlot srcSlot, WarehouseTab targetTab, int targetSlotIndex, int quantity)
    {
        if (targetSlotIndex < 0)
        {
            if (!targetTab.Bag.TryAddItem(srcSlot.Item, quantity, out int remainingUnplaced) || remainingUnplaced > 0)
            {
                int quantityPlaced = quantity - remainingUnplaced;
                if (quantityPlaced > 0)
                    sourceTab.Bag.TryDeductFromSlot(sourceSlotIndex, quantityPlaced);

                return WarehouseTransferResult.DestinationFull;
            }

            sourceTab.Bag.TryDeductFromSlot(sourceSlotIndex, quantity);
            return WarehouseTransferResult.Success;
        }

        if ((uint)targetSlotIndex >= (uint)targetTab.Bag.Capacity)
            return WarehouseTransferResult.InvalidIndex;

        if (!targetTab.Bag.TryPlaceInSlot(targetSlotIndex, srcSlot.Item, quantity))
            return WarehouseTransferResult.DestinationFull;

        sourceTab.Bag.TryDeductFromSlot(sourceSlotIndex, quantity);
        return WarehouseTransferResult.Success;
    }
}
