using System.Runtime.CompilerServices;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Core.Inventory;

public sealed class InventoryBag
{
    public const int DefaultCapacity = 36;
    public const float MaxOverweightPenalty = 0.35f;

    private readonly InventorySlot[] _slots;

    /// <summary>
    /// Initializes a fixed-capacity inventory bag with dense, pre-allocated slot containers.
    /// </summary>
    public InventoryBag(int capacity = DefaultCapacity)
    {
        // Capacities of zero or below are raised to 1, so the bag always has at least one slot.
        Capacity = Math.Max(1, capacity);
        _slots = new InventorySlot[Capacity];
        // Fills every slot with an empty record that carries its own index, so no slot is ever
        // left as a default value.
        Clear();
    }

    public int Capacity { get; }

    /// <summary>Zero-allocation read-access handle mapping directly onto continuous managed slot blocks.</summary>
    public ReadOnlySpan<InventorySlot> Slots => _slots;

    /// <summary>Puts back slots copied earlier from <see cref="Slots"/>, undoing every change since.</summary>
    public void RestoreSlots(ReadOnlySpan<InventorySlot> saved) => saved.CopyTo(_slots);

    public void Clear()
    {
        for (var i = 0; i < _slots.Length; i++)
        {
            _slots[i] = InventorySlot.Empty(i);
        }
    }

    /// <summary>
    /// An index outside the bag gives back an empty slot carrying that index instead of throwing.
    /// </summary>
    public InventorySlot GetSlot(int index) => (uint)index < (uint)_slots.Length ? _slots[index] : InventorySlot.Empty(index);

    /// <summary>
    /// Attempts to place an item instance within slots.
    /// Returns <c>false</c> if the bag does not possess enough open structural capacity.
    /// </summary>
    public bool TryAddItem(InventoryItemData item, int quantity, out int remainingUnplaced)
    {
        remainingUnplaced = quantity;
        // Item id 0 marks an empty slot, so it can never be added.
        if (quantity <= 0 || item.ItemId == 0u) return false;

        // Step 1: Mine existing matching slot capacity (only applies to stackables)
        if (item.IsStackable)
        {
            // Existing stacks are topped up before any empty slot is used. This keeps stackables
            // together instead of spreading them across new slots.
            for (var i = 0; i < _slots.Length && remainingUnplaced > 0; i++)
            {
                InventoryStackResolver.TryFillExistingStack(ref _slots[i], item, ref remainingUnplaced);
            }
        }

        // Step 2: Consume virgin/empty placeholders
        for (var i = 0; i < _slots.Length && remainingUnplaced > 0; i++)
        {
            // A non-stackable item takes one slot per unit, so adding 3 of them uses 3 empty
            // slots.
            InventoryStackResolver.TryFillEmptySlot(ref _slots[i], i, item, ref remainingUnplaced);
        }

        return remainingUnplaced == 0;
    }

    /// <summary>
    /// Drops quantity from across matched item slots along the trailing index direction.
    /// </summary>
    public bool TryRemoveItem(uint itemId, int quantity)
    {
        // The total is checked first, so a removal either takes the full quantity or changes
        // nothing.
        if (quantity <= 0 || CountItem(itemId) < quantity) return false;

        var deductRemaining = quantity;
        // Units are taken from the highest index downward, so stacks near the front of the bag are
        // used last.
        for (var i = _slots.Length - 1; i >= 0 && deductRemaining > 0; i--)
        {
            if (!_slots[i].IsEmpty && _slots[i].Item.ItemId == itemId)
            {
                InventoryStackResolver.TryDeductFromSlot(ref _slots[i], i, ref deductRemaining);
            }
        }

        return true;
    }

    /// <summary>
    /// Takes quantity units from one slot, emptying it when none are left. Fails, changing
    /// nothing, for a bad index, an empty slot or more units than the slot holds.
    /// </summary>
    public bool TryDeductFromSlot(int slotIndex, int quantity)
    {
        if ((uint)slotIndex >= (uint)_slots.Length || quantity <= 0) return false;

        ref InventorySlot slot = ref _slots[slotIndex];
        if (slot.IsEmpty || slot.Quantity < quantity) return false;

        var remaining = quantity;
        InventoryStackResolver.TryDeductFromSlot(ref slot, slotIndex, ref remaining);
        return true;
    }

