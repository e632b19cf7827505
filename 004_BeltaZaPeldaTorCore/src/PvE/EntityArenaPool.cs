using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Fixed-capacity generic slot pool for <c>struct</c> entities: a
/// preallocated <c>T[]</c> reused across encounter lifetimes, with a companion int free-list
/// stack for O(1) acquire/release and a per-slot <c>bool</c> active flag for invariant checks.
/// Not thread-safe.
/// </summary>
public sealed class EntityArenaPool<T> where T : struct
{
    /// <summary>Default capacity matches the order of magnitude a combat encounter needs.</summary>
    public const int DefaultCapacity = 256;

    private readonly T[] _slots;
    private readonly int[] _freeIndices;
    private readonly bool[] _activeFlags;
    private int _freeTop;

    public EntityArenaPool(int capacity = DefaultCapacity)
    {
        // A zero capacity would leave no slot to lease, so it is rejected along with negative
        // sizes.
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(capacity);
        _slots = new T[capacity];
        _freeIndices = new int[capacity];
        _activeFlags = new bool[capacity];
        _freeTop = capacity;
        // Pre-fill descending so the first acquire returns slot 0 — pins deterministic
        // allocation order.
        for (var i = 0; i < capacity; i++)
        {
            // The free list is a stack popped from the top, so storing indices in reverse makes
            // pops come out 0, 1, 2 and so on.
            _freeIndices[i] = capacity - 1 - i;
        }
    }

    public int Capacity => _slots.Length;
    public int ActiveCount => _slots.Length - _freeTop;
    public int FreeCount => _freeTop;

    /// <summary>
    /// Attempts to lease a slot. Returns <c>false</c> when the arena is exhausted; the caller
    /// owns the failure path.
    /// </summary>
    public bool TryAcquireSlot(out int slotIndex)
    {
        if (_freeTop <= 0)
        {
            slotIndex = -1;
            return false;
        }
        _freeTop--;
        // Pops are LIFO, so a slot released last is the next one handed out.
        slotIndex = _freeIndices[_freeTop];
        _activeFlags[slotIndex] = true;
        // The slot is zeroed here as well as on release, so a leased entity always starts from
        // default(T).
        _slots[slotIndex] = default;
        return true;
    }

    /// <summary>
    /// Throws <see cref="InvalidOperationException"/> on exhaustion. Use <see cref="TryAcquireSlot"/>
    /// when the caller can recover.
    /// </summary>
    public int AcquireSlot()
    {
        if (!TryAcquireSlot(out var slot))
        {
            throw new InvalidOperationException($"EntityArenaPool<{typeof(T).Name}> capacity of {Capacity} exhausted.");
        }
        return slot;
    }

    /// <summary>
    /// Returns <c>false</c> if the slot was not active (double-release / invalid index) instead
    /// of throwing.
    /// </summary>
    public bool ReleaseSlot(int slotIndex)
    {
        // The active flag check rejects a double release, which would otherwise push one index
        // twice and let two leases share a slot.
        if (slotIndex < 0 || slotIndex >= _slots.Length || !_activeFlags[slotIndex])
        {
            return false;
        }
        _activeFlags[slotIndex] = false;
        _slots[slotIndex] = default;
        // Cannot overflow: a slot is pushed only while active, and at most Capacity slots are
        // active, so _freeTop stays at or below Capacity.
        _freeIndices[_freeTop] = slotIndex;
        _freeTop++;
        return true;
    }

    public bool IsSlotActive(int slotIndex) =>
        slotIndex >= 0 && slotIndex < _slots.Length && _activeFlags[slotIndex];

    /// <summary>
    /// Inactive or out-of-range slots throw <see cref="ArgumentOutOfRangeException"/> rather than
    /// silently returning the zeroed default — pinning the contract that callers must hold a
    /// valid active-slot index before mutating.
    /// </summary>
    public ref T GetRef(int slotIndex)
    {
        if (!IsSlotActive(slotIndex))
        {
            throw new ArgumentOutOfRangeException(nameof(slotIndex), "Slot is not active.");
        }
        // The returned ref stays valid after ReleaseSlot, and writes through it then land on a
        // free or re-leased slot.
        return ref _slots[slotIndex];
    }

    /// <summary>
    /// Zero-copy read-only view onto the underlying pool storage. Inactive slots are zeroed
    /// by <see cref="ReleaseSlot"/>.
    /// </summary>
    public ReadOnlySpan<T> Slots => _slots.AsSpan();

    /// <summary>
    /// Forces full re-initialization of every slot and the free list.
    /// </summary>
    public void Clear()
    {
        Array.Clear(_slots);
        Array.Clear(_activeFlags);
        _freeTop = _slots.Length;
        for (var i = 0; i < _slots.Length; i++)
        {
            // Rebuilt in the same reverse order as the constructor, so allocation after Clear
            // restarts at slot 0.
            _freeIndices[i] = _slots.Length - 1 - i;
        }
    }
}
