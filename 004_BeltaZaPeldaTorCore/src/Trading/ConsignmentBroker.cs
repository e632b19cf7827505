/*
 * Holds two pilots' trade offers and moves them through a two-party escrow handshake, alongside
 * record types for market consignment listings and search filters. DirectTradeEscrowParty keeps
 * one pilot's offered item entries, credit amount and lock and confirm flags, checking each offer
 * against that pilot's coordinator inventory and credits. DirectTradeEscrowSession routes every
 * call by pilot id to the matching party, and any change to either offer clears both parties'
 * flags and restarts a countdown that the caller drains through AdvanceTimer. Once the countdown
 * reaches zero, both parties lock, then both confirm, and TryCommitAtomicEscrow validates each
 * side against the other before the transfer and marks the session completed.
 */
using System;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Describes a single player market consignment offering.
/// </summary>
public sealed record ConsignmentListing(
    ulong ListingId,
    ulong SellerPilotId,
    string SellerName,
    EquipmentItem Item,
    FrameRole FrameRole,
    long PriceCredits,
    long CreatedUtcTimestamp,
    long ExpirationUtcTimestamp,
    bool IsSold = false,
    bool IsCancelled = false);

/// <summary>
/// Encapsulates query filters for searching market consignments.
/// </summary>
public readonly record struct ConsignmentSearchFilter(
    FrameRole? FrameRole = null,
    EquipmentSlotKind? SlotKind = null,
    int? MinLevel = null,
    int? MaxLevel = null,
    ItemRarity? MinRarity = null);

/// <summary>
/// Tracks item and credit transfers escrowed during an active player-to-player trade session.
/// </summary>
public sealed class DirectTradeEscrowParty
{
    /// <summary>
    /// Caps the offer array length; TryAddOffer refuses a ninth entry with a failure message rather
    /// than growing the array.
    /// </summary>
    public const int MaxOfferSlots = 8;

    /// <summary>
    /// Fixed-size backing store whose first _itemCount entries are the live offers, kept contiguous
    /// so OfferedItems can slice from index zero.
    /// </summary>
    private readonly TradeOfferItem[] _offeredItems = new TradeOfferItem[MaxOfferSlots];
    private int _itemCount;

    public DirectTradeEscrowParty(uint pilotId, string pilotName, PilotRpgCoordinator coordinator)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(pilotName);
        ArgumentNullException.ThrowIfNull(coordinator);
        PilotId = pilotId;
        PilotName = pilotName;
        Coordinator = coordinator;
    }

    public uint PilotId { get; }
    public string PilotName { get; }
    public PilotRpgCoordinator Coordinator { get; }

    public ReadOnlySpan<TradeOfferItem> OfferedItems => _offeredItems.AsSpan(0, _itemCount);
    public int OfferedItemCount => _itemCount;
    public long OfferedCredits { get; private set; }
    public bool IsLocked { get; private set; }
    public bool IsConfirmed { get; private set; }
    /// <summary>
    /// Commit requires this on both parties; TryConfirmTrade only confirms once both are locked,
    /// but SetConfirmed itself does not check the lock.
    /// </summary>
    public bool IsReady => IsLocked && IsConfirmed;

    /// <summary>
    /// Checks run in the order lock, capacity, quantity, then inventory, so a locked party gets the
    /// lock message even when the quantity is also bad.
    /// </summary>
    public bool TryAddOffer(int sourceSlotIndex, int quantity, out string failureReason)
    {
        if (IsLocked)
        {
            failureReason = "Offer is locked and cannot be modified.";
            return false;
        }

        if (_itemCount >= MaxOfferSlots)
        {
            failureReason = $"Cannot offer more than {MaxOfferSlots} items in direct escrow.";
            return false;
        }

        if (quantity <= 0)
        {
            failureReason = "Quantity must be positive.";
            return false;
        }

        // The item and quantity are read from the slot as it stands now; nothing here removes them
        // from the inventory.
        InventorySlot slot = Coordinator.Inventory.GetSlot(sourceSlotIndex);
        if (slot.IsEmpty || slot.Quantity < quantity)
        {
            failureReason = "Insufficient item quantity in designated source slot.";
            return false;
        }

        // Post-increment writes into the first free entry and grows the count in one step: with 3
        // offers the new one lands at index 3 and the count becomes 4.
        _offeredItems[_itemCount++] = new TradeOfferItem(sourceSlotIndex, slot.Item, quantity);
        failureReason = string.Empty;
        return true;
    }

    public bool TryRemoveOffer(int offerIndex, out string failureReason)
    {
        if (IsLocked)
        {
            failureReason = "Offer is locked and cannot be modified.";
            return false;
        }

        if (offerIndex < 0 || offerIndex >= _itemCount)
        {
            failureReason = "Invalid offer index.";
            return false;
        }

        // Shifts later entries down by one to keep the live offers contiguous, so removing index 1
        // from [a, b, c] gives [a, c].
        for (int i = offerIndex; i < _itemCount - 1; i++)
        {
            _offeredItems[i] = _offeredItems[i + 1];
        }
        // Decrements the count first, then clears the now-unused last entry so no stale offer
        // remains past the live prefix.
        _offeredItems[--_itemCount] = default;
        failureReason = string.Empty;
        return true;
    }

    public bool TrySetCreditOffer(long credits, out string failureReason)
    {
        if (IsLocked)
        {
            failureReason = "Offer is locked and cannot be modified.";
            return false;
        }

        // The bound is the pilot's credits at the moment of offering; zero is allowed and clears
        // the credit offer.
        if (credits < 0 || credits > Coordinator.Credits)
        {
            failureReason = "Invalid credit amount or insufficient funds.";
            return false;
        }

        OfferedCredits = credits;
        failureReason = string.Empty;
        return true;
    }

    public void SetLocked(bool locked) => IsLocked = locked;
    public void SetConfirmed(bool confirmed) => IsConfirmed = confirmed;
    /// <summary>
    /// Called when either offer changes and on cancellation, so an earlier lock or confirmation
    /// never carries over to changed terms.
    /// </summary>
    public void ResetLockAndConfirm()
    {
        IsLocked = false;
        IsConfirmed = false;
    }
}

