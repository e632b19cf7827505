/*
 * Checks before a swap whether both parties can still honour their offers. ValidateSwap runs
 * credit checks, then offered-item checks, then capacity checks, each for party A before party B.
 * The || operators stop at the first failing check, so failureReason carries that failure's
 * message.
 */
using System;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Performs safety checks to ensure an atomic trade commit respects all invariants.
/// </summary>
public static partial class P2PTradeSwapValidator
{
    public static bool ValidateSwap(
        P2PTradePartyState partyA,
        P2PTradePartyState partyB,
        out string failureReason)
    {
        ArgumentNullException.ThrowIfNull(partyA);
        ArgumentNullException.ThrowIfNull(partyB);

        if (!ValidateCredits(partyA, out failureReason) || !ValidateCredits(partyB, out failureReason))
        {
            return false;
        }

        if (!ValidateOfferedItems(partyA, out failureReason) || !ValidateOfferedItems(partyB, out failureReason))
        {
            return false;
        }

        // Capacity is checked with the two parties passed in both orders, and the second call runs
        // only if the first passed.
        if (!ValidateCapacity(partyA, partyB, out failureReason) || !ValidateCapacity(partyB, partyA, out failureReason))
        {
            return false;
        }

        failureReason = string.Empty;
        return true;
    }

    private static bool ValidateCredits(P2PTradePartyState party, out string failureReason)
    {
        // Adapts a party to the coordinator-based overload by passing the pilot name and the
        // currently offered credit amount.
        return ValidateCredits(party.Coordinator, party.PilotName, party.OfferedCredits, out failureReason);
    }
}
