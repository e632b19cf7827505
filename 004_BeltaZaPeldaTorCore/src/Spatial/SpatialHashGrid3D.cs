using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Spatial;

/// <summary>
/// Immutable coordinate representation of an entity registered in the 3D spatial hash grid.
/// </summary>
public readonly record struct SpatialEntityEntry(
    uint EntityId,
    byte FactionId,
    Vector3 Position,
    float RadiusMeters);

/// <summary>
/// Cache-coherent 3D Spatial Hash Grid for the server simulation.
///
/// Uses preallocated arrays, so inserts and queries do not allocate at runtime.
///
/// Uses a 3D hash function (prime multiplier hashing) over 3D cell coordinates:
///   hash = ((cellX * P1) ^ (cellY * P2) ^ (cellZ * P3)) & mask
///
/// Entities are stored in one dense array, chained per grid bucket,
/// to keep cell range sweeps cache friendly.
/// </summary>
public sealed class SpatialHashGrid3D
{
    private const float DefaultCellSizeMeters = 128.0f;
    private const int DefaultBucketCount = 1024;
    private const int DefaultMaxEntities = 1024;

    private readonly float _cellSize;
    private readonly float _inverseCellSize;
    private readonly int _bucketMask;

    // Flat dense arrays with chain pointers to minimize heap allocations
    private readonly int[] _cellHeads;
    private readonly int[] _nextInCell;
    private readonly SpatialEntityEntry[] _entries;

    private int _count;
    private float _maxRadiusMeters;

    public SpatialHashGrid3D(
        float cellSizeMeters = DefaultCellSizeMeters,
        int bucketCount = DefaultBucketCount,
        int maxEntities = DefaultMaxEntities)
    {
        // The lower bound keeps the inverse cell size finite.
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(cellSizeMeters, 0.001f);
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(bucketCount, 0);
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(maxEntities, 0);

        // Round bucket count up to next power of 2 for fast bitwise masking
        int capacity = 1;
        // Rounds up to a power of two so the mask below can replace a modulo, e.g. 1000 becomes
        // 1024 and the mask 1023.
        while (capacity < bucketCount)
        {
            capacity <<= 1;
        }

        _cellSize = cellSizeMeters;
        _inverseCellSize = 1.0f / cellSizeMeters;
        _bucketMask = capacity - 1;

        _cellHeads = new int[capacity];
        _nextInCell = new int[maxEntities];
        _entries = new SpatialEntityEntry[maxEntities];

        // -1 marks an empty bucket chain; zero would point at the first entry.
        Array.Fill(_cellHeads, -1);
        _count = 0;
    }

    public float CellSizeMeters => _cellSize;
    public int Count => _count;
    public int Capacity => _entries.Length;

    /// <summary>
    /// Clears all registered entities in O(BucketCount) time.
    /// </summary>
    public void Clear()
    {
        // Chain links in _nextInCell need no reset because every insert overwrites the link of the
        // node it writes.
        Array.Fill(_cellHeads, -1);
        _maxRadiusMeters = 0f;
        _count = 0;
    }

    /// <summary>
    /// Tries to register a tactical entity into the coordinate grid.
    /// </summary>
    public bool TryInsert(uint entityId, byte factionId, Vector3 position, float radiusMeters)
    {
        if (_count >= _entries.Length)
        {
            return false;
        }

        // Floor rather than truncation keeps negative coordinates in their own cell, e.g. X -10
        // with 128 m cells gives cell -1, not 0.
        int cellX = (int)MathF.Floor(position.X * _inverseCellSize);
        int cellY = (int)MathF.Floor(position.Y * _inverseCellSize);
        int cellZ = (int)MathF.Floor(position.Z * _inverseCellSize);

        int bucketIdx = ComputeBucketIndex(cellX, cellY, cellZ);
        // Entries are appended densely, so single entities cannot be removed; the grid is rebuilt
        // through Clear.
        int nodeIdx = _count;

        _entries[nodeIdx] = new SpatialEntityEntry(entityId, factionId, position, radiusMeters);
        // New entries are pushed at the head of the bucket chain, so chains list newest first.
        _nextInCell[nodeIdx] = _cellHeads[bucketIdx];
        _cellHeads[bucketIdx] = nodeIdx;
        _count++;
        _maxRadiusMeters = MathF.Max(_maxRadiusMeters, radiusMeters);

        return true;
    }