/// <summary>
/// Orchestrates a direct trade and its atomic escrow transaction for two pilots.
/// </summary>
public sealed class DirectTradeEscrowSession
{
    /// <summary>
    /// Seconds during which the session rejects locking, confirming and committing after any offer
    /// change.
    /// </summary>
    public const float AntiScamDurationSeconds = 3.0f;

    public DirectTradeEscrowSession(uint pilotAId, string pilotAName, PilotRpgCoordinator coordA, uint pilotBId, string pilotBName, PilotRpgCoordinator coordB)
    {
        PartyA = new DirectTradeEscrowParty(pilotAId, pilotAName, coordA);
        PartyB = new DirectTradeEscrowParty(pilotBId, pilotBName, coordB);
    }

    public DirectTradeEscrowParty PartyA { get; }
    public DirectTradeEscrowParty PartyB { get; }
    /// <summary>
    /// Starts at zero, so a fresh session can be locked at once; only TriggerOfferModification
    /// raises it and only AdvanceTimer lowers it.
    /// </summary>
    public float AntiScamRemainingSeconds { get; private set; }
    public bool IsCompleted { get; private set; }
    public bool IsCancelled { get; private set; }
    public bool IsActive => !IsCompleted && !IsCancelled;
    public bool IsAntiScamLocked => AntiScamRemainingSeconds > 0f;

    /// <summary>
    /// Floors at zero so a large delta cannot leave a negative remainder: 1.5s remaining minus a 2s
    /// delta gives 0.
    /// </summary>
    public void AdvanceTimer(float deltaSeconds)
    {
        AntiScamRemainingSeconds = MathF.Max(0f, AntiScamRemainingSeconds - deltaSeconds);
    }

    /// <summary>
    /// The party's own checks run first, and the countdown restarts and flags reset only when the
    /// offer actually changed.
    /// </summary>
    public bool TryOfferItem(uint pilotId, int sourceSlotIndex, int quantity, out string failureReason)
    {
        if (!TryGetModifiableParty(pilotId, out DirectTradeEscrowParty party, out failureReason)) return false;
        if (!party.TryAddOffer(sourceSlotIndex, quantity, out failureReason)) return false;
        TriggerOfferModification();
        return true;
    }

    public bool TryRemoveOfferItem(uint pilotId, int offerIndex, out string failureReason)
    {
        if (!TryGetModifiableParty(pilotId, out DirectTradeEscrowParty party, out failureReason)) return false;
        if (!party.TryRemoveOffer(offerIndex, out failureReason)) return false;
        TriggerOfferModification();
        return true;
    }

    public bool TrySetCreditOffer(uint pilotId, long credits, out string failureReason)
    {
        if (!TryGetModifiableParty(pilotId, out DirectTradeEscrowParty party, out failureReason)) return false;
        if (!party.TrySetCreditOffer(credits, out failureReason)) return false;
        TriggerOfferModification();
        return true;
    }

