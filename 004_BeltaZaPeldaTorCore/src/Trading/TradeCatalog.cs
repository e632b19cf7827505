/*
 * Holds a fixed table of tradeable commodity definitions. It exposes the table as a read-only span
 * and finds entries by item id with a linear scan.
 */
using System;
using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Compiled catalog of all tradeable commodities across stations and civilian ships.
/// </summary>
public static class TradeCatalog
{
    /// <summary>
    /// Entries are grouped by category rather than sorted by id, and the lookup does not depend on
    /// their order. Ids must stay unique because the scan returns the first match.
    /// </summary>
    private static readonly TradeCommodityDefinition[] CatalogItems =
    {
        // --- Consumables & Ammo ---
        new(8006, "20mm Vulcan Ammo Pack", 100, TradeCategory.Ammo, 999),
        new(8007, "Micro-Missile Resupply Pod", 250, TradeCategory.Ammo, 500),
        new(8001, "Nanite Repair Kit", 150, TradeCategory.Consumable, 99),
        new(8002, "Shield Battery Cell", 180, TradeCategory.Consumable, 99),
        new(8003, "Emergency Hull Patch", 200, TradeCategory.Consumable, 99),
        new(8004, "Spirit Overdrive Injector", 350, TradeCategory.Consumable, 50),
        new(8005, "Auxiliary Fuel Cell", 120, TradeCategory.Consumable, 99),

        // --- Raw Minerals ---
        new(9001, "Refined Titanium Ore", 300, TradeCategory.Mineral, 999),
        new(9002, "Silicate Crystal", 450, TradeCategory.Mineral, 999),
        new(9003, "Cobaltite Heavy Ore", 600, TradeCategory.Mineral, 999),
        new(9004, "Hyper-Alloy Scrap", 400, TradeCategory.Mineral, 999),
        new(9005, "Dark Matter Residue", 1200, TradeCategory.Mineral, 99),

        // --- Equipment & Parts ---
        new(1001, "Standard Vulcan Mk I", 2500, TradeCategory.Equipment, 10),
        new(1002, "VX-20 Rotary Autocannon", 6500, TradeCategory.Equipment, 5),
        new(2001, "Twin Missile Rack Mk I", 3500, TradeCategory.Equipment, 10),
        new(2002, "Hydra Micro-Missile Pod", 8000, TradeCategory.Equipment, 5),
        new(3001, "Ion Thruster Mk I", 3000, TradeCategory.Equipment, 10),
        new(4001, "Titanium Armor Mk I", 3200, TradeCategory.Equipment, 10),
        new(5001, "Pulse Avionics Mk I", 2000, TradeCategory.Equipment, 10),
        new(6001, "Tactical CPU Mk I", 2200, TradeCategory.Equipment, 10),
        new(7001, "Chaff Pod Mk I", 1500, TradeCategory.Equipment, 10)
    };

    /// <summary>
    /// Exposes the same backing array without copying, and the span prevents callers from replacing
    /// entries.
    /// </summary>
    public static ReadOnlySpan<TradeCommodityDefinition> AllItems => CatalogItems;

    public static bool TryGetTradeItem(uint itemId, out TradeCommodityDefinition item)
    {
        // Linear scan that returns the first entry whose ItemId matches.
        for (int i = 0; i < CatalogItems.Length; i++)
        {
            if (CatalogItems[i].ItemId == itemId)
            {
                item = CatalogItems[i];
                return true;
            }
        }

        // On a miss the result is a default struct, with id 0, a null Name and zero price and
        // stock, so callers must check the return value.
        item = default;
        return false;
    }
}
