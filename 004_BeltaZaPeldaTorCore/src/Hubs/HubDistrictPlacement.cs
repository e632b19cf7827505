using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Placement of a concourse district: its centre, half extents, facing and the piece keys used to dress it.
/// </summary>
public readonly record struct HubDistrictPlacement(
    HubConcourseDistrictKind District,
    string DistrictTitle,
    Vector3 CenterPosition,
    Vector3 HalfExtents,
    float FacingYawRad,
    string PrimaryPieceKey,
    string AccentPieceKey)
{
    /// <summary>
    /// The "in" modifier passes the other placement by readonly reference, so the struct is not
    /// copied for each check.
    /// </summary>
    public bool Overlaps(in HubDistrictPlacement other)
    {
        // Axis-aligned box test that ignores FacingYawRad. Strict less-than means boxes that only
        // touch on a face do not overlap; for example, centres 4 apart on X with half extents 2
        // and 2 give 4 < 4, which is false.
        return MathF.Abs(CenterPosition.X - other.CenterPosition.X) < (HalfExtents.X + other.HalfExtents.X)
            && MathF.Abs(CenterPosition.Y - other.CenterPosition.Y) < (HalfExtents.Y + other.HalfExtents.Y)
            && MathF.Abs(CenterPosition.Z - other.CenterPosition.Z) < (HalfExtents.Z + other.HalfExtents.Z);
    }
}
