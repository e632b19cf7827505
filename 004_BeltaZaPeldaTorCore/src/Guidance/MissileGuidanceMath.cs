using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Guidance;

/// <summary>
/// Pure, allocation-free 3D vector guidance mathematics for high-speed intercept missiles.
/// </summary>
public static class MissileGuidanceMath
{
    /// <summary>
    /// Steers the current missile heading towards a target location
    /// using spherical rotation (quaternion rotation) limited by maximum turn rate.
    /// </summary>
    /// <param name="position">Current missile world position.</param>
    /// <param name="velocity">Current missile world velocity vector.</param>
    /// <param name="targetPosition">Target world position vector.</param>
    /// <param name="speed">Scalar speed in units per second.</param>
    /// <param name="maxTurnRate">Maximum turn rate in radians per second.</param>
    /// <param name="dt">Delta time since last update in seconds.</param>
    /// <returns>Updated velocity vector aligned towards the target.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Vector3 SteerTowardsTarget(Vector3 position, Vector3 velocity, Vector3 targetPosition, float speed, float maxTurnRate, float dt)
    {
        // A target within about 0.03 units leaves velocity, and its speed, unchanged, which avoids
        // normalizing a near-zero vector.
        var desiredVector = targetPosition - position;
        if (desiredVector.LengthSquared() < 0.001f)
        {
            return velocity;
        }

        var desiredDir = Vector3.Normalize(desiredVector);
        // A near-stationary missile takes the target direction as its heading, so it snaps
        // straight on target.
        var currentDir = velocity.LengthSquared() > 0.001f
            ? Vector3.Normalize(velocity)
            : desiredDir;

        // Clamped because rounding can push the dot slightly past ±1, where Acos returns NaN.
        var dot = Math.Clamp(Vector3.Dot(currentDir, desiredDir), -1.0f, 1.0f);
        var angle = MathF.Acos(dot);
        // e.g. 3 rad/s over 0.016 s allows about 0.048 rad of turn this frame.
        var maxRotation = maxTurnRate * dt;

        // Inside the turn budget the missile aligns exactly; the result always has the given
        // speed, not the old one.
        if (angle <= maxRotation || angle <= 0.0001f)
        {
            return desiredDir * speed;
        }

        // Cross product order makes the positive rotation turn current toward desired.
        var rotationAxis = Vector3.Cross(currentDir, desiredDir);
        // A near-zero cross means the headings are opposite; any perpendicular axis works there,
        // and UnitY is used, though it is degenerate if the heading itself is vertical.
        if (rotationAxis.LengthSquared() < 0.0001f)
        {
            rotationAxis = Vector3.UnitY;
        }
        else
        {
            rotationAxis = Vector3.Normalize(rotationAxis);
        }

        var rotation = Quaternion.CreateFromAxisAngle(rotationAxis, maxRotation);
        var steeredDir = Vector3.Transform(currentDir, rotation);

        // Renormalized to remove float drift from the rotation before applying speed.
        return Vector3.Normalize(steeredDir) * speed;
    }
}