    /// <summary>
    /// Places all quantity units in one slot: an empty slot takes up to one stack (one unit of a
    /// non-stackable), a slot holding the same stackable item is topped up to its MaxStack.
    /// Anything that would not fit whole is refused and the slot is left as it was.
    /// </summary>
    public bool TryPlaceInSlot(int slotIndex, InventoryItemData item, int quantity)
    {
        if ((uint)slotIndex >= (uint)_slots.Length || quantity <= 0 || item.ItemId == 0u) return false;

        ref InventorySlot slot = ref _slots[slotIndex];
        var remaining = quantity;
        if (slot.IsEmpty)
        {
            if (quantity > (item.IsStackable ? item.MaxStack : 1)) return false;
            InventoryStackResolver.TryFillEmptySlot(ref slot, slotIndex, item, ref remaining);
            return true;
        }

        if (!item.IsStackable || slot.Item.ItemId != item.ItemId || slot.Item.MaxStack - slot.Quantity < quantity) return false;
        InventoryStackResolver.TryFillExistingStack(ref slot, item, ref remaining);
        return true;
    }

    public int CountItem(uint itemId)
    {
        var sum = 0;
        for (var i = 0; i < _slots.Length; i++)
        {
            if (!_slots[i].IsEmpty && _slots[i].Item.ItemId == itemId) sum += _slots[i].Quantity;
        }

        return sum;
    }

    /// <summary>
    /// Transfers or combines items between two slot indices.
    /// </summary>
    public bool MoveSlot(int sourceIndex, int targetIndex)
    {
        // Both indices must be inside the bag and different; otherwise nothing moves and false is
        // returned.
        if (!((uint)sourceIndex < (uint)_slots.Length && (uint)targetIndex < (uint)_slots.Length) || sourceIndex == targetIndex) return false;

        return InventoryStackResolver.TrySwapOrMerge(ref _slots[sourceIndex], ref _slots[targetIndex], sourceIndex, targetIndex);
    }

    public float ComputeTotalWeightKg()
    {
        float carryWeight = 0f;
        for (var i = 0; i < _slots.Length; i++) carryWeight += _slots[i].TotalWeightKg;
        return carryWeight;
    }

    /// <summary>
    /// Flags biomechanical speed drag scaling linked to load capacities.
    /// </summary>
    public bool EvaluateOverweightPenalty(float maxCarryWeightKg, out float penaltyFraction)
    {
        var totalWeight = ComputeTotalWeightKg();
        // A zero or negative limit gives no penalty, which also prevents dividing by zero below.
        if (totalWeight <= maxCarryWeightKg || maxCarryWeightKg <= 0f)
        {
            penaltyFraction = 0f;
            return false;
        }

        float excessWeight = totalWeight - maxCarryWeightKg;
        // The penalty reaches its cap when the load is 50% over the limit. For example, with a
        // limit of 100 kg and 125 kg carried: 25 / 50 × 0.35 = 0.175.
        float denominator = maxCarryWeightKg * 0.5f;

        // Scale penalty progressively up to the defined server limit cap (MaxOverweightPenalty = 0.35f)
        penaltyFraction = Math.Clamp((excessWeight / denominator) * MaxOverweightPenalty, 0f, MaxOverweightPenalty);
        return true;
    }
}

/// <summary>Core layout declaration matching source entity item records.</summary>
public readonly record struct InventoryItemData(
    uint ItemId,
    string Name,
    InventoryItemType ItemType,
    float UnitWeightKg,
    int MaxStack,
    EquipmentItem? EquipmentData = null)
{
    /// <summary>
    /// A MaxStack of 1 or less means each unit needs its own slot.
    /// </summary>
    public bool IsStackable => MaxStack > 1;

    /// <summary>
    /// Equipment never stacks, and it keeps its full equipment record.
    /// </summary>
    public static InventoryItemData FromEquipment(EquipmentItem eq) => new(eq.ItemId, eq.Name, InventoryItemType.Equipment, eq.WeightKg, 1, eq);

    public static InventoryItemData CreateConsumable(uint itemId, string name, float unitWeightKg = 0.5f, int maxStack = 99) =>
        new(itemId, name, InventoryItemType.Consumable, unitWeightKg, maxStack);

    public static InventoryItemData CreateMineral(uint itemId, string name, float unitWeightKg = 0.2f, int maxStack = 999) =>
        new(itemId, name, InventoryItemType.Mineral, unitWeightKg, maxStack);
}

