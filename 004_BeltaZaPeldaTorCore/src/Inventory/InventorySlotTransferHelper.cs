/*
 * Moves whole or partial stacks between two slots passed by reference, and sets SlotIndex so each
 * moved slot matches the position it now holds. TrySwapOrMerge merges matching stackable items or
 * else swaps the two slots. TrySplitSlot moves a chosen quantity into an empty slot or a matching
 * stack.
 */
using System;

namespace BeltaZa.PeldaTor.Core.Inventory;

internal static class InventorySlotTransferHelper
{
    public static bool TrySwapOrMerge(ref InventorySlot src, ref InventorySlot dst, int srcIndex, int dstIndex)
    {
        if (src.IsEmpty) return false;

        // Merging needs the same ItemId and a stackable source; otherwise the slots swap. Example:
        // dst holds 18 with MaxStack 20 and src holds 5, so 2 move, dst becomes 20 and src keeps
        // 3.
        if (!dst.IsEmpty && src.Item.ItemId == dst.Item.ItemId && src.Item.IsStackable)
        {
            int spaceInDst = dst.Item.MaxStack - dst.Quantity;
            int toTransfer = Math.Min(spaceInDst, src.Quantity);

            dst = dst with { Quantity = dst.Quantity + toTransfer };
            int remainingSrc = src.Quantity - toTransfer;

            // A source drained to zero becomes an empty slot at its own index, not a zero-quantity
            // stack.
            src = remainingSrc > 0 ? src with { Quantity = remainingSrc } : InventorySlot.Empty(srcIndex);
            return true;
        }

        (src, dst) = dst.IsEmpty
            ? (InventorySlot.Empty(srcIndex), src with { SlotIndex = dstIndex })
            : (dst with { SlotIndex = srcIndex }, src with { SlotIndex = dstIndex });

        return true;
    }

    public static bool TrySplitSlot(ref InventorySlot src, ref InventorySlot dst, int srcIndex, int dstIndex, int splitQuantity)
    {
        if (src.IsEmpty || splitQuantity <= 0 || src.Quantity < splitQuantity)
            return false;

        if (dst.IsEmpty)
        {
            // Into an empty destination the whole split quantity is placed as a new slot holding
            // the same item.
            dst = new InventorySlot(dstIndex, src.Item, splitQuantity);
            int remainingSrc = src.Quantity - splitQuantity;
            src = remainingSrc > 0 ? src with { Quantity = remainingSrc } : InventorySlot.Empty(srcIndex);
            return true;
        }

        if (dst.Item.ItemId == src.Item.ItemId && dst.Item.IsStackable)
        {
            int spaceInDst = dst.Item.MaxStack - dst.Quantity;
            if (spaceInDst <= 0) return false;

            // Only what fits moves, so fewer than splitQuantity may move: with space 3 and
            // splitQuantity 5, 3 move and 2 stay in src.
            int transferAmount = Math.Min(spaceInDst, splitQuantity);
            dst = dst with { Quantity = dst.Quantity + transferAmount };

            int remainingSrc = src.Quantity - transferAmount;
            src = remainingSrc > 0 ? src with { Quantity = remainingSrc } : InventorySlot.Empty(srcIndex);
            return true;
        }

        // A different or non-stackable item in dst makes the split fail with neither slot changed.
        return false;
    }
}
