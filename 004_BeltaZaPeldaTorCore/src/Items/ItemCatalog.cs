using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Aggregates both commodity and equipment catalogs for unified item definition lookups.
/// </summary>
public static class ItemCatalog
{
    /// <summary>
    /// Attempts to resolve item data from either commodity or equipment definitions.
    /// </summary>
    public static bool TryGetItemData(uint itemId, out InventoryItemData data)
    {
        // 1. Check standard commodities and currencies first
        if (CommodityCatalog.TryGetCommodity(itemId, out data))
        {
            // Commodities win over equipment when both catalogs share an id, so ids must not
            // overlap or the equipment entry becomes unreachable here.
            return true;
        }

        // 2. Check equipment catalog
        if (EquipmentCatalog.TryGetEquipment(itemId, out var equipment))
        {
            // Returns unrolled base data: no stat roll, upgrade level or durability is applied on
            // this path.
            data = InventoryItemData.FromEquipment(equipment);
            return true;
        }

        data = default;
        return false;
    }

    /// <summary>
    /// Attempts to resolve an equipment definition from the equipment catalog.
    /// </summary>
    public static bool TryGetEquipment(uint itemId, out EquipmentItem equipment) =>
        EquipmentCatalog.TryGetEquipment(itemId, out equipment);

    /// <summary>
    /// Creates a dynamic equipment instance with initial upgrade level and seed-based stat roll applied.
    /// </summary>
    public static bool TryCreateEquipment(uint itemId, int upgradeLevel, uint seed, int durability, out EquipmentItem item)
    {
        if (EquipmentCatalog.TryCreateWithRoll(itemId, seed, durability, out var rolledItem))
        {
            // The upgrade level is applied after the roll and durability, on top of the rolled
            // item.
            item = rolledItem.WithUpgradeLevel(upgradeLevel);
            return true;
        }

        item = default;
        return false;
    }

    /// <summary>
    /// Attempts to resolve an item (commodity or equipment) and create its inventory data.
    /// </summary>
    public static bool TryCreateInventoryItem(uint itemId, int upgradeLevel, uint seed, int durability, out InventoryItemData itemData)
    {
        if (CommodityCatalog.TryGetCommodity(itemId, out itemData))
        {
            // Commodities are returned as-is, and upgrade level, seed and durability are ignored
            // for them.
            return true;
        }

        if (TryCreateEquipment(itemId, upgradeLevel, seed, durability, out var equipment))
        {
            itemData = InventoryItemData.FromEquipment(equipment);
            return true;
        }

        itemData = default;
        return false;
    }
}
