using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Represents a slot offered within an active peer-to-peer trade, tracking its source
/// cargo index for server-side atomic commit validation.
/// </summary>
/// <param name="SourceSlotIndex">Cargo slot index.</param>
/// <param name="Item">Item metadata.</param>
/// <param name="Quantity">Offered quantity.</param>
public readonly record struct TradeOfferItem(
    int SourceSlotIndex,
    InventoryItemData Item,
    int Quantity);
