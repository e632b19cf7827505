using System;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Commit checks and transfer for <see cref="DirectTradeEscrowSession"/>. The direct escrow trade
/// follows the P2P trade rules, so both run through P2PTradeSwapValidator and
/// P2PTradeAtomicExecutionHelper.
/// </summary>
public static class DirectTradeEscrowValidator
{
    /// <summary>
    /// The sender can pay the credits and still holds the items it offers, and the receiver has
    /// room for them.
    /// </summary>
    public static bool ValidatePartyResources(DirectTradeEscrowParty sender, DirectTradeEscrowParty receiver, out string failureReason)
    {
        ArgumentNullException.ThrowIfNull(sender);
        ArgumentNullException.ThrowIfNull(receiver);

        return P2PTradeSwapValidator.ValidateCredits(sender.Coordinator, sender.PilotName, sender.OfferedCredits, out failureReason)
            && P2PTradeSwapValidator.ValidateOfferedItems(sender.Coordinator.Inventory, sender.PilotName, sender.OfferedItems, out failureReason)
            && P2PTradeSwapValidator.ValidateCapacity(receiver.Coordinator.Inventory, receiver.PilotName, receiver.OfferedItems, sender.OfferedItems, out failureReason);
    }

    public static void ExecuteAtomicTransfer(DirectTradeEscrowParty partyA, DirectTradeEscrowParty partyB)
    {
        ArgumentNullException.ThrowIfNull(partyA);
        ArgumentNullException.ThrowIfNull(partyB);

        P2PTradeAtomicExecutionHelper.ExecuteSwap(
            partyA.Coordinator, partyA.OfferedItems, partyA.OfferedCredits,
            partyB.Coordinator, partyB.OfferedItems, partyB.OfferedCredits);
    }
}
