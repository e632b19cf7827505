using System.Collections.Generic;

namespace BeltaZa.PeldaTor.Core.Persistence;

/// <summary>
/// Credits and items a pilot has not yet collected, kept per pilot until claimed.
/// </summary>
public sealed record EscrowMailboxRecord(
    ulong PilotId,
    long UnclaimedCredits,
    IReadOnlyList<PersistentItemRecord> UnclaimedItems);

/// <summary>
/// Stock one trader holds of one item, with the UTC time of its next restock.
/// </summary>
public sealed record MerchantStockRecord(
    uint TraderId,
    uint ItemId,
    int AvailableStock,
    long NextRestockUtcTimestamp);

public sealed record PilotBuybackHistoryRecord(
    ulong PilotId,
    IReadOnlyList<PersistentItemRecord> RecentSoldItems);

public readonly record struct PersistentSquadronMemberRecord(
    ulong PilotId,
    string Callsign,
    byte RoleId,
    long ContributionPoints);
