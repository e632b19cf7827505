using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Represents an item sold at a station, eligible for buyback within the current station visit.
/// </summary>
/// <param name="ItemId">Catalog item identifier.</param>
/// <param name="Quantity">Quantity sold.</param>
/// <param name="BuybackPrice">Price the item can be repurchased for.</param>
/// <param name="TickTimestamp">Simulation tick when the sale occurred.</param>
public readonly record struct SoldItemRecord(
    uint ItemId,
    int Quantity,
    long BuybackPrice,
    uint TickTimestamp);
