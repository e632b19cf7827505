/*
 * Runs one two-pilot trade as a state machine: Initiated, then ItemsOffered, Confirmed and Locked,
 * ending in Completed or Cancelled. Every offer edit is checked by TryGetModifiableParty and then
 * by the party's own method. Only a successful edit calls ResetConfirmations, so both pilots must
 * confirm again. Confirming and locking are tracked per party, and the session state moves only
 * once both parties have done it. TryExecuteSwap runs the swap validator before the execution
 * helper, and a failed validation cancels the session.
 */
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Encapsulates the peer-to-peer trading session lifecycle state machine.
/// Governs the bounded offer staging, confirmations, and atomic commit safety.
/// </summary>
public sealed class P2PTradeExchangeSession
{
    /// <summary>
    /// Builds both party states around their coordinators. The party constructor throws on a null
    /// coordinator, so a session never holds a party without one.
    /// </summary>
    public P2PTradeExchangeSession(
        uint pilotAId,
        string pilotAName,
        PilotRpgCoordinator coordA,
        uint pilotBId,
        string pilotBName,
        PilotRpgCoordinator coordB)
    {
        PartyA = new P2PTradePartyState(pilotAId, pilotAName, coordA);
        PartyB = new P2PTradePartyState(pilotBId, pilotBName, coordB);
        State = P2PTradeSessionState.Initiated;
    }

    public P2PTradePartyState PartyA { get; }

    public P2PTradePartyState PartyB { get; }

    /// <summary>
    /// State is set only inside this class. Completed and Cancelled are terminal, because every
    /// public method refuses to act once either is reached.
    /// </summary>
    public P2PTradeSessionState State { get; private set; }

    public bool TryOfferItem(
        uint pilotId,
        int sourceSlotIndex,
        int quantity,
        out string failureReason)
    {
        if (!TryGetModifiableParty(pilotId, out P2PTradePartyState? party, out failureReason))
        {
            return false;
        }

        // A rejected offer returns before ResetConfirmations, so existing confirmations and the
        // state survive a failed edit.
        if (!party.TryAddOffer(sourceSlotIndex, quantity, out failureReason))
        {
            return false;
        }

        ResetConfirmations();
        return true;
    }

    public bool TryRemoveOfferItem(
        uint pilotId,
        int offerIndex,
        out string failureReason)
    {
        if (!TryGetModifiableParty(pilotId, out P2PTradePartyState? party, out failureReason))
        {
            return false;
        }

        if (!party.TryRemoveOffer(offerIndex, out failureReason))
        {
            return false;
        }

        ResetConfirmations();
        return true;
    }

    public bool TrySetCreditOffer(
        uint pilotId,
        long credits,
        out string failureReason)
    {
        if (!TryGetModifiableParty(pilotId, out P2PTradePartyState? party, out failureReason))
        {
            return false;
        }

        if (!party.TrySetCreditOffer(credits, out failureReason))
        {
            return false;
        }

        ResetConfirmations();
        return true;
    }

    /// <summary>
    /// Transitions the acting pilot's session to confirmed terms.
    /// Once both parties confirm, the session transitions to Confirmed.
    /// </summary>
    public bool TryConfirmTrade(uint pilotId, out string failureReason)
    {
        // Confirming is allowed in Initiated, ItemsOffered and Confirmed. A repeated confirmation
        // by the same pilot only sets the flag again and still succeeds.
        if (State is P2PTradeSessionState.Locked
            or P2PTradeSessionState.Completed
            or P2PTradeSessionState.Cancelled)
        {
            failureReason = "Cannot confirm trade in current session state.";
            return false;
        }

        P2PTradePartyState? party = ResolveParty(pilotId);
        if (party is null)
        {
            failureReason = "Unrecognized pilot session participant.";
            return false;
        }

        party.SetConfirmed(true);

        // The state reaches Confirmed only when the second flag is set. An accepted edit in
        // between clears both flags through ResetConfirmations.
        if (PartyA.IsConfirmed && PartyB.IsConfirmed)
        {
            State = P2PTradeSessionState.Confirmed;
        }

        failureReason = string.Empty;
        return true;
    }

