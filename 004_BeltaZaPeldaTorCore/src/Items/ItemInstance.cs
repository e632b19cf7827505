using System;
using System.Diagnostics.CodeAnalysis;
using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Defines an instantiated item tracking condition, upgrade levels, quantity, and weight.
/// </summary>
public readonly record struct ItemInstance(
    uint ItemId,
    string DisplayName,
    int Quantity,
    int Durability,
    int MaxDurability,
    byte EnhancementRank,
    float StatRollMultiplier,
    float TotalWeightKg,
    EquipmentItem? EquipmentData = null)
{
    /// <summary>Gets a value indicating whether the item is completely broken (Durability == 0).</summary>
    public bool IsBroken => MaxDurability > 0 && Durability <= 0;

    /// <summary>Gets a value indicating whether the item stacks (i.e., is commodity ore/minerals).</summary>
    public bool IsStackable => EquipmentData is null;

    /// <summary>Converts an equipment item template to a safe, fully-allocated ItemInstance.</summary>
    public static ItemInstance FromEquipment(in EquipmentItem equipment)
    {
        // Quantity is always 1 for equipment; durability, upgrade level and roll multiplier are
        // copied from the template, and UpgradeLevel is narrowed to a byte, so values above 255
        // wrap.
        return new ItemInstance(
            equipment.ItemId,
            equipment.DisplayName,
            Quantity: 1,
            equipment.CurrentDurability,
            equipment.MaxDurability,
            (byte)equipment.UpgradeLevel,
            equipment.StatRollMultiplier,
            equipment.WeightKg,
            equipment);
    }

    /// <summary>Converts a commodity item template to an allocated, stackable ItemInstance.</summary>
    public static ItemInstance FromCommodity(in InventoryItemData commodity, int quantity)
    {
        // A quantity of zero or below becomes 1, and the weight uses the same clamped count, so 0
        // units of 2.5 kg yield Quantity 1 and 2.5 kg. MaxDurability 0 keeps IsBroken false and
        // the null EquipmentData makes it stackable.
        return new ItemInstance(
            commodity.ItemId,
            commodity.Name,
            Quantity: Math.Max(1, quantity),
            Durability: 0,
            MaxDurability: 0,
            EnhancementRank: 0,
            StatRollMultiplier: 1.0f,
            TotalWeightKg: commodity.UnitWeightKg * Math.Max(1, quantity),
            null);
    }
}
