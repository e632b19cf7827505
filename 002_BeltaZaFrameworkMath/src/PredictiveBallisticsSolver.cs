using System.Runtime.CompilerServices;
using System.Numerics;

namespace BeltaZa.Framework.Math;

/// <summary>
/// Deterministic direct-hit-bias predictive intercept target solver.
/// Calculates kinematic sub-tick intercept trajectory vectors, clamps aim alignment
/// to physical fixed-point boresight cone angles, and executes sphere-segment collision detection.
/// Entirely free of interface, scalar fields, and heap allocations on the hot path.
/// </summary>
public static class PredictiveBallisticsSolver
{
    /// <summary>
    /// This single tolerance serves as a speed floor, a squared-length floor and the quadratic
    /// near-zero test.
    /// </summary>
    private const float Epsilon = 1e-4f;

    /// <summary>
    /// Calculates the predictive intercept aim direction vector such that the distance
    /// traveled by the projectile muzzle line equals the target's velocity path line delta.
    /// </summary>
    /// <param name="shooterPosition">Global coordinate point of the shooter muzzle.</param>
    /// <param name="shooterVelocity">Global coordinate velocity vector of the shooter.</param>
    /// <param name="targetPosition">Global coordinate point of the intercepting target.</param>
    /// <param name="targetVelocity">Global coordinate velocity vector of the target.</param>
    /// <param name="projectileMuzzleSpeed">Scalar speed of the material projectile limit.</param>
    /// <param name="aimDirection">Output normalized launch direction vector.</param>
    /// <param name="predictedInterceptPoint">Output predicted global coordinate target point.</param>
    /// <param name="timeOfFlightSeconds">Output calculated time-of-flight duration till collision intercept.</param>
    /// <returns>True if a valid intercept solution exists within speed limits; otherwise fallback direct aim.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool TryCalculateIntercept(
        Vector3 shooterPosition,
        Vector3 shooterVelocity,
        Vector3 targetPosition,
        Vector3 targetVelocity,
        float projectileMuzzleSpeed,
        out Vector3 aimDirection,
        out Vector3 predictedInterceptPoint,
        out float timeOfFlightSeconds)
    {
        // A zero speed has no solution. The result is false with the target as the point and -Z as
        // the direction.
        if (projectileMuzzleSpeed <= Epsilon)
        {
            aimDirection = -Vector3.UnitZ;
            predictedInterceptPoint = targetPosition;
            timeOfFlightSeconds = 0.0f;
            return false;
        }

        Vector3 relativeDelta = targetPosition - shooterPosition;
        float distanceSquared = relativeDelta.LengthSquared();

        // Shooter and target at the same spot count as an immediate hit (true, zero time), with -Z
        // as the direction.
        if (distanceSquared <= Epsilon)
        {
            aimDirection = -Vector3.UnitZ;
            predictedInterceptPoint = targetPosition;
            timeOfFlightSeconds = 0.0f;
            return true;
        }

        Vector3 targetRelativeVelocity = targetVelocity - shooterVelocity;
        float projectileSpeedSquared = projectileMuzzleSpeed * projectileMuzzleSpeed;

        // Solve Quadratic Equation: A*t^2 + B*t + C = 0
        float A = targetRelativeVelocity.LengthSquared() - projectileSpeedSquared;
        // This comes from |D + V t| = s t with D the offset and V the relative velocity. Squaring
        // gives (V·V - s²)t² + 2(D·V)t + D·D = 0. Example: D = (100,0,0), V = 0, s = 50 gives A =
        // -2500, B = 0, C = 10000, so t = 2.
        float B = 2.0f * Vector3.Dot(relativeDelta, targetRelativeVelocity);
        float C = distanceSquared;

        float t = SolveQuadraticTime(A, B, C);

        if (t <= 0.0f)
        {
            // No valid positive intercept duration found; fallback to direct line frame
            timeOfFlightSeconds = System.MathF.Sqrt(distanceSquared) / projectileMuzzleSpeed;
            predictedInterceptPoint = targetPosition + targetVelocity * timeOfFlightSeconds;

            Vector3 fallbackDir = predictedInterceptPoint - shooterPosition;
            aimDirection = (fallbackDir.LengthSquared() > Epsilon) ? Vector3.Normalize(fallbackDir) : -Vector3.UnitZ;
            return false;
        }

        timeOfFlightSeconds = t;
        predictedInterceptPoint = targetPosition + targetVelocity * t;

        // The aim is solved in the shooter's moving frame, so it includes the shooter velocity.
        // predictedInterceptPoint uses the target's world velocity.
        Vector3 solvedVector = relativeDelta + targetRelativeVelocity * t;
        aimDirection = (solvedVector.LengthSquared() > Epsilon)
            ? Vector3.Normalize(solvedVector)
            : -Vector3.UnitZ;

        return true;
    }

    /// <summary>
    /// Clamps an aim direction frame vector to remain within the physical vessel
    /// mechanical boresight cone tolerance angle bounds.
    /// Calculates the angle delta between boresight and desired vector using acos,
    /// then rotates the boresight towards the desired vector by the maximum angle when out of bounds.
    /// </summary>
    /// <param name="boresightForward">Normalized forward direction of fixed-point mount turret cone.</param>
    /// <param name="desiredAimDirection">Calculated intercept direction frame calculation vector.</param>
    /// <param name="maxAimAngleRad">Maximum cone deflection angle radius in radians.</param>
    /// <returns>Clamped direction frame within physical cone alignment tolerance limits.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Vector3 ClampAimDirectionToCone(
        Vector3 boresightForward,
        Vector3 desiredAimDirection,
        float maxAimAngleRad)
    {
        if (maxAimAngleRad <= 0.0f)
        {
            // A zero or negative cone returns the boresight as given, without normalizing it.
            return boresightForward;
        }

        Vector3 N1 = Vector3.Normalize(boresightForward);
        Vector3 N2 = Vector3.Normalize(desiredAimDirection);

        float cosTheta = System.Math.Clamp(Vector3.Dot(N1, N2), -1.0f, 1.0f);
        float angleBetween = System.MathF.Acos(cosTheta);

        if (angleBetween <= maxAimAngleRad)
        {
            // Inside the cone the desired direction comes back normalized.
            return N2;
        }

        // Slerp allocation-free calculation formula
        Vector3 tangent = N2 - N1 * cosTheta;
        float tangentLengthSquared = tangent.LengthSquared();

        // When the desired aim is parallel or opposite to the boresight, no unique rotation plane
        // exists, so the boresight is returned.
        if (tangentLengthSquared <= Epsilon)
        {
            return N1;
        }

        Vector3 tangentUnit = tangent / System.MathF.Sqrt(tangentLengthSquared);
        float cosClamp = System.MathF.Cos(maxAimAngleRad);
        float sinClamp = System.MathF.Sin(maxAimAngleRad);

        // This rotates the boresight by exactly the cone angle toward the desired aim, within
        // their shared plane. The result is unit length.
        return (N1 * cosClamp) + (tangentUnit * sinClamp);
    }

    /// <summary>
    /// Tests segment intersection against sphere for manual sub-tick projectile kinematic line traces.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool TrySegmentSphereIntersection(
        Vector3 segmentStart,
        Vector3 segmentEnd,
        Vector3 sphereCenter,
        float sphereRadius,
        out Vector3 hitPoint)
    {
        // The segment is the distance travelled in one step. The test finds any overlap, not the
        // first contact point on the sphere surface.
        Vector3 segment = segmentEnd - segmentStart;
        float segmentLengthSquared = segment.LengthSquared();
        float radiusSquared = sphereRadius * sphereRadius;

        // A segment of near-zero length is treated as a single point at its start.
        if (segmentLengthSquared <= Epsilon)
        {
            // Degenerate line trace: point test
            float pointToCenterSq = (segmentStart - sphereCenter).LengthSquared();
            if (pointToCenterSq <= radiusSquared)
            {
                hitPoint = segmentStart;
                return true;
            }
            else
            {
                hitPoint = Vector3.Zero;
                return false;
            }
        }

        // 1. Project sphere origin onto the line segment trajectory frame lines
        float tNum = Vector3.Dot(sphereCenter - segmentStart, segment);
        // Clamping to [0, 1] keeps the closest point on the segment, not on the infinite line
        // through it.
        float t = System.Math.Clamp(tNum / segmentLengthSquared, 0.0f, 1.0f);

        // 2. Locate closest intercept trajectory point
        Vector3 closestPoint = segmentStart + segment * t;

        // 3. Check geometric radius boundary intercept defects
        float distSquared = (closestPoint - sphereCenter).LengthSquared();

        if (distSquared <= radiusSquared)
        {
            // The reported hit is the segment point closest to the centre, which can lie inside
            // the sphere.
            hitPoint = closestPoint;
            return true;
        }
        else
        {
            hitPoint = Vector3.Zero;
            return false;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static float SolveQuadraticTime(float a, float b, float c)
    {
        // When the speeds match, A is near zero and the equation becomes B t + C = 0. -1 is the
        // no-solution value; callers check t <= 0.
        if (System.MathF.Abs(a) < Epsilon)
        {
            if (System.MathF.Abs(b) < Epsilon)
            {
                return -1.0f;
            }
            float linearTime = -c / b;
            return linearTime > 0 ? linearTime : -1.0f;
        }

        // A negative discriminant means the target moves away faster than the projectile can close
        // the gap.
        float discriminant = (b * b) - 4.0f * a * c;
        if (discriminant < 0)
        {
            return -1.0f;
        }

        float sqrtDiscriminant = System.MathF.Sqrt(discriminant);
        float inverse2A = 1.0f / (2.0f * a);

        // With C = D·D > 0 the product of the roots is C/A. If the projectile is faster (A < 0),
        // exactly one root is positive.
        float t1 = (-b - sqrtDiscriminant) * inverse2A;
        float t2 = (-b + sqrtDiscriminant) * inverse2A;

        // Return smallest positive time-of-flight intercept boundary
        if (t1 > 0 && t2 > 0)
        {
            return System.MathF.Min(t1, t2);
        }
        if (t1 > 0)
        {
            return t1;
        }
        if (t2 > 0)
        {
            return t2;
        }
        return -1.0f;
    }
}
