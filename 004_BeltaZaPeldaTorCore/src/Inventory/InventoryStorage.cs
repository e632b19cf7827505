/*
 * Declares the warehouse tab kinds and the result codes a warehouse transfer reports.
 */
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Events;
using BeltaZa.PeldaTor.Core.Persistence;
using BeltaZa.PeldaTor.Core.Weapons;

namespace BeltaZa.PeldaTor.Core.Inventory;

public enum WarehouseTabKind
{
    General = 0,
    Armory = 1,
    RawMinerals = 2,
    AccountShared = 3
}

public enum WarehouseTransferResult
{
    /// <summary>
    /// Success is zero, so a default result reads as success, and every failure code is nonzero.
    /// </summary>
    Success = 0,
    SourceEmpty = 1,
    DestinationFull = 2,
    InsufficientQuantity = 3,
    InvalidIndex = 4,
    TabLocked = 5
}
