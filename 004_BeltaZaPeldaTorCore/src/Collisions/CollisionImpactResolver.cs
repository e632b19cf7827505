using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Collisions;

/// <summary>
/// Encapsulates the post-impact state outputs derived from a collision event.
/// </summary>
public readonly record struct CollisionResolutionResult(
    FlightKinematics ResultKinematics,
    float KineticDamage,
    float ShieldDamage,
    bool IsScraping,
    bool IsHeadOn,
    Vector3 SparkDirection);

/// <summary>
/// High-performance mathematical resolver mapping environmental surface contact geometry into spacecraft state alterations.
/// </summary>
public static class CollisionImpactResolver
{
    private const float GlancingCosThetaThreshold = 0.35f;      // Cos of ~69.5 degrees
    private const float SafeVelocityThresholdMps = 25.0f;       // 25 m/s scratch-free limit
    private const float ImpactDamageCoefficient = 0.08f;        // Damage scaling factor
    private const float MinPushbackImpulseMps = 15.0f;          // Guarantees minimum bounce-away restitution

    /// <summary>
    /// Resolves vector bounce response, residual velocity loss, and angular spin updates upon surface contact.
    /// </summary>
    public static CollisionResolutionResult ResolveCollision(
        in FlightKinematics currentKinematics,
        in ObstacleCollisionContact contact,
        float hullCollisionResistance = 0.0f)
    {
        if (!contact.HasImpact)
        {
            return new CollisionResolutionResult(
                ResultKinematics: currentKinematics,
                KineticDamage: 0f,
                ShieldDamage: 0f,
                IsScraping: false,
                IsHeadOn: false,
                SparkDirection: Vector3.Zero);
        }

        Vector3 normal = Vector3.Normalize(contact.SurfaceNormal);
        Vector3 velocity = currentKinematics.LinearVelocity;
        float speed = velocity.Length();

        // Below this speed velDir would divide by near zero, so only the position is pushed out
        // and no damage or spin is applied.
        if (speed <= 0.001f)
        {
            // Stationary contact: apply minimal position corrections only
            Vector3 correctedPos = currentKinematics.Position + (normal * contact.PenetrationDepth);
            var updatedKin = currentKinematics with { Position = correctedPos };
            return new CollisionResolutionResult(updatedKin, 0f, 0f, false, false, Vector3.Zero);
        }

        Vector3 velDir = velocity / speed;
        // The angle between the approach and the inward surface direction. Travel away from or
        // along the surface clamps to 0 and counts as glancing.
        float cosTheta = MathF.Max(0.0f, -Vector3.Dot(velDir, normal));

        // Case 1: Glancing/Sliding Contact (Scrape)
        if (cosTheta < GlancingCosThetaThreshold)
        {
            return ResolveGlancingScrape(in currentKinematics, normal, velocity, speed, contact.PenetrationDepth);
        }

        // Case 2: Head-On Solid Impact
        return ResolveHeadOnImpact(in currentKinematics, normal, velocity, speed, cosTheta, contact.PenetrationDepth, hullCollisionResistance);
    }

    private static CollisionResolutionResult ResolveGlancingScrape(
        in FlightKinematics kin, 
        Vector3 normal, 
        Vector3 velocity, 
        float speed, 
        float penetrationDepth)
    {
        // 1. Position Resolution: Displaces spacecraft out of rasping depth
        Vector3 correctedPos = kin.Position + (normal * penetrationDepth);

        // 2. Vector Projection & Friction: Removes the normal component and 12% of the remaining tangential speed
        Vector3 normalVelocity = normal * Vector3.Dot(velocity, normal);
        Vector3 tangentVelocity = velocity - normalVelocity;
        
        // Sliding keeps 88 percent of the tangential speed, so 20 m/s along the surface becomes
        // 17.6 m/s.
        Vector3 updatedVelocity = tangentVelocity * 0.88f; 

        // 3. Shallow Scrape Sparks: Proportional mild sparks during surface rasping
        float sparkMagnitude = MathF.Round(speed * 0.15f);
        // If the velocity was purely normal, the tangent is zero and the sparks follow the surface
        // normal instead.
        Vector3 sparkDir = updatedVelocity.LengthSquared() > 0f ? Vector3.Normalize(updatedVelocity) : normal;

        var updatedKin = kin with { Position = correctedPos, LinearVelocity = updatedVelocity };

        return new CollisionResolutionResult(
            ResultKinematics: updatedKin,
            KineticDamage: 0f,
            ShieldDamage: sparkMagnitude,
            IsScraping: true,
            IsHeadOn: false,
            SparkDirection: sparkDir);
    }

    private static CollisionResolutionResult ResolveHeadOnImpact(
        in FlightKinematics kin,
        Vector3 normal,
        Vector3 velocity,
        float speed,
        float cosTheta,
        float penetrationDepth,
        float hullResistance)
    {
        // 1. Position Resolution: Translates spacecraft out of impact surface along the normal axis
        Vector3 correctedPos = kin.Position + (normal * (penetrationDepth + 0.1f));

        // 2. Restitution Bounce Away: Reflects velocity about the normal and keeps 30% of it
        Vector3 reflectedVelocity = velocity - (2.0f * Vector3.Dot(velocity, normal) * normal);
        Vector3 updatedVelocity = reflectedVelocity * 0.3f;

        // Enforce a strong, guaranteed away-directional push-back impulse
        float postImpactNormalSpeed = Vector3.Dot(updatedVelocity, normal);
        // Guarantees at least 15 m/s away from the surface. A 10 m/s reflected normal component is
        // raised to 15 while its tangential part stays unchanged.
        if (postImpactNormalSpeed < MinPushbackImpulseMps)
        {
            updatedVelocity += normal * (MinPushbackImpulseMps - postImpactNormalSpeed);
        }

        // 3. Kinetic Damage Calculation: Energy scalar bounded by effective hull plating resistance
        float excessSpeed = MathF.Max(0.0f, speed - SafeVelocityThresholdMps);
        // Damage is quadratic in speed above 25 m/s and scaled by how direct the hit was. At 45
        // m/s and cosTheta 1, the excess is 20, and 20 squared times 0.08 gives 32.
        float rawDamage = (excessSpeed * excessSpeed) * ImpactDamageCoefficient * cosTheta;
        // Resistance is clamped to 0 to 0.9, so at least 10 percent of the raw damage always gets
        // through, and negative resistance cannot amplify it.
        float mitigatedDamage = rawDamage * (1.0f - Math.Clamp(hullResistance, 0.0f, 0.9f));
        float kineticDamage = MathF.Round(mitigatedDamage);

        // 4. Spin Induction: Damps and reverses existing spin and adds torque about the impact axis
        Vector3 velDir = velocity / speed;
        // A perpendicular hit gives a zero cross product and adds no new spin. A skewed hit gives
        // an axis whose length is the sine of the approach angle.
        Vector3 torqueAxis = Vector3.Cross(velDir, normal);
        
        // Existing spin is halved and reversed before the impact torque, scaled by 4, is added.
        Vector3 updatedAngularVelocity = kin.AngularVelocity * -0.5f + torqueAxis * 4.0f;

        var updatedKin = kin with 
        { 
            Position = correctedPos, 
            LinearVelocity = updatedVelocity,
            AngularVelocity = updatedAngularVelocity
        };

        return new CollisionResolutionResult(
            ResultKinematics: updatedKin,
            KineticDamage: kineticDamage,
            ShieldDamage: 0f,
            IsScraping: false,
            IsHeadOn: true,
            SparkDirection: normal);
    }
}
