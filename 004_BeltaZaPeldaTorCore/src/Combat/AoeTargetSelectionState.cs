using BeltaZa.PeldaTor.Core.Collisions;
using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Deterministic state snapshot representing the local pilot's Area-of-Effect targeting ring cursor state.
/// </summary>
/// <param name="IsTargetingActive">True if the player is actively holding targeting input (e.g. mouse button down or controller trigger held).</param>
/// <param name="CursorRayOrigin">World origin of the targeting ray (typically camera position).</param>
/// <param name="CursorRayDirection">Normalized direction vector of the targeting ray.</param>
/// <param name="TargetPosition">World space coordinates where the targeting ring is projected.</param>
/// <param name="IsObstructed">True if line-of-sight is blocked by environmental terrain before reaching max cast distance.</param>
/// <param name="ObstructionPoint">World coordinates where line-of-sight was blocked (if IsObstructed is true).</param>
/// <param name="MaxCastRangeMeters">Maximum dynamic targeting range (e.g. 800 meters).</param>
/// <param name="BlastRadiusMeters">Area-of-effect blast radius in meters.</param>
public readonly record struct AoeTargetSelectionState(
    bool IsTargetingActive,
    Vector3 CursorRayOrigin,
    Vector3 CursorRayDirection,
    Vector3 TargetPosition,
    bool IsObstructed,
    Vector3 ObstructionPoint,
    float MaxCastRangeMeters,
    float BlastRadiusMeters
)
{
    /// <summary>
    /// Empty non-targeting state.
    /// </summary>
    public static readonly AoeTargetSelectionState Inactive = new(
        IsTargetingActive: false,
        CursorRayOrigin: Vector3.Zero,
        CursorRayDirection: Vector3.UnitZ,
        TargetPosition: Vector3.Zero,
        IsObstructed: false,
        ObstructionPoint: Vector3.Zero,
        MaxCastRangeMeters: 800.0f,
        BlastRadiusMeters: 40.0f
    );

    /// <summary>
    /// Evaluates line-of-sight raycast geometry to calculate the dynamic targeting ring position.
    /// Projects raycast from camera origin to max casting range, performing narrow sphere sweep collision checks
    /// against static terrain obstacles to snap the target ring to any blocking surface.
    /// </summary>
    /// <param name="rayOrigin">Camera eye position coordinates.</param>
    /// <param name="rayDirection">Targeting aim vector.</param>
    /// <param name="maxRange">Maximum dynamic casting range.</param>
    /// <param name="blastRadius">Target blast radius visual size.</param>
    /// <param name="sensor">Narrow-phase static collision sensor.</param>
    /// <returns>Deterministic AoE targeting state.</returns>
    public static AoeTargetSelectionState EvaluateRay(
        Vector3 rayOrigin,
        Vector3 rayDirection,
        float maxRange,
        float blastRadius,
        IObstacleCollisionSensor sensor)
    {
        ArgumentNullException.ThrowIfNull(sensor);

        // A near-zero aim vector falls back to +Z, matching the direction used by the inactive
        // state.
        Vector3 dir = rayDirection.LengthSquared() > 1e-3f ? Vector3.Normalize(rayDirection) : Vector3.UnitZ;
        Vector3 endPoint = rayOrigin + (dir * maxRange);

        // A fixed 0.5 m sweep radius lets the ray catch thin geometry that a point ray might slip
        // through; the ring snaps to the first contact.
        ObstacleCollisionContact contact = sensor.SweepSphere(rayOrigin, endPoint, 0.5f);
        if (contact.HasImpact)
        {
            // When blocked, the target and obstruction point are the same contact, so a shell
            // fired at this target arrives at the surface.
            return new AoeTargetSelectionState(
                IsTargetingActive: true,
                CursorRayOrigin: rayOrigin,
                CursorRayDirection: dir,
                TargetPosition: contact.ContactPoint,
                IsObstructed: true,
                ObstructionPoint: contact.ContactPoint,
                MaxCastRangeMeters: maxRange,
                BlastRadiusMeters: blastRadius
            );
        }

        // Unobstructed, the ring sits exactly at max range along the aim, and ObstructionPoint is
        // zero and not meaningful.
        return new AoeTargetSelectionState(
            IsTargetingActive: true,
            CursorRayOrigin: rayOrigin,
            CursorRayDirection: dir,
            TargetPosition: endPoint,
            IsObstructed: false,
            ObstructionPoint: Vector3.Zero,
            MaxCastRangeMeters: maxRange,
            BlastRadiusMeters: blastRadius
        );
    }
}
