using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Collisions;

/// <summary>
/// Pure-logic obstacle sweep sensor abstraction.
/// Resolves capsule and sphere translation sweeps through terrain, hulls, and asteroids,
/// returning earliest time-of-impact (TOI), contact point, surface normal, and material impact preset.
/// </summary>
public interface IObstacleCollisionSensor
{
  /// <summary>
  /// Sweeps a capsule collider through the obstacle spatial broadphase index.
  /// </summary>
  /// <param name="query">Capsule sweep query parameters.</param>
  /// <returns>Earliest contact result, or empty if no collision occurred.</returns>
  Core.Collisions.ObstacleCollisionContact SweepCapsule(in Core.Collisions.ObstacleSweepQuery query);

  /// <summary>
  /// Sweeps a sphere collider through the obstacle spatial broadphase index.
  /// </summary>
  /// <param name="startPosition">Starting sphere center position.</param>
  /// <param name="endPosition">Ending sphere center position.</param>
  /// <param name="radius">Sphere radius.</param>
  /// <returns>Earliest contact result, or empty if no collision occurred.</returns>
  Core.Collisions.ObstacleCollisionContact SweepSphere(Vector3 startPosition, Vector3 endPosition, float radius);
}
