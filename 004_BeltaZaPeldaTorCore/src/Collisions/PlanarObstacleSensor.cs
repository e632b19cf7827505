using System.Numerics;
using System.Runtime.CompilerServices;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Collisions;

/// <summary>
/// Describes a swept volume used to test collisions against static environmental geometry.
/// </summary>
public readonly record struct ObstacleSweepQuery(
    Vector3 StartPosition,
    Vector3 EndPosition,
    float Radius,
    float Height)
{
    /// <summary>
    /// Gets the directional displacement vector of the swept query.
    /// </summary>
    public Vector3 Displacement => EndPosition - StartPosition;

    /// <summary>
    /// Gets the distance travelled along the sweep query path.
    /// </summary>
    public float Distance => Displacement.Length();
}

/// <summary>
/// Represents the physical contact details returned by an obstacle collision sensor sweep.
/// </summary>
public readonly record struct ObstacleCollisionContact(
    bool HasImpact,
    Vector3 ContactPoint,
    Vector3 SurfaceNormal,
    float PenetrationDepth,
    ObstacleMaterialKind Material)
{
    /// <summary>
    /// Represents an empty lack-of-contact discovery state.
    /// </summary>
    public static readonly ObstacleCollisionContact None = new(
        HasImpact: false,
        ContactPoint: Vector3.Zero,
        SurfaceNormal: Vector3.UnitY,
        PenetrationDepth: 0f,
        Material: ObstacleMaterialKind.Rock);
}

/// <summary>
/// Lightweight boundary collision sensor utilizing an infinite plane.
/// </summary>
public sealed class PlanarObstacleSensor : IObstacleCollisionSensor
{
    private readonly Vector3 _planeOrigin;
    private readonly Vector3 _planeNormal;
    private readonly ObstacleMaterialKind _material;

    public PlanarObstacleSensor(Vector3 planeOrigin, Vector3 planeNormal, ObstacleMaterialKind material = ObstacleMaterialKind.Rock)
    {
        _planeOrigin = planeOrigin;
        // Normals with squared length at or below 0.001 fall back to straight up, so a zero vector
        // never reaches Normalize and every later dot product measures true distance.
        _planeNormal = planeNormal.LengthSquared() > 0.001f ? Vector3.Normalize(planeNormal) : Vector3.UnitY;
        _material = material;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ObstacleCollisionContact SweepCapsule(in ObstacleSweepQuery query)
    {
        // Height is ignored, so a capsule is tested as a sphere of the same radius.
        return EvaluatePlaneCollision(query.StartPosition, query.EndPosition, query.Radius);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ObstacleCollisionContact SweepSphere(Vector3 startPosition, Vector3 endPosition, float radius)
    {
        return EvaluatePlaneCollision(startPosition, endPosition, radius);
    }

    private ObstacleCollisionContact EvaluatePlaneCollision(Vector3 start, Vector3 end, float radius)
    {
        // Calculate signed distances relative to the plane origin
        float distToPlaneStart = Vector3.Dot(start - _planeOrigin, _planeNormal);
        float distToPlaneEnd = Vector3.Dot(end - _planeOrigin, _planeNormal);

        // Check if the path terminated within the radius of the plane
        if (distToPlaneEnd <= radius)
        {
            // Depth grows past the radius once the end sinks below the plane: radius 2 and end
            // distance -1 give a penetration of 3.
            float penetration = radius - distToPlaneEnd;
            // Projects the end point straight onto the plane. A negative distance moves it back up
            // to the surface.
            Vector3 contactPoint = end - (_planeNormal * distToPlaneEnd);
            
            return new ObstacleCollisionContact(
                HasImpact: true,
                ContactPoint: contactPoint,
                SurfaceNormal: _planeNormal,
                PenetrationDepth: penetration,
                Material: _material);
        }

        return ObstacleCollisionContact.None;
    }

    ObstacleCollisionContact IObstacleCollisionSensor.SweepCapsule(in ObstacleSweepQuery query) => SweepCapsule(in query);
}
