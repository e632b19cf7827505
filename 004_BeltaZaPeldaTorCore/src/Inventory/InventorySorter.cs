/*
 * Sorts a span of inventory slots in place by insertion sort and renumbers each slot's SlotIndex
 * to its final position. CompareSlots puts empty slots after filled ones, then applies the chosen
 * order. Any order it does not name falls back to category, then rarity, slot kind and ItemId.
 */
using System;

namespace BeltaZa.PeldaTor.Core.Inventory;

/// <summary>
/// Provides allocation-free, stable sorting operations for inventory slot spans.
/// </summary>
public static class InventorySorter
{
    /// <summary>
    /// Performs an allocation-free, stable insertion sort over a mutable span of inventory slots.
    /// </summary>
    public static void SortInPlace(Span<InventorySlot> slots, InventorySortOrder sortOrder)
    {
        for (int i = 1; i < slots.Length; i++)
        {
            InventorySlot current = slots[i];
            int j = i - 1;

            // The strict > 0 test stops at equal keys, so equal slots keep their relative order
            // and the sort stays stable.
            while (j >= 0 && CompareSlots(in slots[j], in current, sortOrder) > 0)
            {
                // Each shifted slot is renumbered as it moves one place to the right.
                slots[j + 1] = slots[j] with { SlotIndex = j + 1 };
                j--;
            }

            slots[j + 1] = current with { SlotIndex = j + 1 };
        }

        // Slots the insertion loop never writes are renumbered here, such as position 0 when
        // nothing is inserted ahead of it, or a span with a single slot.
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].SlotIndex != i)
            {
                slots[i] = slots[i] with { SlotIndex = i };
            }
        }
    }

    private static int CompareSlots(in InventorySlot a, in InventorySlot b, InventorySortOrder sortOrder)
    {
        if (a.IsEmpty && b.IsEmpty) return 0;
        // Empty slots compare as greater than filled ones, which pushes them to the end under
        // every sort order.
        if (a.IsEmpty) return 1;
        if (b.IsEmpty) return -1;

        // ByWeightDescending swaps the operands so heavier totals come first. ByName is ordinal,
        // so uppercase letters sort before lowercase.
        return sortOrder switch
        {
            InventorySortOrder.ByName => string.Compare(a.Item.Name, b.Item.Name, StringComparison.Ordinal),
            InventorySortOrder.ByWeightDescending => b.TotalWeightKg.CompareTo(a.TotalWeightKg),
            InventorySortOrder.ByItemType => ((int)a.Item.ItemType).CompareTo((int)b.Item.ItemType),
            _ => CompareByCategoryThenRarity(in a, in b),
        };
    }

    private static int CompareByCategoryThenRarity(in InventorySlot a, in InventorySlot b)
    {
        int categoryCompare = ((int)a.Item.ItemType).CompareTo((int)b.Item.ItemType);
        if (categoryCompare != 0) return categoryCompare;

        // Rarity and slot kind are compared only when both items carry EquipmentData; otherwise
        // ties go straight to ItemId.
        if (a.Item.EquipmentData.HasValue && b.Item.EquipmentData.HasValue)
        {
            // The operands are reversed so higher rarity sorts first: rarities 3 and 1 give
            // 1.CompareTo(3) < 0, which puts a ahead.
            int rarityCompare = ((int)b.Item.EquipmentData.Value.Rarity).CompareTo((int)a.Item.EquipmentData.Value.Rarity);
            if (rarityCompare != 0) return rarityCompare;

            int slotCompare = ((int)a.Item.EquipmentData.Value.SlotKind).CompareTo((int)b.Item.EquipmentData.Value.SlotKind);
            if (slotCompare != 0) return slotCompare;
        }

        return a.Item.ItemId.CompareTo(b.Item.ItemId);
    }
}
