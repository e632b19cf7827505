using System;
using System.Numerics;
using Godot;
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Client.Adapters;

/// <summary>
/// Sovereign adapter evaluating real terrain ground contact heights using Godot's fixed-timestep physics raycasting.
/// Casts strictly on physics indices (no rendering jitter in logic arithmetic).
/// </summary>
public sealed class GodotRaycastGroundSensor : IGroundContactSensor, IDisposable
{
    private readonly Node3D _contextNode;
    private readonly float _contactClearanceMeters;
    private readonly float _raycastLengthMeters;
    private readonly FlatPlaneGroundSensor _fallbackSensor;
    private readonly PhysicsRayQueryParameters3D _rayQuery;
    private bool _isDisposed;

    public GodotRaycastGroundSensor(
        Node3D contextNode,
        float groundElevationFallbackMeters = -19.0f,
        float contactClearanceMeters = 2.0f,
        float raycastLengthMeters = 30.0f)
    {
        // Clearance is floored at 0.05 m and ray length at 1 m, so bad arguments cannot produce a
        // zero-length or negative probe.
        _contextNode = contextNode ?? throw new ArgumentNullException(nameof(contextNode));
        _contactClearanceMeters = MathF.Max(0.05f, contactClearanceMeters);
        // The ray covers from 0.5 m above the position down to raycastLengthMeters below it. With
        // the defaults that is 30.5 m in total.
        _raycastLengthMeters = MathF.Max(1.0f, raycastLengthMeters);

        // Pure fallback guard retaining deterministic flat ground thresholds
        _fallbackSensor = new FlatPlaneGroundSensor(groundElevationFallbackMeters, _contactClearanceMeters);

        // Cached physics query parameters to zero-allocate per tick
        _rayQuery = new PhysicsRayQueryParameters3D
        {
            CollideWithAreas = false,
            CollideWithBodies = true
        };
    }

    /// <inheritdoc />
    public float ContactClearanceMeters => _contactClearanceMeters;

    /// <inheritdoc />
    public GroundContactSample SampleGround(System.Numerics.Vector3 worldPosition)
    {
        // Fallback to mathematical plane if context node is not in the scene tree (e.g. headless unit testing)
        if (!_contextNode.IsInsideTree())
        {
            return _fallbackSensor.SampleGround(worldPosition);
        }

        var world3d = _contextNode.GetWorld3D();
        // A node inside the tree may still have no world or space state. That case falls back to
        // the plane.
        var spaceState = world3d?.DirectSpaceState;
        if (spaceState == null)
        {
            return _fallbackSensor.SampleGround(worldPosition);
        }

        // Offset ray start altitude above aircraft to avoid zero-length rays
        _rayQuery.From = new Godot.Vector3(
            worldPosition.X,
            worldPosition.Y + 0.5f,
            worldPosition.Z);

        _rayQuery.To = new Godot.Vector3(
            worldPosition.X,
            worldPosition.Y - _raycastLengthMeters,
            worldPosition.Z);

        var hitResult = spaceState.IntersectRay(_rayQuery);

        // IntersectRay returns an empty dictionary on a miss.
        if (hitResult.Count > 0 && hitResult.TryGetValue("position", out Godot.Variant posVariant))
        {
            Godot.Vector3 hitPos = posVariant.AsVector3();

            // Extract hit surface normal (default up if missing)
            Godot.Vector3 hitNormal = Godot.Vector3.Up;
            if (hitResult.TryGetValue("normal", out Godot.Variant normVariant))
            {
                hitNormal = normVariant.AsVector3();
            }

            // Contact also counts when the position is up to the clearance above the hit. For
            // example, with a hit at Y=10 and clearance 2, Y=11.5 counts as contact.
            bool isBelowGround = worldPosition.Y <= hitPos.Y + _contactClearanceMeters;

            return new GroundContactSample(
                isBelowGround,
                hitPos.Y,
                new System.Numerics.Vector3(hitNormal.X, hitNormal.Y, hitNormal.Z));
        }

        // Airborne: no collision hit within raycast length
        return GroundContactSample.Airborne;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // The guard makes repeated Dispose calls harmless.
        if (!_isDisposed)
        {
            _rayQuery.Dispose();
            _isDisposed = true;
        }
    }
}
