/*
 * Reports ground contact against a single horizontal plane. Any position whose height is at or
 * below the plane elevation plus a clearance band counts as grounded. Every sample carries the
 * plane height and an upward normal, whatever the position.
 */
namespace BeltaZa.PeldaTor.Core.Frames;

using System;
using System.Numerics;
using System.Runtime.CompilerServices;

/// <summary>Deterministic flat-world horizontal plane sensor (O(1) height evaluations).</summary>
public sealed class FlatPlaneGroundSensor : IGroundContactSensor
{
    private readonly float _groundElevationMeters;
    private readonly float _contactClearanceMeters;

    public FlatPlaneGroundSensor(float groundElevationMeters = 0f, float contactClearanceMeters = 2f)
    {
        _groundElevationMeters = groundElevationMeters;
        // Clearance is floored at 0.05 m, so a zero or negative argument still leaves a thin
        // contact band; passing 0 gives a band of 0.05 m.
        _contactClearanceMeters = MathF.Max(0.05f, contactClearanceMeters);
    }

    public float GroundElevationMeters => _groundElevationMeters;

    public float ContactClearanceMeters => _contactClearanceMeters;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GroundContactSample SampleGround(Vector3 worldPosition)
    {
        bool isGrounded = worldPosition.Y <= _groundElevationMeters + _contactClearanceMeters;
        return new GroundContactSample(isGrounded, _groundElevationMeters, Vector3.UnitY);
    }
}
