namespace BeltaZa.PeldaTor.Core.Inventory;

/// <summary>
/// Category of an inventory item.
/// </summary>
public enum InventoryItemType
{
    /// <summary>
    /// Equipment is the default value.
    /// </summary>
    Equipment,
    Consumable,
    Mineral,
    QuestItem
}
