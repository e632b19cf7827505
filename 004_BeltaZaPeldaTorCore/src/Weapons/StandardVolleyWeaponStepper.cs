/*
 * Advances a primary cannon by one fixed tick and spawns its projectiles when it fires.
 * StepAndSpawnVolley first steps the weapon controller with the raw forward vector. Only when the
 * controller reports a shot does it compute an auto-aimed direction and spawn one projectile per
 * barrel into the caller's pool. The class keeps no per-weapon state: the spec and state come in
 * by reference, and the next state is returned to the caller.
 */
namespace BeltaZa.PeldaTor.Core.Weapons;

using System;
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Events;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Core.Radar;

/// <summary>
/// Deterministic implementation packaging standard rapid-fire continuous cannon volleys.
/// </summary>
public sealed partial class StandardVolleyWeaponStepper : IPrimaryWeaponStepper
{
    /// <summary>
    /// One shared instance is enough because every call works only on its arguments and the pool it
    /// is given.
    /// </summary>
    public static readonly StandardVolleyWeaponStepper Instance = new StandardVolleyWeaponStepper();

    public StandardWeaponState StepAndSpawnVolley(
        in StandardWeaponSpec spec,
        in StandardWeaponState state,
        bool isTriggerHeld,
        Vector3 craftNoseWorld,
        Quaternion fireOrientation,
        Vector3 craftVelocity,
        float fixedDeltaTimeSeconds,
        ulong tick,
        uint shooterEntityId,
        ProjectileSimulationPool projectilePool,
        ReadOnlySpan<TargetCandidate> targets = default,
        uint forcedTargetId = 0,
        ISimulationEventPublisher? eventBus = null,
        SubTickFraction subTickFireOffset = default)
    {
        // This check runs before the controller is stepped, so a null pool leaves the weapon state
        // unadvanced.
        ArgumentNullException.ThrowIfNull(projectilePool, nameof(projectilePool));

        // Calculate forward fire direction
        var fireDirection = Vector3.Transform(-Vector3.UnitZ, fireOrientation);

        // Step the weapon controller state for this tick
        var nextState = StandardWeaponController.StepTick(
            in spec,
            in state,
            isTriggerHeld,
            fixedDeltaTimeSeconds,
            out var firedThisTick,
            craftNoseWorld,
            fireDirection,
            tick,
            shooterEntityId,
            eventBus,
            subTickFireOffset);

        // The advanced state is returned whether or not a shot fired. Spawning happens only on
        // ticks the controller marks as fired.
        if (firedThisTick)
        {
            // The controller and its events were given the unaimed nose direction. Only the
            // spawned projectiles use this adjusted direction.
            var aimDir = CalculateAutoAimDirection(
                in spec,
                craftNoseWorld,
                fireDirection,
                craftVelocity,
                targets,
                forcedTargetId);

            // Turns the fire offset within the tick into seconds still left in it, so projectiles
            // begin that far into their flight.
            var subTickStartSeconds = subTickFireOffset.ToRemainingSeconds(fixedDeltaTimeSeconds);
            SpawnVolleyProjectiles(
                in spec,
                craftNoseWorld,
                aimDir,
                fireOrientation,
                shooterEntityId,
                projectilePool,
                craftVelocity,
                subTickStartSeconds);
        }

        return nextState;
    }

    private static void SpawnVolleyProjectiles(
        in StandardWeaponSpec spec,
        Vector3 craftNoseWorld,
        Vector3 fireDirection,
        Quaternion fireOrientation,
        uint shooterEntityId,
        ProjectileSimulationPool projectilePool,
        Vector3 craftVelocity = default,
        float initialSubStepSeconds = 0.0f)
    {
        // Clamps zero or negative barrel counts to one, so a shot always spawns at least one
        // projectile.
        var barrelCount = Math.Max(1, spec.BarrelsPerVolley);
        
        // Single barrel fallback or zero spacing case
        if (barrelCount == 1 || spec.BarrelLateralSpacingMeters <= 0.0f)
        {
            // With no usable spacing, every shot starts at the nose point.
            projectilePool.Spawn(craftNoseWorld, fireDirection, in spec, shooterEntityId, craftVelocity, initialSubStepSeconds);
        }
        else
        {
            // Apply craft right vector to calculate symmetric firing hardpoint offset origins
            var rightVector = Vector3.Transform(Vector3.UnitX, fireOrientation);
            // Half the total spread, which centres the barrels on the nose. For example, 3 barrels
            // at 1.5 m spacing give 1.5.
            var centerOffset = (barrelCount - 1) * 0.5f * spec.BarrelLateralSpacingMeters;

            for (int b = 0; b < barrelCount; b++)
            {
                // Continuing that example, this gives offsets of -1.5, 0 and +1.5 m along the
                // right vector.
                var barrelOffset = -centerOffset + (b * spec.BarrelLateralSpacingMeters);
                var barrelSpawnPosition = craftNoseWorld + (rightVector * barrelOffset);
                // Every barrel uses the same direction, so shots fly parallel rather than
                // converging.
                projectilePool.Spawn(barrelSpawnPosition, fireDirection, in spec, shooterEntityId, craftVelocity, initialSubStepSeconds);
            }
        }
    }
}
