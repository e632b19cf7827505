using System.Numerics;
using BeltaZa.Framework.Math;

namespace BeltaZa.Framework.Netcode.LagCompensation;

/// <summary>
/// Highly optimized, zero-allocation circular buffer storing authoritative world hitbox
/// records for lag-compensation. Features direct tick indexing and kinematic
/// sub-tick Hermite velocity-anchored interpolation.
/// </summary>
public sealed class WorldHistoryRingBuffer
{
    private readonly TickRecord[] _records;
    private readonly int _capacity;
    private readonly int _maxEntitiesPerTick;

    /// <summary>
    /// The standard server rewind clamp (12 ticks distance, corresponds to ~200ms at 60Hz).
    /// </summary>
    public const uint DefaultRewindTickClamp = 12u;

    /// <summary>
    /// The standard fixed physical delta time per simulation tick (1/60th second).
    /// </summary>
    public const float DefaultFixedDeltaTimeSeconds = 1f / 60f;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorldHistoryRingBuffer"/> class.
    /// </summary>
    /// <param name="capacity">The absolute maximum number of historical simulation ticks to buffer.</param>
    /// <param name="maxEntitiesPerTick">The absolute maximum number of hitbox records supported per tick.</param>
    public WorldHistoryRingBuffer(int capacity = 128, int maxEntitiesPerTick = 64)
    {
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(capacity, 0);
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(maxEntitiesPerTick, 0);

        _capacity = capacity;
        _maxEntitiesPerTick = maxEntitiesPerTick;
        _records = new TickRecord[capacity];

        for (int i = 0; i < capacity; i++)
        {
            _records[i] = new TickRecord(maxEntitiesPerTick);
        }
    }

    /// <summary>
    /// Gets the absolute ring buffer capacity (max historical ticks).
    /// </summary>
    public int Capacity => _capacity;

    /// <summary>
    /// Records the full set of active entity hitbox snapshots for a specific simulation tick.
    /// O(1) direct array insertion using modulo arithmetic: index = tick % capacity.
    /// </summary>
    public void RecordTick(uint tick, ReadOnlySpan<HistoricalHitboxSnapshot> entities)
    {
        // A new tick overwrites the slot of tick minus capacity, so only the last Capacity ticks
        // can be found.
        int arrayIndex = (int)(tick % (uint)_capacity);
        ref TickRecord record = ref _records[arrayIndex];

        record.Tick = tick;
        record.IsOccupied = true;

        // Entities past maxEntitiesPerTick are dropped without error; entries beyond Count from an
        // earlier tick stay in the array but are never read.
        int safeCount = System.Math.Min(entities.Length, _maxEntitiesPerTick);
        record.Count = safeCount;

        for (int i = 0; i < safeCount; i++)
        {
            record.Entities[i] = entities[i];
        }
    }

    /// <summary>
    /// Attempts to retrieve the exact integer-tick historic hitbox snapshot for a specific entity ID.
    /// </summary>
    /// <param name="tick">The target historical integer tick.</param>
    /// <param name="entityId">The network entity ID to retrieve.</param>
    /// <param name="snapshot">The retrieved historical snapshot if found.</param>
    /// <returns>True if the tick and entity ID are present inside the ring buffer; otherwise false.</returns>
    public bool TryGetEntityAtTick(uint tick, uint entityId, out HistoricalHitboxSnapshot snapshot)
    {
        int arrayIndex = (int)(tick % (uint)_capacity);
        ref TickRecord record = ref _records[arrayIndex];

        // The stored tick must match exactly, so a slot that has been overwritten by a later tick,
        // or never written, is reported as missing.
        if (record.IsOccupied && record.Tick == tick)
        {
            for (int i = 0; i < record.Count; i++)
            {
                if (record.Entities[i].EntityId == entityId)
                {
                    snapshot = record.Entities[i];
                    return true;
                }
            }
        }

        snapshot = default;
        return false;
    }