    /// <summary>
    /// Transitions the acting pilot's session to a locked state.
    /// Both parties must be confirmed before locking is allowed.
    /// </summary>
    public bool TryLockTrade(uint pilotId, out string failureReason)
    {
        if (State != P2PTradeSessionState.Confirmed)
        {
            failureReason = "Both pilots must confirm terms before the trade can be locked.";
            return false;
        }

        P2PTradePartyState? party = ResolveParty(pilotId);
        if (party is null)
        {
            failureReason = "Unrecognized pilot session participant.";
            return false;
        }

        // While only one party has locked, the state stays Confirmed. That party's own IsLocked
        // check then rejects its further edits.
        party.SetLocked(true);

        if (PartyA.IsLocked && PartyB.IsLocked)
        {
            State = P2PTradeSessionState.Locked;
        }

        failureReason = string.Empty;
        return true;
    }

    /// <summary>
    /// Performs the final atomic commit execution once both parties are locked.
    /// Validates inventory reachability and credit balances prior to swapping assets.
    /// </summary>
    public bool TryExecuteSwap(out string failureReason)
    {
        if (State != P2PTradeSessionState.Locked)
        {
            failureReason = "Trade must be locked by both parties before completion.";
            return false;
        }

        // A validation failure cancels the session outright, so a locked trade that fails the
        // final checks cannot be retried. The pilots must open a new session.
        if (!P2PTradeSwapValidator.ValidateSwap(PartyA, PartyB, out failureReason))
        {
            State = P2PTradeSessionState.Cancelled;
            return false;
        }

        // The helper runs only after every validator check has passed, and Completed is set after
        // it returns.
        P2PTradeAtomicExecutionHelper.ExecuteSwap(PartyA, PartyB);

        State = P2PTradeSessionState.Completed;
        failureReason = string.Empty;
        return true;
    }

    public bool TryCancelTrade(uint pilotId, out string failureReason)
    {
        // Cancelling is accepted from any non-terminal state, including Locked.
        if (State is P2PTradeSessionState.Completed or P2PTradeSessionState.Cancelled)
        {
            failureReason = "Trade session has already concluded.";
            return false;
        }

        State = P2PTradeSessionState.Cancelled;
        failureReason = string.Empty;
        return true;
    }

    /// <summary>
    /// Allows edits in Initiated, ItemsOffered and Confirmed. A Confirmed session is still editable
    /// here, and the edit then pulls it back to ItemsOffered.
    /// </summary>
    private bool TryGetModifiableParty(uint pilotId, out P2PTradePartyState? party, out string failureReason)
    {
        party = null;
        if (State is P2PTradeSessionState.Completed or P2PTradeSessionState.Cancelled or P2PTradeSessionState.Locked)
        {
            failureReason = "Cannot modify offer while trade is locked, completed, or cancelled.";
            return false;
        }

        party = ResolveParty(pilotId);
        if (party is null)
        {
            failureReason = "Unrecognized pilot session participant.";
            return false;
        }

        failureReason = string.Empty;
        return true;
    }

    /// <summary>
    /// Clears only the confirmation flags and leaves lock flags as they are. Dropping to
    /// ItemsOffered even from Confirmed forces both pilots to re-confirm the changed terms before
    /// locking.
    /// </summary>
    private void ResetConfirmations()
    {
        PartyA.ResetConfirmation();
        PartyB.ResetConfirmation();
        State = P2PTradeSessionState.ItemsOffered;
    }

    /// <summary>
    /// Party A is matched first, so if both parties share a pilot id, only A is ever resolved.
    /// </summary>
    private P2PTradePartyState? ResolveParty(uint pilotId)
    {
        if (PartyA.PilotId == pilotId) return PartyA;
        if (PartyB.PilotId == pilotId) return PartyB;
        return null;
    }
}
