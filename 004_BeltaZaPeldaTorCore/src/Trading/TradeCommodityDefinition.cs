using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Defines a tradeable commodity stocked at station stalls or in civilian hulls.
/// </summary>
/// <param name="ItemId">Uniquely identifies the item across all trade systems.</param>
/// <param name="Name">Human-readable display name.</param>
/// <param name="BasePriceCredits">Neutral baseline credit value before localized calculations.</param>
/// <param name="Category">Segregation path used for station supply and demand calculations.</param>
/// <param name="MaxStock">Maximum logistical stocking level at a single outpost.</param>
public readonly record struct TradeCommodityDefinition(
    uint ItemId,
    string Name,
    long BasePriceCredits,
    TradeCategory Category,
    int MaxStock);
