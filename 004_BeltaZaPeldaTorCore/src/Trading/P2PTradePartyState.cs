/*
 * Holds one pilot's side of a trade: up to six staged item offers, a credit amount, and
 * confirmation and lock flags. Each offer edit is refused once the party is locked, is checked
 * against the pilot's current inventory or credit balance, and clears IsConfirmed when it
 * succeeds. Offers are only recorded here, and nothing in this class changes the inventory or
 * credits.
 */
using System;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Represents the isolated offer and confirmation status of a single pilot within a trade.
/// Encapsulates a bounded array of staging slots.
/// </summary>
public sealed class P2PTradePartyState
{
    public const int MaxTradeSlots = 6;

    /// <summary>
    /// Fixed staging array. Entries from 0 to _offeredItemCount - 1 are live and packed with no
    /// gaps, and the rest hold default values.
    /// </summary>
    private readonly TradeOfferItem[] _offeredItems = new TradeOfferItem[MaxTradeSlots];
    private int _offeredItemCount;

    public P2PTradePartyState(uint pilotId, string pilotName, PilotRpgCoordinator coordinator)
    {
        PilotId = pilotId;
        PilotName = pilotName ?? string.Empty;
        Coordinator = coordinator ?? throw new ArgumentNullException(nameof(coordinator));
    }

    public uint PilotId { get; }

    public string PilotName { get; }

    public PilotRpgCoordinator Coordinator { get; }

    /// <summary>
    /// A view over the live entries of the internal array, made without copying it.
    /// </summary>
    public ReadOnlySpan<TradeOfferItem> OfferedItems => _offeredItems.AsSpan(0, _offeredItemCount);

    public int OfferedItemCount => _offeredItemCount;

    public long OfferedCredits { get; private set; }

    public bool IsConfirmed { get; private set; }

    public bool IsLocked { get; private set; }

    public bool TryAddOffer(int sourceSlotIndex, int quantity, out string failureReason)
    {
        if (IsLocked)
        {
            failureReason = "Trade offer is locked and cannot be modified.";
            return false;
        }

        if (_offeredItemCount >= MaxTradeSlots)
        {
            failureReason = $"Cannot offer more than {MaxTradeSlots} items simultaneously.";
            return false;
        }

        InventorySlot sourceSlot = Coordinator.Inventory.GetSlot(sourceSlotIndex);
        if (sourceSlot.IsEmpty)
        {
            failureReason = "Selected cargo slot is empty.";
            return false;
        }

        // Zero and negative quantities fail with the same message as too many units. For example,
        // a slot holding 10 units accepts 1 to 10 and rejects 0 or 11.
        if (quantity <= 0 || quantity > sourceSlot.Quantity)
        {
            failureReason = "Offered quantity exceeds available units in the selected slot.";
            return false;
        }

        // At most one offer per source slot, so the same cargo units cannot be staged twice.
        for (int i = 0; i < _offeredItemCount; i++)
        {
            if (_offeredItems[i].SourceSlotIndex == sourceSlotIndex)
            {
                failureReason = "Item from this slot is already part of the trade offer.";
                return false;
            }
        }

        // Stores the item data and quantity as they are at offer time. Later inventory changes are
        // only caught when the swap is validated.
        _offeredItems[_offeredItemCount++] = new TradeOfferItem(sourceSlotIndex, sourceSlot.Item, quantity);
        IsConfirmed = false;
        failureReason = string.Empty;
        return true;
    }

    public bool TryRemoveOffer(int offerIndex, out string failureReason)
    {
        if (IsLocked)
        {
            failureReason = "Trade offer is locked and cannot be modified.";
            return false;
        }

        // The unsigned cast turns a negative index into a large value, so one comparison rejects
        // both negative and too-large indices.
        if ((uint)offerIndex >= (uint)_offeredItemCount)
        {
            failureReason = "Specified offer index is out of bounds.";
            return false;
        }

        // Shifts later entries down to keep the array packed. For example, removing index 0 of 3
        // moves 1 to 0 and 2 to 1, then clears index 2 and leaves a count of 2.
        for (int i = offerIndex; i < _offeredItemCount - 1; i++)
        {
            _offeredItems[i] = _offeredItems[i + 1];
        }

        _offeredItems[--_offeredItemCount] = default;
        IsConfirmed = false;
        failureReason = string.Empty;
        return true;
    }

    public bool TrySetCreditOffer(long credits, out string failureReason)
    {
        if (IsLocked)
        {
            failureReason = "Trade offer is locked and cannot be modified.";
            return false;
        }

        if (credits < 0L)
        {
            failureReason = "Offered credits cannot be negative.";
            return false;
        }

        // Replaces any previous credit offer instead of adding to it, and zero is accepted. The
        // balance is checked only at the moment of the offer.
        if (credits > Coordinator.Credits)
        {
            failureReason = $"Insufficient credits. Offered: {credits}, Available: {Coordinator.Credits}.";
            return false;
        }

        OfferedCredits = credits;
        IsConfirmed = false;
        failureReason = string.Empty;
        return true;
    }

    public void ResetConfirmation() => IsConfirmed = false;

    public void SetConfirmed(bool confirmed) => IsConfirmed = confirmed;

    /// <summary>
    /// Applies the flag without any checks of its own. The session decides when locking is allowed.
    /// </summary>
    public void SetLocked(bool locked) => IsLocked = locked;
}
