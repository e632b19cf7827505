/*
 * Declares the two weapon step contracts. The primary step takes the cannon spec and state and
 * returns the next weapon state, given a projectile pool to spawn volleys into. The secondary step
 * advances the radar lock-on state machine and spawns salvos through a missile guidance stepper.
 * Both take their current state by in, return the new state and can publish to an optional event
 * bus.
 */
using System.Collections.Frozen;
using System.Runtime.CompilerServices;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Events;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Core.Radar;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Weapons;

/// <summary>
/// Interface defining the fixed-wing primary cannon volley-spawning step.
/// </summary>
public interface IPrimaryWeaponStepper
{
    /// <summary>
    /// The last four parameters are optional: by default the target span is empty, forcedTargetId
    /// is 0, there is no event bus and the sub-tick offset is default.
    /// </summary>
    StandardWeaponState StepAndSpawnVolley(
        in StandardWeaponSpec spec,
        in StandardWeaponState state,
        bool isTriggerHeld,
        System.Numerics.Vector3 craftNoseWorld,
        System.Numerics.Quaternion fireOrientation,
        System.Numerics.Vector3 craftVelocity,
        float fixedDeltaTimeSeconds,
        ulong tick,
        uint shooterEntityId,
        ProjectileSimulationPool projectilePool,
        ReadOnlySpan<TargetCandidate> targets = default,
        uint forcedTargetId = 0,
        ISimulationEventPublisher? eventBus = null,
        SubTickFraction subTickFireOffset = default);
}

/// <summary>
/// Interface defining the lock-on FSM radar sweep and simultaneous salvo step.
/// </summary>
public interface ISecondaryWeaponStepper
{
    /// <summary>
    /// Unlike the primary step, targets and forcedTargetId are required here, and only eventBus is
    /// optional.
    /// </summary>
    RadarLockOnFsmState StepRadarAndSpawnSalvo(
        in AdvancedRadarSpec radarSpec,
        in SecondaryWeaponSpec weaponSpec,
        in RadarLockOnFsmState radarState,
        System.Numerics.Vector3 craftPosition,
        System.Numerics.Vector3 craftNoseWorld,
        System.Numerics.Quaternion fireOrientation,
        byte shooterFactionId,
        uint shooterEntityId,
        ReadOnlySpan<TargetCandidate> targets,
        bool isSecondaryFireHeld,
        float fixedDeltaTimeSeconds,
        uint forcedTargetId,
        ulong tick,
        MissileGuidanceStepper missileStepper,
        ISimulationEventPublisher? eventBus = null);
}
