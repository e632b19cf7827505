/*
 * Holds a fixed, in-memory table of item definitions (consumables, minerals and single-slot quest
 * items) and lets callers list the whole table or look up one entry by numeric ID. The named ID
 * constants are the same values passed when building some of the table entries, so other code can
 * refer to those entries without repeating bare numbers. Lookup is a linear scan over the array in
 * declaration order.
 */
using System;
using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.Items;

public static class CommodityCatalog
{
    /// <summary>
    /// Processed mineral IDs in the 9001–9005 block; each is reused as the ID argument of its table
    /// entry below.
    /// </summary>
    public const uint RefinedTitaniumOreId = 9001;
    public const uint SilicateCrystalId = 9002;
    public const uint CobaltiteHeavyOreId = 9003;
    public const uint HyperAlloyScrapId = 9004;
    public const uint DarkMatterResidueId = 9005;

    /// <summary>
    /// Raw and salvage mineral IDs in the 9101–9105 block; the consumables (8001–8007) and quest
    /// items (9501–9503) have no named constant and appear only as literals.
    /// </summary>
    public const uint RawCobaltiteOreId = 9101;
    public const uint RawSilicateOreId = 9102;
    public const uint RawTitaniumOreId = 9103;
    public const uint ScrapMetalChunkId = 9104;
    public const uint IndustrialSlagByproductId = 9105;

    /// <summary>
    /// Twenty entries with distinct IDs; because TryGetCommodity returns the first match, adding an
    /// entry with a duplicate ID would leave the later one unreachable by lookup.
    /// </summary>
    private static readonly InventoryItemData[] Commodities =
    {
        // Consumables
        InventoryItemData.CreateConsumable(8001, "Nanite Repair Kit", unitWeightKg: 1.0f, maxStack: 99),
        InventoryItemData.CreateConsumable(8002, "Shield Battery Cell", unitWeightKg: 1.5f, maxStack: 99),
        InventoryItemData.CreateConsumable(8003, "Emergency Hull Patch", unitWeightKg: 2.0f, maxStack: 99),
        InventoryItemData.CreateConsumable(8004, "Spirit Overdrive Injector", unitWeightKg: 0.5f, maxStack: 99),
        InventoryItemData.CreateConsumable(8005, "Auxiliary Fuel Cell", unitWeightKg: 1.0f, maxStack: 99),
        InventoryItemData.CreateConsumable(8006, "20mm Vulcan Ammo Pack", unitWeightKg: 5.0f, maxStack: 50),
        InventoryItemData.CreateConsumable(8007, "Micro-Missile Resupply Pod", unitWeightKg: 10.0f, maxStack: 20),

        // Minerals
        InventoryItemData.CreateMineral(RefinedTitaniumOreId, "Refined Titanium Ore", unitWeightKg: 0.5f, maxStack: 999),
        InventoryItemData.CreateMineral(SilicateCrystalId, "Silicate Crystal", unitWeightKg: 0.3f, maxStack: 999),
        InventoryItemData.CreateMineral(CobaltiteHeavyOreId, "Cobaltite Heavy Ore", unitWeightKg: 1.0f, maxStack: 999),
        InventoryItemData.CreateMineral(HyperAlloyScrapId, "Hyper-Alloy Scrap", unitWeightKg: 0.8f, maxStack: 999),
        InventoryItemData.CreateMineral(DarkMatterResidueId, "Dark Matter Residue", unitWeightKg: 0.1f, maxStack: 99),

        InventoryItemData.CreateMineral(RawCobaltiteOreId, "Raw Cobaltite Ore", unitWeightKg: 1.0f, maxStack: 999),
        InventoryItemData.CreateMineral(RawSilicateOreId, "Raw Silicate Ore", unitWeightKg: 0.4f, maxStack: 999),
        InventoryItemData.CreateMineral(RawTitaniumOreId, "Raw Titanium Ore", unitWeightKg: 0.6f, maxStack: 999),
        InventoryItemData.CreateMineral(ScrapMetalChunkId, "Scrap Metal Chunk", unitWeightKg: 0.8f, maxStack: 999),
        InventoryItemData.CreateMineral(IndustrialSlagByproductId, "Industrial Slag Byproduct", unitWeightKg: 0.2f, maxStack: 999),

        // Quest / Story Items (No stacking)
        new InventoryItemData(9501, "Decrypted Syndicate Flight Recorder", InventoryItemType.QuestItem, UnitWeightKg: 2.0f, MaxStack: 1),
        new InventoryItemData(9502, "Directorate Security Keycard", InventoryItemType.QuestItem, UnitWeightKg: 0.1f, MaxStack: 1),
        new InventoryItemData(9503, "Recon Drone Black Box", InventoryItemType.QuestItem, UnitWeightKg: 3.0f, MaxStack: 1),
    };

    /// <summary>
    /// The implicit array-to-span conversion wraps the same array without copying, and the
    /// read-only span stops callers from assigning elements through it.
    /// </summary>
    public static ReadOnlySpan<InventoryItemData> AllCommodities => Commodities;

    public static bool TryGetCommodity(uint itemId, out InventoryItemData item)
    {
        // Walks entries in declaration order and stops at the first ID match.
        for (var i = 0; i < Commodities.Length; i++)
        {
            // For example, 9003 skips the seven consumables and two earlier minerals and matches
            // index 9, the Cobaltite Heavy Ore entry.
            if (Commodities[i].ItemId == itemId)
            {
                item = Commodities[i];
                return true;
            }
        }

        // An unknown ID such as 9006 ends here, with item set to default, so callers must check
        // the return value before using item.
        item = default;
        return false;
    }
}
