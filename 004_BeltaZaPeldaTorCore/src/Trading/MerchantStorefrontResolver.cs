/*
 * Prices vendor purchases and sales and keeps a short history of items sold to a vendor so a pilot
 * can buy them back. The static price methods use no instance state. RecordSoldItem appends to a
 * ring buffer under a running sale counter, and TryRepurchaseItem scans back from the newest
 * record, charges the pilot, adds the item to their inventory and overwrites the record with a
 * default value so its quantity check fails on later scans.
 */
using System;
using BeltaZa.Framework.Netcode;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.World.Spaceports;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Runtime merchant stall stock, pricing, and buyback resolver for Spaceport NPC vendors.
/// </summary>
public sealed class MerchantStorefrontResolver
{
    public const int BuybackRingCapacity = 16;
    private const float BaseSellFraction = 0.35f;

    private readonly TickRingBuffer<SoldItemRecord> _buybackRing = new(BuybackRingCapacity);
    private uint _soldCount;

    public static long CalculateBuyPrice(long basePrice, float factionDiscount, float zoneTaxRate)
    {
        // Both rates are clamped to 0–0.5, so at most half off and half on: base 1000 with a 0.2
        // discount and 0.1 tax gives 1000 × 0.8 × 1.1 = 880.
        float discount = Math.Clamp(factionDiscount, 0f, 0.5f);
        float tax = Math.Clamp(zoneTaxRate, 0f, 0.5f);
        double multiplied = basePrice * (1.0 - discount) * (1.0 + tax);
        // Math.Round rounds halves to even by default, and the result never drops below 1 credit.
        return Math.Max(1, (long)Math.Round(multiplied));
    }

    public static long CalculateSellPrice(long basePrice, float durabilityRatio = 1.0f)
    {
        float durability = Math.Clamp(durabilityRatio, 0f, 1f);
        // A sale pays 35% of base scaled by durability: base 1000 at 0.5 durability gives 175, and
        // a ratio above 1 is clamped so a sale never exceeds 35%.
        double multiplied = basePrice * BaseSellFraction * durability;
        return Math.Max(1, (long)Math.Round(multiplied));
    }

    public void RecordSoldItem(uint tick, uint itemId, int quantity, long sellPrice)
    {
        // Post-increment gives each sale the next sequence number, which the scan in
        // TryRepurchaseItem walks backward from.
        uint recordIndex = _soldCount++;
        SoldItemRecord soldRecord = new SoldItemRecord(itemId, quantity, sellPrice, tick);
        _buybackRing.Write(recordIndex, ref soldRecord);
    }

    public bool TryRepurchaseItem(uint itemId, ref long pilotCredits, InventoryBag inventory, out string failureReason)
    {
        ArgumentNullException.ThrowIfNull(inventory);

        SoldItemRecord record = default;
        // Visits at most the newest 16 sequence numbers, newest first, so with 20 sales it checks
        // 19 down to 4.
        for (uint i = 0; i < BuybackRingCapacity && i < _soldCount; i++)
        {
            uint index = _soldCount - 1 - i;
            // Records already bought back or not readable are skipped, and the scan moves on to
            // older ones.
            if (_buybackRing.TryRead(index, out record) && record.ItemId == itemId && record.Quantity > 0)
            {
                if (pilotCredits < record.BuybackPrice)
                {
                    failureReason = "Insufficient credits to repurchase item.";
                    return false;
                }

                if (!ItemCatalog.TryGetItemData(record.ItemId, out InventoryItemData itemData))
                {
                    failureReason = "Failed to resolve item data from catalog.";
                    return false;
                }

                if (!TradeInventoryCapacityHelper.CanAcceptItem(inventory.Slots, in itemData, record.Quantity))
                {
                    failureReason = "Insufficient inventory cargo space for buyback.";
                    return false;
                }

                // Credits are deducted through the ref parameter only after the price, catalog and
                // cargo checks all pass.
                pilotCredits -= record.BuybackPrice;
                inventory.TryAddItem(itemData, record.Quantity, out int remaining);
                SoldItemRecord cleared = default;
                _buybackRing.Write(index, ref cleared);
                failureReason = string.Empty;
                return true;
            }
        }

        failureReason = "Item not found in recent buyback history.";
        return false;
    }

    public static ReadOnlySpan<uint> GetStockForRole(VendorStallRole role)
    {
        return role switch
        {
            VendorStallRole.StandardArmorer => new uint[] { 1001, 1002, 1003, 1004 },
            VendorStallRole.AdvancedMissileDealer => new uint[] { 2001, 2002, 2003, 2004 },
            VendorStallRole.FrameChassisEngineer => new uint[] { 3001, 3002, 3003 },
            VendorStallRole.SupplyDepot => new uint[] { 4001, 4002, 4003, 4004 },
            VendorStallRole.ConsignmentBroker => new uint[] { 5001, 5002, 5003 },
            _ => new uint[] { 1001, 2001, 4001 }
        };
    }
}