public readonly record struct InventorySlot(
    int SlotIndex,
    InventoryItemData Item,
    int Quantity)
{
    public static InventorySlot Empty(int index) => new(index, default, 0);

    /// <summary>
    /// A slot counts as empty if its quantity is zero or less or its item id is 0, whichever field
    /// is set.
    /// </summary>
    public bool IsEmpty => Quantity <= 0 || Item.ItemId == 0u;

    /// <summary>
    /// Weight is per unit times quantity. For example, 10 minerals at 0.2 kg weigh 2 kg.
    /// </summary>
    public float TotalWeightKg => IsEmpty ? 0f : Item.UnitWeightKg * Quantity;
}

/// <summary>
/// Core merge arithmetic layout handling overflow splits, index transitions, and stack splits safely.
/// </summary>
internal static class InventoryStackResolver
{
    public static void TryFillExistingStack(ref InventorySlot slot, InventoryItemData item, ref int remaining)
    {
        // This only tops up a slot that holds the same item and still has room below its own
        // MaxStack.
        if (slot.IsEmpty || slot.Item.ItemId != item.ItemId || slot.Quantity >= slot.Item.MaxStack) return;

        var capacityRemain = slot.Item.MaxStack - slot.Quantity;
        var shift = Math.Min(capacityRemain, remaining);

        slot = slot with { Quantity = slot.Quantity + shift };
        remaining -= shift;
    }

    public static void TryFillEmptySlot(ref InventorySlot slot, int slotIndex, InventoryItemData item, ref int remaining)
    {
        if (!slot.IsEmpty) return;

        // A stackable item fills at most one full stack per empty slot.
        var allocationCount = item.IsStackable ? Math.Min(item.MaxStack, remaining) : 1;
        slot = new InventorySlot(slotIndex, item, allocationCount);
        remaining -= allocationCount;
    }

    public static void TryDeductFromSlot(ref InventorySlot slot, int slotIndex, ref int remainingToRemove)
    {
        // When a slot holds no more than the amount still owed, it is emptied completely and the
        // rest is carried on to the next slot.
        if (slot.Quantity <= remainingToRemove)
        {
            remainingToRemove -= slot.Quantity;
            slot = InventorySlot.Empty(slotIndex);
        }
        else
        {
            slot = slot with { Quantity = slot.Quantity - remainingToRemove };
            remainingToRemove = 0;
        }
    }

    public static bool TrySwapOrMerge(ref InventorySlot src, ref InventorySlot dst, int srcIndex, int dstIndex)
    {
        if (src.IsEmpty) return false;

        // Check merge profile if identities match
        if (!dst.IsEmpty && src.Item.ItemId == dst.Item.ItemId && src.Item.IsStackable)
        {
            var dstCapacityLeft = dst.Item.MaxStack - dst.Quantity;
            var transferCount = Math.Min(dstCapacityLeft, src.Quantity);

            dst = dst with { Quantity = dst.Quantity + transferCount };
            var leftover = src.Quantity - transferCount;

            // If everything fits, the source slot becomes empty. Otherwise the source keeps the
            // units that did not fit.
            src = leftover <= 0 ? InventorySlot.Empty(srcIndex) : src with { Quantity = leftover };
            return true;
        }

        // Execute outright swap transition otherwise
        (src, dst) = (dst.Quantity > 0 ? new InventorySlot(srcIndex, dst.Item, dst.Quantity) : InventorySlot.Empty(srcIndex), new InventorySlot(dstIndex, src.Item, src.Quantity));
        return true;
    }
}