    /// <summary>
    /// Kinematic Sub-Tick Hermite Cubic Interpolation Helper.
    /// Reconstructs dynamic curve intervals with C1 continuous analytic derivatives,
    /// re-calculating heading orientation and bounding volume scaling smoothly using LERP.
    /// </summary>
    /// <param name="baseTick">The systematic integer server tick.</param>
    /// <param name="subTickAlpha">The normalized physical fractional progress [0, 1).</param>
    /// <param name="entityId">The target entity identifier.</param>
    /// <param name="interpolatedSnapshot">Outputs the continuous kinematic historical snapshot if successful.</param>
    /// <param name="fixedDeltaTimeSeconds">The physical step delta time in seconds (defaults to 1/60s).</param>
    /// <returns>True if kinematic curve reconstruction or snapshot extrapolation is successful.</returns>
    public bool TrySampleEntityAtSubTick(
        uint baseTick,
        SubTickFraction subTickAlpha,
        uint entityId,
        out HistoricalHitboxSnapshot interpolatedSnapshot,
        float fixedDeltaTimeSeconds = DefaultFixedDeltaTimeSeconds)
    {
        // A zero fraction returns the stored integer-tick snapshot unchanged, with no
        // interpolation.
        if (subTickAlpha.QuantizedValue == 0)
        {
            return TryGetEntityAtTick(baseTick, entityId, out interpolatedSnapshot);
        }

        if (!TryGetEntityAtTick(baseTick, entityId, out HistoricalHitboxSnapshot snapshotA))
        {
            interpolatedSnapshot = default;
            return false;
        }

        float t = subTickAlpha.Normalized;

        if (TryGetEntityAtTick(baseTick + 1, entityId, out HistoricalHitboxSnapshot snapshotB))
        {
            // Calculate Cubic Hermite spline position
            Vector3 interpolatedPos = CalculateHermiteCubic(
                snapshotA.Position, snapshotA.LinearVelocity,
                snapshotB.Position, snapshotB.LinearVelocity,
                t, fixedDeltaTimeSeconds);

            // Spherical SLERP for hitbox orientation and LERP for dynamic radius
            Quaternion interpolatedOri = Quaternion.Slerp(snapshotA.Orientation, snapshotB.Orientation, t);
            // The blended forward is renormalized because a lerp between two unit vectors is
            // shorter than unit length; opposite forwards would blend to zero length.
            Vector3 interpolatedForward = Vector3.Normalize(Vector3.Lerp(snapshotA.Forward, snapshotB.Forward, t));
            Vector3 blendedVelocity = Vector3.Lerp(snapshotA.LinearVelocity, snapshotB.LinearVelocity, t);
            float interpolatedRadius = float.Lerp(snapshotA.HitRadiusMeters, snapshotB.HitRadiusMeters, t);

            // The result keeps baseTick as its tick even though its position lies between ticks.
            interpolatedSnapshot = new HistoricalHitboxSnapshot(
                entityId,
                baseTick,
                interpolatedPos,
                interpolatedOri,
                interpolatedRadius,
                interpolatedForward,
                blendedVelocity);

            return true;
        }

        // Synthetic Extrapolation fallback: tick N+1 missing (e.g. high-velocity covert strafe burst or packet drop)
        float elapsedSeconds = subTickAlpha.ToElapsedSeconds(fixedDeltaTimeSeconds);
        // Without tick N+1 the position moves linearly along tick N's velocity, and orientation,
        // radius and forward are held at tick N.
        Vector3 extrapolatedPos = snapshotA.Position + (snapshotA.LinearVelocity * elapsedSeconds);

        interpolatedSnapshot = new HistoricalHitboxSnapshot(
            entityId,
            baseTick,
            extrapolatedPos,
            snapshotA.Orientation,
            snapshotA.HitRadiusMeters,
            snapshotA.Forward,
            snapshotA.LinearVelocity);

        return true;
    }

    /// <summary>
    /// Evaluates the cubic Hermite spline position tangent geometry.
    /// </summary>
    private static Vector3 CalculateHermiteCubic(
        Vector3 p0, Vector3 v0,
        Vector3 p1, Vector3 v1,
        float t, float dt)
    {
        float t2 = t * t;
        float t3 = t2 * t;

        float h00 = 2f * t3 - 3f * t2 + 1f;
        float h10 = t3 - 2f * t2 + t;
        float h01 = -2f * t3 + 3f * t2;
        float h11 = t3 - t2;

        // Velocities are in m/s and t is in tick units, so tangents are scaled by dt; at t=0 this
        // returns p0 and at t=1 it returns p1.
        return (h00 * p0) + (h10 * v0 * dt) + (h01 * p1) + (h11 * v1 * dt);
    }

    /// <summary>
    /// Dynamically clamps client reported rendered tick to prevent malicious excessive rewind lag exploits.
    /// </summary>
    public static uint ClampRewindTick(uint serverTick, uint clientRenderedTick, uint maxRewindTicks = DefaultRewindTickClamp)
    {
        // Avoids uint underflow: while serverTick is at or below maxRewindTicks, the lower bound
        // is tick 0.
        uint minAllowedTick = (uint)(serverTick > maxRewindTicks ? (int)(serverTick - maxRewindTicks) : 0);
        // A rendered tick ahead of the server is pulled back to serverTick, and one too old is
        // raised to serverTick minus maxRewindTicks.
        return System.Math.Clamp(clientRenderedTick, minAllowedTick, serverTick);
    }

    /// <summary>
    /// Clears all records stored inside the ring buffer.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < _capacity; i++)
        {
            // Only the flags are reset; entity arrays keep their old data, which is never read
            // because IsOccupied is false.
            _records[i].IsOccupied = false;
            _records[i].Count = 0;
        }
    }

    /// <summary>
    /// A mutable struct held in an array and modified through ref, so writes land in the stored
    /// slot and not in a copy.
    /// </summary>
    private struct TickRecord
    {
        public uint Tick;
        public int Count;
        public bool IsOccupied;
        public readonly HistoricalHitboxSnapshot[] Entities;

        public TickRecord(int maxEntities)
        {
            Tick = 0;
            Count = 0;
            IsOccupied = false;
            Entities = new HistoricalHitboxSnapshot[maxEntities];
        }
    }
}
