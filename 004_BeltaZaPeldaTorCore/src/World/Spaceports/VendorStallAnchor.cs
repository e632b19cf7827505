using System.Numerics;

namespace BeltaZa.PeldaTor.Core.World.Spaceports;

/// <summary>
/// Represents an authoritative anchor positioning for a spaceport exchange vendor stall.
/// Defines spatial coordinates and orientation of vending locations on a station platform.
/// </summary>
public readonly record struct VendorStallAnchor(
    string StallId,
    VendorStallRole Role,
    Vector3 Position,
    float FacingYawRad,
    float InteractionRadiusMeters = 3.5f)
{
    /// <summary>
    /// Determines whether a pilot position falls within the interaction radius.
    /// </summary>
    public bool IsInInteractionRange(in Vector3 pilotPosition) =>
        Vector3.Distance(pilotPosition, Position) <= InteractionRadiusMeters;
}
