using System;
using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Cargo-space checks for trades and purchases, following the placement rules of
/// InventoryBag.TryAddItem: matching stacks are topped up first, then each empty slot takes one
/// stack (one unit of a non-stackable item).
/// </summary>
public static class TradeInventoryCapacityHelper
{
    /// <summary>
    /// True when the slots have room for all quantity units of the item; the slots are not changed.
    /// </summary>
    public static bool CanAcceptItem(ReadOnlySpan<InventorySlot> slots, in InventoryItemData item, int quantity)
    {
        if (quantity <= 0 || item.ItemId == 0u) return false;

        int unitsPerEmptySlot = item.IsStackable ? item.MaxStack : 1;
        long room = 0;
        for (int i = 0; i < slots.Length; i++)
        {
            InventorySlot slot = slots[i];
            if (slot.IsEmpty)
            {
                room += unitsPerEmptySlot;
            }
            else if (item.IsStackable && slot.Item.ItemId == item.ItemId && slot.Quantity < slot.Item.MaxStack)
            {
                room += slot.Item.MaxStack - slot.Quantity;
            }

            if (room >= quantity) return true;
        }

        return false;
    }

    /// <summary>
    /// Places the item into a scratch copy of a bag's slots as InventoryBag.TryAddItem would, so
    /// that several calls on the same copy tell whether a whole batch fits together.
    /// </summary>
    internal static bool TryReserve(Span<InventorySlot> scratchSlots, in InventoryItemData item, int quantity)
    {
        if (quantity <= 0 || item.ItemId == 0u) return false;

        int remaining = quantity;
        if (item.IsStackable)
        {
            for (int i = 0; i < scratchSlots.Length && remaining > 0; i++)
            {
                InventoryStackResolver.TryFillExistingStack(ref scratchSlots[i], item, ref remaining);
            }
        }

        for (int i = 0; i < scratchSlots.Length && remaining > 0; i++)
        {
            InventoryStackResolver.TryFillEmptySlot(ref scratchSlots[i], i, item, ref remaining);
        }

        return remaining == 0;
    }
}
