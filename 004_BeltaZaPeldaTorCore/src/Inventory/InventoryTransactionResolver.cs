/*
 * Adds and removes item quantities across a span of slots through InventoryStackResolver, which
 * changes the slots in place.
 */
using System;

namespace BeltaZa.PeldaTor.Core.Inventory;

internal static class InventoryTransactionResolver
{
    public static bool TryAddItem(Span<InventorySlot> slots, InventoryItemData item, int quantity, out int remainingUnplaced)
    {
        remainingUnplaced = quantity;
        // On rejected input remainingUnplaced keeps the full quantity; ItemId 0 is refused.
        if (quantity <= 0 || item.ItemId == 0) return false;

        // Stackable items top up existing stacks first, and any remainder then claims empty slots
        // in order.
        if (item.IsStackable)
        {
            for (int i = 0; i < slots.Length && remainingUnplaced > 0; i++)
            {
                InventoryStackResolver.TryFillExistingStack(ref slots[i], item, ref remainingUnplaced);
            }
        }

        for (int i = 0; i < slots.Length && remainingUnplaced > 0; i++)
        {
            InventoryStackResolver.TryFillEmptySlot(ref slots[i], i, item, ref remainingUnplaced);
        }

        // A partial fit still leaves the placed units in the slots; only the false result and
        // remainingUnplaced report the shortfall.
        return remainingUnplaced == 0;
    }

    public static bool TryRemoveItem(Span<InventorySlot> slots, uint itemId, int quantity)
    {
        int totalOwned = 0;
        for (int i = 0; i < slots.Length; i++)
        {
            if (!slots[i].IsEmpty && slots[i].Item.ItemId == itemId)
                totalOwned += slots[i].Quantity;
        }

        // The total is counted before any change, so a removal that cannot be covered leaves every
        // slot untouched.
        if (quantity <= 0 || totalOwned < quantity) return false;

        int remainingToDeduct = quantity;
        // Deduction runs from the last slot backward, so later stacks drain first.
        for (int i = slots.Length - 1; i >= 0 && remainingToDeduct > 0; i--)
        {
            if (!slots[i].IsEmpty && slots[i].Item.ItemId == itemId)
            {
                InventoryStackResolver.TryDeductFromSlot(ref slots[i], i, ref remainingToDeduct);
            }
        }

        return true;
    }
}
