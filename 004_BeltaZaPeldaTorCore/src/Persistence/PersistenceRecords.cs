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

/// <summary>
/// One item instance as stored in a profile, mailbox, vault or buyback list.
/// </summary>
public readonly record struct PersistentItemRecord(
    ulong InstanceId,
    uint ItemId,
    int SlotIndex,
    int UpgradeLevel,
    uint AcquiredSector,
    uint AcquiredShipClass,
    long AcquiredUtcUnix,
    int Durability,
    int Quantity);

/// <summary>
/// One write-ahead log line: the pilot, the kind of change ("LevelUp", "AddCredits") and its payload.
/// </summary>
public readonly record struct WalTransactionEntry(
    ulong PilotId,
    string TransactionType,
    string PayloadJson);

/// <summary>
/// One gear or cargo slot of a saved pilot.
/// </summary>
public readonly record struct PilotGearSlotRecord(
    int SlotIndex,
    uint ItemId,
    int UpgradeLevel,
    int Quantity);
