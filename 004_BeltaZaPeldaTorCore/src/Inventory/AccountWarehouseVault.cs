using System;

namespace BeltaZa.PeldaTor.Core.Inventory;

/// <summary>
/// Represents a 100% headless, zero-allocation orchestration container that aggregates multiple independent warehouse tab containers and shared account credits.
/// Manages inter-tab transfers and shared credit balances.
/// </summary>
public sealed class AccountWarehouseVault
{
    /// <summary>
    /// The vault keeps the caller's array, not a copy, so tab positions here are the indices every
    /// Try method takes; TabIndex on each tab is not consulted.
    /// </summary>
    private readonly WarehouseTab[] _tabs;

    /// <summary>
    /// Initializes a new account-level storage vault containing a defined count of pre-allocated storage tabs.
    /// </summary>
    /// <param name="tabs">Array containing configured warehouse storage instances.</param>
    public AccountWarehouseVault(WarehouseTab[] tabs)
    {
        // Only the array reference is checked; null elements inside it are accepted and would fail
        // later when a method reaches that tab.
        ArgumentNullException.ThrowIfNull(tabs, nameof(tabs));
        _tabs = tabs;
    }

    /// <summary>
    /// Gets the total storage partition count instantiated within the account storage layout.
    /// </summary>
    public int TabCount => _tabs.Length;

    /// <summary>
    /// Gets the shared account-level reserve storage credits balance pool.
    /// </summary>
    public long StoredCredits { get; private set; } = 0L;

    /// <summary>
    /// Factory method constructing a fully pre-configured storage layout containing general, armory, and ore partitions.
    /// </summary>
    public static AccountWarehouseVault CreateDefault()
    {
        // Each tab's position in this array is its index, matching the TabIndex passed to its
        // constructor.
        var defaultTabs = new[]
        {
            new WarehouseTab(0, "General Cargo", WarehouseTabKind.General, capacity: 48),
            new WarehouseTab(1, "Fleet Armory", WarehouseTabKind.Armory, capacity: 48),
            new WarehouseTab(2, "Mineral Silo", WarehouseTabKind.RawMinerals, capacity: 48),
            new WarehouseTab(3, "Account Shared", WarehouseTabKind.AccountShared, capacity: 48)
        };

        return new AccountWarehouseVault(defaultTabs);
    }

    /// <summary>
    /// Returns the isolated storage tab instance matching the requested tab index.
    /// </summary>
    public WarehouseTab GetTab(int tabIndex)
    {
        // The unsigned cast folds the negative-index check into the upper-bound check: -1 becomes
        // a very large value and fails the comparison.
        if ((uint)tabIndex >= (uint)_tabs.Length)
            throw new ArgumentOutOfRangeException(nameof(tabIndex));
            
        return _tabs[tabIndex];
    }

    /// <summary>
    /// Transfers items directly from a character's inventory bag slot into a specific warehouse tab configuration.
    /// </summary>
    public WarehouseTransferResult TryDeposit(InventoryBag playerBag, int bagSlotIndex, int targetTabIndex, int targetSlotIndex = -1, int quantity = 1)
    {
        ArgumentNullException.ThrowIfNull(playerBag, nameof(playerBag));

        // Unlike GetTab, a bad tab index here yields a result code rather than an exception.
        if ((uint)targetTabIndex >= (uint)_tabs.Length)
            return WarehouseTransferResult.InvalidIndex;

        var targetTab = _tabs[targetTabIndex];
        if (targetTab.IsLocked)
            return WarehouseTransferResult.TabLocked;

        // Bag slot index validation is left to InventoryBag.GetSlot.
        var srcSlot = playerBag.GetSlot(bagSlotIndex);
        if (srcSlot.IsEmpty)
            return WarehouseTransferResult.SourceEmpty;

        // Rejects zero, negative and over-large quantities before any item moves, so the resolver
        // never has to check them.
        if (quantity <= 0 || srcSlot.Quantity < quantity)
            return WarehouseTransferResult.InsufficientQuantity;

        // A negative target slot means "place anywhere", with merging into existing stacks first;
        // any non-negative value must name a real slot.
        return targetSlotIndex < 0 
            ? WarehouseTransferResolver.DepositAny(playerBag, bagSlotIndex, srcSlot, targetTab, quantity)
            : WarehouseTransferResolver.DepositSpecific(playerBag, bagSlotIndex, srcSlot, targetTab, targetSlotIndex, quantity);
    }