    /// <summary>
    /// Locking does not wait for the other party, but it is rejected while the countdown runs or
    /// after the session has ended.
    /// </summary>
    public bool TryLockTrade(uint pilotId, out string failureReason)
    {
        if (!CheckOperable(out failureReason) || !TryGetParty(pilotId, out DirectTradeEscrowParty party, out failureReason)) return false;
        party.SetLocked(true);
        return true;
    }

    public bool TryConfirmTrade(uint pilotId, out string failureReason)
    {
        if (!CheckOperable(out failureReason) || !TryGetParty(pilotId, out DirectTradeEscrowParty party, out failureReason)) return false;
        // Enforces lock-before-confirm for both sides; the calling party's own lock alone is not
        // enough.
        if (!PartyA.IsLocked || !PartyB.IsLocked)
        {
            failureReason = "Both pilots must lock their offers before confirming.";
            return false;
        }
        party.SetConfirmed(true);
        return true;
    }

    /// <summary>
    /// Validates both parties' resources and executes the atomic transfer between them.
    /// </summary>
    public bool TryCommitAtomicEscrow(out string failureReason)
    {
        // Rejects commits while the countdown runs or after completion or cancellation, so a
        // session can commit at most once.
        if (!CheckOperable(out failureReason)) return false;
        if (!PartyA.IsReady || !PartyB.IsReady)
        {
            failureReason = "Both parties must lock and confirm trade terms prior to atomic commitment.";
            return false;
        }

        // Validation runs in both directions, A against B and then B against A, and the first
        // failure returns before any transfer starts.
        if (!DirectTradeEscrowValidator.ValidatePartyResources(PartyA, PartyB, out failureReason)) return false;
        if (!DirectTradeEscrowValidator.ValidatePartyResources(PartyB, PartyA, out failureReason)) return false;

        DirectTradeEscrowValidator.ExecuteAtomicTransfer(PartyA, PartyB);

        // Marking the session completed makes IsActive false, so every later offer, lock, confirm,
        // commit or cancel call fails.
        IsCompleted = true;
        return true;
    }

    /// <summary>
    /// Ends the session and clears both parties' lock and confirm flags; it fails once the session
    /// has completed or was already cancelled.
    /// </summary>
    public bool TryCancelTrade(uint pilotId, out string failureReason)
    {
        if (!IsActive)
        {
            failureReason = "Session already concluded.";
            return false;
        }

        IsCancelled = true;
        PartyA.ResetLockAndConfirm();
        PartyB.ResetLockAndConfirm();
        failureReason = string.Empty;
        return true;
    }

    /// <summary>
    /// Resetting both parties, not only the one that changed, means neither side's confirmation
    /// stands for altered terms, and the restarted countdown blocks locking again for
    /// AntiScamDurationSeconds.
    /// </summary>
    private void TriggerOfferModification()
    {
        PartyA.ResetLockAndConfirm();
        PartyB.ResetLockAndConfirm();
        AntiScamRemainingSeconds = AntiScamDurationSeconds;
    }

    /// <summary>
    /// Shared gate for lock, confirm and commit: an inactive session fails first, then a running
    /// countdown, whose message shows the remainder to one decimal, e.g. "(2.4s remaining)".
    /// </summary>
    private bool CheckOperable(out string failureReason)
    {
        if (!IsActive)
        {
            failureReason = "Trade session is inactive.";
            return false;
        }
        if (IsAntiScamLocked)
        {
            failureReason = $"Anti-scam verification countdown active ({AntiScamRemainingSeconds:F1}s remaining).";
            return false;
        }
        failureReason = string.Empty;
        return true;
    }

    /// <summary>
    /// Offer changes check only the active state, not the countdown, so offers may keep changing
    /// while it runs and each change restarts it.
    /// </summary>
    private bool TryGetModifiableParty(uint pilotId, out DirectTradeEscrowParty party, out string failureReason)
    {
        if (!IsActive)
        {
            // Out parameters must be assigned on every path; PartyA only fills that slot here, and
            // callers ignore it because the result is false.
            party = PartyA;
            failureReason = "Cannot modify offer in inactive session.";
            return false;
        }
        return TryGetParty(pilotId, out party, out failureReason);
    }

    /// <summary>
    /// Matches PartyA first, so if both parties share an id every call routes to PartyA.
    /// </summary>
    private bool TryGetParty(uint pilotId, out DirectTradeEscrowParty party, out string failureReason)
    {
        if (PartyA.PilotId == pilotId) { party = PartyA; failureReason = string.Empty; return true; }
        if (PartyB.PilotId == pilotId) { party = PartyB; failureReason = string.Empty; return true; }
        party = PartyA; failureReason = "Unrecognized trade participant."; return false;
    }
}
