/*
 * Describes an axis-aligned box of airspace with a warning margin, and measures a point against
 * its six faces. The signed distance is positive inside and negative outside. The inward normal is
 * chosen from the same six face distances, so it points in from the face that produced the
 * distance, and on a tie the face listed first wins. Contains checks the box edges inclusively.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Zones;

public readonly record struct AirspaceBounds(
    Vector3 Min,
    Vector3 Max,
    float WarningMarginMeters)
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public float GetSignedDistanceToBoundary(Vector3 position)
    {
        float distToMinX = position.X - Min.X;
        float distToMaxX = Max.X - position.X;
        float distToMinY = position.Y - Min.Y;
        float distToMaxY = Max.Y - position.Y;
        float distToMinZ = position.Z - Min.Z;
        float distToMaxZ = Max.Z - position.Z;

        float minX = Math.Min(distToMinX, distToMaxX);
        float minY = Math.Min(distToMinY, distToMaxY);
        float minZ = Math.Min(distToMinZ, distToMaxZ);

        // Returns the smallest face distance. For a box spanning -3000 to 3000 in X, with the
        // other axes farther away, x = 2900 gives 100 and x = 3100 gives -100.
        return Math.Min(minX, Math.Min(minY, minZ));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Vector3 GetInwardBoundaryNormal(Vector3 position)
    {
        float distToMinX = position.X - Min.X;
        float distToMaxX = Max.X - position.X;
        float distToMinY = position.Y - Min.Y;
        float distToMaxY = Max.Y - position.Y;
        float distToMinZ = position.Z - Min.Z;
        float distToMaxZ = Max.Z - position.Z;

        // Starting at MaxValue lets the first finite comparison win. The strict less-than keeps
        // the earlier face on a tie, so at the exact centre of a cube the result is +X.
        float minDistance = float.MaxValue;
        Vector3 normal = Vector3.UnitY;

        if (distToMinX < minDistance) { minDistance = distToMinX; normal = Vector3.UnitX; }
        if (distToMaxX < minDistance) { minDistance = distToMaxX; normal = -Vector3.UnitX; }
        if (distToMinY < minDistance) { minDistance = distToMinY; normal = Vector3.UnitY; }
        if (distToMaxY < minDistance) { minDistance = distToMaxY; normal = -Vector3.UnitY; }
        if (distToMinZ < minDistance) { minDistance = distToMinZ; normal = Vector3.UnitZ; }
        if (distToMaxZ < minDistance) { minDistance = distToMaxZ; normal = -Vector3.UnitZ; }

        return normal;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Contains(Vector3 position)
    {
        // Every face is inclusive, so a point exactly on the boundary counts as inside, which
        // matches Evaluate treating a distance of 0 as Warning.
        return position.X >= Min.X && position.X <= Max.X &&
               position.Y >= Min.Y && position.Y <= Max.Y &&
               position.Z >= Min.Z && position.Z <= Max.Z;
    }
}
