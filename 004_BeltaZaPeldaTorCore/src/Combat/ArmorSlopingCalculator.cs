using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Outcome data returned from incidence angle evaluation of a projectile against a ship hull.
/// </summary>
/// <param name="IsRicochet">True if the projectile ricochets off the inclined armor surface; false if it penetrates.</param>
/// <param name="IncidenceAngleRad">The calculated incidence angle between the projectile velocity and hull normal (in radians).</param>
/// <param name="DamageMultiplier">Multiplier applied to final damage: 1.0 for penetration, 0.25 for ricochet.</param>
/// <param name="DeflectedVelocity">The new deflected velocity vector upon ricochet; Vector3.Zero if no ricochet.</param>
public readonly record struct ArmorIncidenceResult(
    bool IsRicochet,
    float IncidenceAngleRad,
    float DamageMultiplier,
    Vector3 DeflectedVelocity
);

/// <summary>
/// Deterministic incidence angle and sloping armor surface calculator.
/// Evaluates projectile strikes against angled ship hull panels, calculating ricochets on high-angle impacts
/// and applying full damage on normal surfaces.
/// </summary>
public static class ArmorSlopingCalculator
{
    /// <summary>
    /// Critical ricochet angle threshold: 70.0 degrees converted to radians (1.2217305 rad).
    /// If incidence angle exceeds this threshold, the projectile ricochets off the inclined hull.
    /// </summary>
    public const float CriticalRicochetAngleRad = 1.2217305f;

    /// <summary>
    /// Deflected energy multiplier applied when a projectile ricochets: 25% penetration damage (0.25).
    /// </summary>
    public const float RicochetDamageMultiplier = 0.25f;

    /// <summary>
    /// Evaluates projectile incidence angle against hull surface normals.
    /// </summary>
    /// <param name="projectileVelocity">The 3D velocity vector of the projectile strike.</param>
    /// <param name="hullSurfaceNormal">The normal vector of the struck ship armor panel.</param>
    /// <returns>Evaluated incidence result containing ricochet status, angle, multiplier, and deflected vector.</returns>
    public static ArmorIncidenceResult EvaluateImpact(Vector3 projectileVelocity, Vector3 hullSurfaceNormal)
    {
        float speed = projectileVelocity.Length();
        // A near-stationary projectile or degenerate normal is treated as a full-damage hit with
        // zero angle, avoiding division by zero.
        if (speed <= 0.001f || hullSurfaceNormal.LengthSquared() <= 0.001f)
        {
            return new ArmorIncidenceResult(
                IsRicochet: false,
                IncidenceAngleRad: 0f,
                DamageMultiplier: 1.0f,
                DeflectedVelocity: Vector3.Zero
            );
        }

        Vector3 incomingDir = projectileVelocity / speed;
        Vector3 surfaceNormal = Vector3.Normalize(hullSurfaceNormal);

        // Dot product of inverted projectile vector and hull normal yields cos(theta)
        float cosTheta = Math.Clamp(Vector3.Dot(-incomingDir, surfaceNormal), -1.0f, 1.0f);
        // The angle is measured from the normal: 0 means head-on, and above 90 degrees means the
        // velocity points away from the surface, which also counts as a ricochet.
        float incidenceAngle = MathF.Acos(cosTheta);

        // Example: a 75 degree strike (1.309 rad) exceeds the 70 degree threshold and ricochets;
        // exactly 70 degrees penetrates.
        if (incidenceAngle > CriticalRicochetAngleRad)
        {
            // Reflection keeps the full speed since the unnormalized velocity is reflected, so
            // DeflectedVelocity is a velocity, not a direction.
            Vector3 deflectedDir = Vector3.Reflect(projectileVelocity, surfaceNormal);
            return new ArmorIncidenceResult(
                IsRicochet: true,
                IncidenceAngleRad: incidenceAngle,
                DamageMultiplier: RicochetDamageMultiplier,
                DeflectedVelocity: deflectedDir
            );
        }

        return new ArmorIncidenceResult(
            IsRicochet: false,
            IncidenceAngleRad: incidenceAngle,
            DamageMultiplier: 1.0f,
            DeflectedVelocity: Vector3.Zero
        );
    }
}
