using System;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Commits a validated swap: both parties give up their offered units, credits change hands, then
/// each receives the other's items. Callers validate first (P2PTradeSwapValidator), so every step
/// has the units and the room it needs.
/// </summary>
public static class P2PTradeAtomicExecutionHelper
{
    public static void ExecuteSwap(P2PTradePartyState partyA, P2PTradePartyState partyB)
    {
        ArgumentNullException.ThrowIfNull(partyA);
        ArgumentNullException.ThrowIfNull(partyB);

        ExecuteSwap(
            partyA.Coordinator, partyA.OfferedItems, partyA.OfferedCredits,
            partyB.Coordinator, partyB.OfferedItems, partyB.OfferedCredits);
    }

    internal static void ExecuteSwap(
        PilotRpgCoordinator coordinatorA,
        ReadOnlySpan<TradeOfferItem> offersA,
        long creditsA,
        PilotRpgCoordinator coordinatorB,
        ReadOnlySpan<TradeOfferItem> offersB,
        long creditsB)
    {
        // Both sides are emptied before anything is added, so slots freed by a party's own offer
        // can take what it receives.
        RemoveOffered(coordinatorA.Inventory, offersA);
        RemoveOffered(coordinatorB.Inventory, offersB);

        coordinatorA.Credits += creditsB - creditsA;
        coordinatorB.Credits += creditsA - creditsB;

        AddReceived(coordinatorB.Inventory, offersA);
        AddReceived(coordinatorA.Inventory, offersB);
    }

    private static void RemoveOffered(InventoryBag inventory, ReadOnlySpan<TradeOfferItem> offers)
    {
        for (int i = 0; i < offers.Length; i++)
        {
            inventory.TryDeductFromSlot(offers[i].SourceSlotIndex, offers[i].Quantity);
        }
    }

    private static void AddReceived(InventoryBag inventory, ReadOnlySpan<TradeOfferItem> offers)
    {
        for (int i = 0; i < offers.Length; i++)
        {
            inventory.TryAddItem(offers[i].Item, offers[i].Quantity, out _);
        }
    }
}
