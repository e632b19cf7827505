/*
 * Lists peer-to-peer trade session states, running from Initiated to Completed or Cancelled.
 */
namespace BeltaZa.PeldaTor.Core.Trading;

public enum P2PTradeSessionState
{
    Initiated = 0,
    ItemsOffered = 1,
    Confirmed = 2,
    Locked = 3,
    Completed = 4,
    Cancelled = 5
}
