using System;

namespace BeltaZa.PeldaTor.Core.Inventory;

/// <summary>
/// Represents a single partition/section within the account-level aggregated vault warehouse.
/// Wraps an independent zero-allocation heap container (InventoryBag) along with storage type and metadata attributes.
/// </summary>
public sealed class WarehouseTab
{
    /// <summary>
    /// Default slot capacity allocated per individual warehouse storage tab.
    /// </summary>
    public const int DefaultTabCapacity = 48;

    /// <summary>
    /// Initializes a new warehouse storage tab partition.
    /// </summary>
    public WarehouseTab(int tabIndex, string title, WarehouseTabKind kind, int capacity = DefaultTabCapacity)
    {
        // TabIndex is only stored here; the vault addresses tabs by their array position.
        TabIndex = tabIndex;
        // A null title becomes an empty string, so Title is never null.
        Title = title ?? string.Empty;
        Kind = kind;
        // Tab bags are bounded by slot capacity only; they carry no weight limit.
        Bag = new InventoryBag(capacity);   
    }

    /// <summary>
    /// Gets the zero-based index identifier assigned to this warehouse tab partition.
    /// </summary>
    public int TabIndex { get; }

    /// <summary>
    /// Gets the display title assigned to this warehouse tab.
    /// </summary>
    public string Title { get; }

    /// <summary>
    /// Gets the category classification of items permitted to be stored within this tab.
    /// </summary>
    public WarehouseTabKind Kind { get; }

    /// <summary>
    /// Gets the zero-allocation inventory storage container holding the stored items for this tab.
    /// </summary>
    public InventoryBag Bag { get; }

    /// <summary>
    /// Gets or sets a value indicating whether this warehouse tab is locked (e.g., requires hub storage bay upgrades).
    /// </summary>
    public bool IsLocked { get; set; } = false;

    /// <summary>
    /// Gets a read-only span over all slots within this warehouse tab's storage bag.
    /// </summary>
    public ReadOnlySpan<InventorySlot> Slots => Bag.Slots;

    /// <summary>
    /// Clears all stored items from this warehouse tab.
    /// </summary>
    public void Clear() => Bag.Clear();
}
