namespace BeltaZa.PeldaTor.Core.Persistence;

/// <summary>
/// Persistent record of a player's market consignment listing and whether it has sold.
/// </summary>
public sealed record MarketConsignmentRecord(
    ulong ListingId,
    ulong SellerPilotId,
    uint ItemId,
    int UpgradeLevel,
    long PriceCredits,
    long ExpirationUtcTimestamp,
    bool IsSold);