    /// <summary>
    /// Retrieves stored inventory elements back into the player's tactical inventory bag.
    /// </summary>
    public WarehouseTransferResult TryWithdraw(int sourceTabIndex, int sourceSlotIndex, InventoryBag playerBag, int targetBagSlotIndex = -1, int quantity = 1)
    {
        ArgumentNullException.ThrowIfNull(playerBag, nameof(playerBag));

        if ((uint)sourceTabIndex >= (uint)_tabs.Length)
            return WarehouseTransferResult.InvalidIndex;

        var sourceTab = _tabs[sourceTabIndex];
        if (sourceTab.IsLocked)
            return WarehouseTransferResult.TabLocked;

        // The lock check runs before the slot read, so a locked tab reports TabLocked even when
        // the slot is empty.
        var srcSlot = sourceTab.Bag.GetSlot(sourceSlotIndex);
        if (srcSlot.IsEmpty)
            return WarehouseTransferResult.SourceEmpty;

        if (quantity <= 0 || srcSlot.Quantity < quantity)
            return WarehouseTransferResult.InsufficientQuantity;

        return targetBagSlotIndex < 0
            ? WarehouseTransferResolver.WithdrawAny(sourceTab, sourceSlotIndex, srcSlot, playerBag, quantity)
            : WarehouseTransferResolver.WithdrawSpecific(sourceTab, sourceSlotIndex, srcSlot, playerBag, targetBagSlotIndex, quantity);
    }

    /// <summary>
    /// Transfers items between separate storage tab partitions seamlessly.
    /// </summary>
    public WarehouseTransferResult TryTransferBetweenTabs(int sourceTabIndex, int sourceSlotIndex, int targetTabIndex, int targetSlotIndex = -1, int quantity = 1)
    {
        // Source and target may be the same tab; that case is not rejected here.
        if ((uint)sourceTabIndex >= (uint)_tabs.Length || (uint)targetTabIndex >= (uint)_tabs.Length)
            return WarehouseTransferResult.InvalidIndex;

        var sourceTab = _tabs[sourceTabIndex];
        var targetTab = _tabs[targetTabIndex];

        // A lock on either side blocks the transfer.
        if (sourceTab.IsLocked || targetTab.IsLocked)
            return WarehouseTransferResult.TabLocked;

        var srcSlot = sourceTab.Bag.GetSlot(sourceSlotIndex);
        if (srcSlot.IsEmpty)
            return WarehouseTransferResult.SourceEmpty;

        if (quantity <= 0 || srcSlot.Quantity < quantity)
            return WarehouseTransferResult.InsufficientQuantity;

        return WarehouseTransferResolver.TransferTab(sourceTab, sourceSlotIndex, srcSlot, targetTab, targetSlotIndex, quantity);
    }

    /// <summary>
    /// Deposits credits from a character wallet into shared account storage credits stockpile.
    /// </summary>
    public bool TryDepositCredits(long amount, ref long playerCredits)
    {
        // A zero or negative amount is refused, so credits can never flow backwards through a
        // deposit. The player's balance is checked before anything changes.
        if (amount <= 0 || playerCredits < amount)
            return false;

        playerCredits -= amount;
        StoredCredits += amount;
        return true;
    }

    /// <summary>
    /// Withdraws credits from shared account storage credits stockpile into a character wallet.
    /// </summary>
    public bool TryWithdrawCredits(long amount, ref long playerCredits)
    {
        // Both balances change together, or neither does.
        if (amount <= 0 || StoredCredits < amount)
            return false;

        StoredCredits -= amount;
        playerCredits += amount;
        return true;
    }
}