    /// <summary>
    /// Queries spatial registry for tactical entities inside a sphere without allocating.
    /// </summary>
    public int QuerySphere(Vector3 center, float radiusMeters, Span<SpatialEntityEntry> results, byte excludeFactionId = 0)
    {
        if (_count == 0 || results.Length == 0)
        {
            return 0;
        }

        // Calculate cell bounding box, widened by the largest registered entity radius
        float reach = radiusMeters + _maxRadiusMeters;
        int minCellX = (int)MathF.Floor((center.X - reach) * _inverseCellSize);
        int maxCellX = (int)MathF.Floor((center.X + reach) * _inverseCellSize);
        int minCellY = (int)MathF.Floor((center.Y - reach) * _inverseCellSize);
        int maxCellY = (int)MathF.Floor((center.Y + reach) * _inverseCellSize);
        int minCellZ = (int)MathF.Floor((center.Z - reach) * _inverseCellSize);
        int maxCellZ = (int)MathF.Floor((center.Z + reach) * _inverseCellSize);

        int written = 0;

        // Every loop stops once results is full; the remaining matches are dropped without notice.
        for (int cx = minCellX; cx <= maxCellX && written < results.Length; cx++)
        {
            for (int cy = minCellY; cy <= maxCellY && written < results.Length; cy++)
            {
                for (int cz = minCellZ; cz <= maxCellZ && written < results.Length; cz++)
                {
                    ScanBucket(cx, cy, cz, in center, radiusMeters, excludeFactionId, results, ref written);
                }
            }
        }

        return written;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void ScanBucket(
        int cellX, int cellY, int cellZ,
        in Vector3 center, float radiusMeters, byte excludeFactionId,
        Span<SpatialEntityEntry> results, ref int written)
    {
        int bucketIdx = ComputeBucketIndex(cellX, cellY, cellZ);
        int nodeIdx = _cellHeads[bucketIdx];

        while (nodeIdx != -1 && written < results.Length)
        {
            ref readonly SpatialEntityEntry entry = ref _entries[nodeIdx];
            // Faction 0 means no exclusion, so entities of faction 0 can never be filtered out.
            if (excludeFactionId != 0 && entry.FactionId == excludeFactionId)
            {
                nodeIdx = _nextInCell[nodeIdx];
                continue;
            }

            // Buckets are shared by colliding cells; only report entries from the scanned cell
            if ((int)MathF.Floor(entry.Position.X * _inverseCellSize) != cellX
                || (int)MathF.Floor(entry.Position.Y * _inverseCellSize) != cellY
                || (int)MathF.Floor(entry.Position.Z * _inverseCellSize) != cellZ)
            {
                nodeIdx = _nextInCell[nodeIdx];
                continue;
            }

            // Counts a hit when the spheres overlap, e.g. query radius 10 and entity radius 2
            // match up to 12 m away.
            float combinedRadius = radiusMeters + entry.RadiusMeters;
            float distanceSq = (entry.Position - center).LengthSquared();

            if (distanceSq <= combinedRadius * combinedRadius)
            {
                results[written++] = entry;
            }

            nodeIdx = _nextInCell[nodeIdx];
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int ComputeBucketIndex(int cellX, int cellY, int cellZ)
    {
        // Prime number multipliers mix 3D coordinates into hash buckets
        uint hash = unchecked((uint)((cellX * 73856093) ^ (cellY * 19349663) ^ (cellZ * 83492791)));
        return (int)hash & _bucketMask;
    }
}
