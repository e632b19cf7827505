using System;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Offer and cargo checks. The overloads over a bag and an offer span also serve the direct trade
/// escrow (DirectTradeEscrowValidator).
/// </summary>
public static partial class P2PTradeSwapValidator
{
    private static bool ValidateOfferedItems(P2PTradePartyState party, out string failureReason) =>
        ValidateOfferedItems(party.Coordinator.Inventory, party.PilotName, party.OfferedItems, out failureReason);

    /// <summary>
    /// The receiver must have room for what the sender offers.
    /// </summary>
    private static bool ValidateCapacity(P2PTradePartyState receiver, P2PTradePartyState sender, out string failureReason) =>
        ValidateCapacity(receiver.Coordinator.Inventory, receiver.PilotName, receiver.OfferedItems, sender.OfferedItems, out failureReason);

    internal static bool ValidateCredits(PilotRpgCoordinator coordinator, string pilotName, long offeredCredits, out string failureReason)
    {
        if (coordinator.Credits < offeredCredits)
        {
            failureReason = $"Pilot {pilotName} has insufficient credits to fulfill trade.";
            return false;
        }

        failureReason = string.Empty;
        return true;
    }

    /// <summary>
    /// Each offer must still match its source slot: the same item, and no more units offered from
    /// that slot in total than it now holds.
    /// </summary>
    internal static bool ValidateOfferedItems(InventoryBag inventory, string pilotName, ReadOnlySpan<TradeOfferItem> offers, out string failureReason)
    {
        for (int i = 0; i < offers.Length; i++)
        {
            TradeOfferItem offer = offers[i];
            InventorySlot slot = inventory.GetSlot(offer.SourceSlotIndex);
            if (slot.IsEmpty || slot.Item != offer.Item)
            {
                failureReason = $"Pilot {pilotName} no longer holds the offered {offer.Item.Name}.";
                return false;
            }

            // The same slot may be offered more than once, so its offers are summed.
            int offeredFromSlot = 0;
            for (int j = 0; j < offers.Length; j++)
            {
                if (offers[j].SourceSlotIndex == offer.SourceSlotIndex)
                {
                    offeredFromSlot += offers[j].Quantity;
                }
            }

            if (offer.Quantity <= 0 || offeredFromSlot > slot.Quantity)
            {
                failureReason = $"Pilot {pilotName} no longer holds enough {offer.Item.Name} to fulfill trade.";
                return false;
            }
        }

        failureReason = string.Empty;
        return true;
    }

    /// <summary>
    /// Placement is tried on a copy of the receiver's slots after the receiver's own offers have
    /// left them, which is the order in which the swap runs.
    /// </summary>
    internal static bool ValidateCapacity(
        InventoryBag receiverInventory,
        string receiverName,
        ReadOnlySpan<TradeOfferItem> receiverOffers,
        ReadOnlySpan<TradeOfferItem> incomingOffers,
        out string failureReason)
    {
        InventorySlot[] scratch = receiverInventory.Slots.ToArray();
        for (int i = 0; i < receiverOffers.Length; i++)
        {
            int index = receiverOffers[i].SourceSlotIndex;
            if ((uint)index < (uint)scratch.Length && !scratch[index].IsEmpty)
            {
                int remaining = receiverOffers[i].Quantity;
                InventoryStackResolver.TryDeductFromSlot(ref scratch[index], index, ref remaining);
            }
        }

        for (int i = 0; i < incomingOffers.Length; i++)
        {
            TradeOfferItem incoming = incomingOffers[i];
            if (!TradeInventoryCapacityHelper.TryReserve(scratch, incoming.Item, incoming.Quantity))
            {
                failureReason = $"Pilot {receiverName} lacks cargo space to receive the traded items.";
                return false;
            }
        }

        failureReason = string.Empty;
        return true;
    }
}
