namespace BeltaZa.PeldaTor.Core.Frames;

using System.Numerics;

/// <summary>Deterministic ground contact evaluation returned for a pure world coordinate input.</summary>
public readonly record struct GroundContactSample(
    bool IsGrounded,
    float GroundHeightMeters,
    Vector3 SurfaceNormal)
{
    /// <summary>
    /// Height float.MinValue keeps any comparison against the ground height false-safe for an
    /// airborne sample; the normal stays up so callers never see a zero vector.
    /// </summary>
    public static GroundContactSample Airborne => new(
        IsGrounded: false,
        GroundHeightMeters: float.MinValue,
        SurfaceNormal: Vector3.UnitY);
}
