namespace BeltaZa.Framework.Netcode;

/// <summary>
/// Fixed-capacity ring buffer for per-tick state, indexed by simulation tick.
/// Writes wrap around the capacity instead of growing without bound.
/// </summary>
public sealed class TickRingBuffer<T> where T : struct
{
    private readonly T[] _entries;
    /// <summary>
    /// Stored beside each slot's value so a read can tell the tick it asked for from an older or
    /// newer tick that maps to the same slot.
    /// </summary>
    private readonly uint[] _ticks;
    /// <summary>
    /// Needed because a zero tick is indistinguishable from an unwritten slot; Clear resets only
    /// this array, leaving stale values and ticks unreachable.
    /// </summary>
    private readonly bool[] _occupied;

    public TickRingBuffer(int capacity)
    {
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(capacity, 0);
        Capacity = capacity;
        _entries = new T[capacity];
        _ticks = new uint[capacity];
        _occupied = new bool[capacity];
    }

    public int Capacity { get; }

    /// <summary>Stores the value for the tick, overwriting whatever occupied its slot.</summary>
    public void Write(uint tick, in T value)
    {
        // Unsigned modulo keeps the slot in range for every tick; with capacity 64, ticks 5 and 69
        // share slot 5.
        var slot = (int)(tick % (uint)Capacity);
        _entries[slot] = value;
        _ticks[slot] = tick;
        _occupied[slot] = true;
    }

    /// <summary>
    /// Fetches the value written for the exact tick. Returns <see langword="false"/> when the
    /// slot was never written or has since been overwritten by another tick.
    /// </summary>
    public bool TryRead(uint tick, out T value)
    {
        var slot = (int)(tick % (uint)Capacity);
        if (_occupied[slot] && _ticks[slot] == tick)
        {
            value = _entries[slot];
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>Forgets every entry.</summary>
    public void Clear() => Array.Clear(_occupied);
}
