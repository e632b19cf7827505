using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Collisions;
using Godot;

namespace BeltaZa.PeldaTor.Client.Adapters;

/// <summary>
/// Godot implementation of the obstacle collision sensor, utilizing Godot's official PhysicsDirectSpaceState3D.
/// </summary>
public sealed class GodotCapsuleObstacleSensor : IObstacleCollisionSensor, IDisposable
{
    /// <summary>
    /// Only bodies on collision layer 1 are hit by the ray.
    /// </summary>
    private const uint WorldStaticCollisionMask = 1; // Default obstacle mask

    private readonly Node3D _contextNode;
    private readonly PlanarObstacleSensor _fallbackSensor;
    private readonly PhysicsRayQueryParameters3D _rayQuery;
    private bool _isDisposed;

    public GodotCapsuleObstacleSensor(Node3D contextNode)
    {
        _contextNode = contextNode ?? throw new ArgumentNullException(nameof(contextNode));
        // The fallback sensor is a plane through the origin facing up Y, used when no physics
        // space is available.
        _fallbackSensor = new PlanarObstacleSensor(System.Numerics.Vector3.Zero, System.Numerics.Vector3.UnitY, ObstacleMaterialKind.Terrain);
        
        // Initialize reusable ray query configuration to minimize allocations
        _rayQuery = new PhysicsRayQueryParameters3D
        {
            CollideWithAreas = false,
            CollideWithBodies = true,
            CollisionMask = WorldStaticCollisionMask
        };
    }

    /// <summary>
    /// Implements IObstacleCollisionSensor using Godot's direct space state.
    /// Falls back to the planar sensor while the node is outside the tree or has no space state.
    /// </summary>
    public ObstacleCollisionContact SweepCapsule(in ObstacleSweepQuery query)
    {
        // 0. Ensure node is ready and in tree
        if (!_contextNode.IsInsideTree())
        {
            return _fallbackSensor.SweepCapsule(query);
        }

        PhysicsDirectSpaceState3D? spaceState = _contextNode.GetWorld3D()?.DirectSpaceState;
        if (spaceState == null)
        {
            // Safe fallback to planar integration
            return _fallbackSensor.SweepCapsule(query);
        }

        // 1. Marshal vectors
        var from = new Godot.Vector3(query.StartPosition.X, query.StartPosition.Y, query.StartPosition.Z);
        var to = new Godot.Vector3(query.EndPosition.X, query.EndPosition.Y, query.EndPosition.Z);

        // 2. Perform authoritative raycast/sweep query
        // (Using a reusable ray query to avoid GC pressure)
        _rayQuery.From = from;
        _rayQuery.To = to;

        // Returns an empty dictionary when there is no hit, which is why Count is checked before
        // reading position and normal.
        Godot.Collections.Dictionary hitInfo = spaceState.IntersectRay(_rayQuery);

        // 3. Early exit if no collision hit
        if (hitInfo.Count == 0)
        {
            return ObstacleCollisionContact.None;
        }

        // 4. Extract physical contact parameters
        Godot.Vector3 hitPosition = (Godot.Vector3)hitInfo["position"];
        Godot.Vector3 hitNormal = (Godot.Vector3)hitInfo["normal"];

        // 5. Compute the distance remaining past the hit position
        float distanceToStart = from.DistanceTo(hitPosition);
        float totalDistance = from.DistanceTo(to);
        
        float allowableMaxDistance = System.MathF.Max(0.0f, totalDistance - distanceToStart);

        return new ObstacleCollisionContact(
            HasImpact: true,
            ContactPoint: new System.Numerics.Vector3(hitPosition.X, hitPosition.Y, hitPosition.Z),
            SurfaceNormal: new System.Numerics.Vector3(hitNormal.X, hitNormal.Y, hitNormal.Z),
            PenetrationDepth: allowableMaxDistance,
            Material: ObstacleMaterialKind.Terrain
        );
    }

    public ObstacleCollisionContact SweepSphere(System.Numerics.Vector3 startPosition, System.Numerics.Vector3 endPosition, float radius)
    {
        // The capsule height is the sphere's diameter. For example, a radius of 0.5 gives a height
        // of 1.0.
        var query = new ObstacleSweepQuery(startPosition, endPosition, radius, radius * 2.0f);
        return SweepCapsule(query);
    }

    /// <summary>
    /// Safe to call more than once. After disposal, SweepCapsule must not run, because the query
    /// object is released.
    /// </summary>
    public void Dispose()
    {
        if (!_isDisposed)
        {
            _rayQuery.Dispose();
            _isDisposed = true;
        }
    }
}
