namespace BeltaZa.PeldaTor.Core.Camera;

/// <summary>
/// Memory-stable ringbuffer tracker preventing repeat near-miss shudder events for the same projectile flyby.
/// Uses only uint IDs and a pre-allocated array, with zero heap allocations after construction.
/// </summary>
public sealed class NearMissHistoryTracker
{
    public const int Capacity = 16;

    private readonly uint[] _recentIds = new uint[Capacity];
    private int _head;
    private int _count;

    /// <summary>
    /// True if the provided projectile ID was already processed within the rolling history buffer window.
    /// </summary>
    public bool Contains(uint id)
    {
        // Before the buffer fills, only the first _count slots hold recorded ids; zeroed unused
        // slots are never compared.
        int limit = _count < Capacity ? _count : Capacity;
        for (int i = 0; i < limit; i++)
        {
            if (_recentIds[i] == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Records a newly intercepted near-miss projectile ID in the ringbuffer.
    /// </summary>
    public void Record(uint id)
    {
        // Once full, the oldest id is overwritten, so an id stays detectable for only the next 16
        // records.
        _recentIds[_head] = id;
        _head = (_head + 1) % Capacity;
        if (_count < Capacity)
        {
            _count++;
        }
    }

    /// <summary>
    /// Clears ringbuffer.
    /// </summary>
    public void Clear()
    {
        // Zeroing the slots is paired with _count reset; Contains relies on _count to ignore stale
        // entries.
        Array.Clear(_recentIds, 0, Capacity);
        _head = 0;
        _count = 0;
    }
}
