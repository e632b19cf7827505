/*
 * Advances a craft's radar lock-on state machine by one fixed tick and, when that machine reports
 * confirmed salvo fire, launches a missile volley through the supplied guidance stepper. The
 * public step rotates local -Z by the fire orientation into a forward vector, passes it to
 * RadarLockOnFsm.StepTick, and then aims every spawned missile at the locked target id held in the
 * returned state. The explicit interface method forwards its arguments unchanged to the public
 * one. The class keeps no per-craft state, so the caller must store the returned radar state and
 * pass it back on the next tick.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Events;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Core.Radar;

namespace BeltaZa.PeldaTor.Core.Weapons;

public sealed class SalvoMissileWeaponStepper : ISecondaryWeaponStepper
{
    /// <summary>
    /// The class has no fields, so this one shared instance can serve any number of craft.
    /// </summary>
    public static readonly SalvoMissileWeaponStepper Instance = new SalvoMissileWeaponStepper();

    /// <summary>Advances the radar lock-on state and launches a missile salvo once fire is confirmed.</summary>
    public RadarLockOnFsmState StepRadarAndSpawnSalvo(
        in AdvancedRadarSpec radarSpec,
        in SecondaryWeaponSpec weaponSpec,
        in RadarLockOnFsmState radarState,
        Vector3 craftPosition,
        Vector3 craftNoseWorld,
        Quaternion fireOrientation,
        byte shooterFactionId,
        uint shooterEntityId,
        ReadOnlySpan<TargetCandidate> targets,
        bool isSecondaryFireHeld,
        float fixedDeltaTimeSeconds,
        uint forcedTargetId,
        ulong tick,
        MissileGuidanceStepper missileStepper,
        ISimulationEventPublisher? eventBus = null)
    {
        // The check runs before the radar step, so a null stepper throws even on ticks where no
        // missile would launch.
        ArgumentNullException.ThrowIfNull(missileStepper);

        // This single forward vector feeds the radar step and also becomes every missile's initial
        // direction.
        Vector3 craftForward = Vector3.Transform(-Vector3.UnitZ, fireOrientation);

        RadarLockOnFsmState newRadarState = RadarLockOnFsm.StepTick(
            in radarSpec,
            in radarState,
            craftPosition,
            craftForward,
            shooterFactionId,
            targets,
            isSecondaryFireHeld,
            fixedDeltaTimeSeconds,
            out bool isSalvoFireConfirmed,
            forcedTargetId,
            tick,
            shooterEntityId,
            eventBus);

        if (isSalvoFireConfirmed)
        {
            // The target id is read from the state after this tick's step, so a lock completed on
            // this same tick is the one the missiles use.
            SpawnMissileSalvo(
                in weaponSpec,
                newRadarState.LockedTargetEntityId,
                craftNoseWorld,
                craftForward,
                fireOrientation,
                shooterEntityId,
                missileStepper,
                tick,
                eventBus);
        }

        return newRadarState;
    }

    RadarLockOnFsmState ISecondaryWeaponStepper.StepRadarAndSpawnSalvo(
        in AdvancedRadarSpec radarSpec,
        in SecondaryWeaponSpec weaponSpec,
        in RadarLockOnFsmState radarState,
        Vector3 craftPosition,
        Vector3 craftNoseWorld,
        Quaternion fireOrientation,
        byte shooterFactionId,
        uint shooterEntityId,
        ReadOnlySpan<TargetCandidate> targets,
        bool isSecondaryFireHeld,
        float fixedDeltaTimeSeconds,
        uint forcedTargetId,
        ulong tick,
        MissileGuidanceStepper missileStepper,
        ISimulationEventPublisher? eventBus) =>
        StepRadarAndSpawnSalvo(
            in radarSpec,
            in weaponSpec,
            in radarState,
            craftPosition,
            craftNoseWorld,
            fireOrientation,
            shooterFactionId,
            shooterEntityId,
            targets,
            isSecondaryFireHeld,
            fixedDeltaTimeSeconds,
            forcedTargetId,
            tick,
            missileStepper,
            eventBus);

    private static void SpawnMissileSalvo(
        in SecondaryWeaponSpec weaponSpec,
        uint lockedTargetId,
        Vector3 craftNoseWorld,
        Vector3 craftForward,
        Quaternion fireOrientation,
        uint shooterEntityId,
        MissileGuidanceStepper missileStepper,
        ulong tick,
        ISimulationEventPublisher? eventBus)
    {
        // A SalvoCount of zero or less still launches one missile.
        int salvoVolleyCount = Math.Max(1, weaponSpec.SalvoCount);

        for (int volleyIndex = 0; volleyIndex < salvoVolleyCount; volleyIndex++)
        {
            // Even indices take the negative lateral side and odd indices the positive side, so
            // the missiles alternate across the centreline.
            float lateralSign = (volleyIndex % 2 == 0) ? -1.0f : 1.0f;
            // Integer division groups the missiles in pairs, and each pair sits 0.35 below the one
            // before it: indices 0 and 1 get 0, indices 2 and 3 get 0.35, and index 4 gets 0.7.
            // With a lateral offset of 1, index 3 lands at (+1, vertical offset minus 0.35).
            float verticalStagger = (volleyIndex / 2) * 0.35f;

            var socketOffsetLocal = new Vector3(
                lateralSign * weaponSpec.HardpointLateralOffsetMeters,
                weaponSpec.HardpointVerticalOffsetMeters - verticalStagger,
                weaponSpec.HardpointForwardOffsetMeters);

            // The local socket offset is rotated by the fire orientation before it is added to the
            // nose position, so the sockets follow the craft's attitude.
            Vector3 launchPositionWorld = craftNoseWorld + Vector3.Transform(socketOffsetLocal, fireOrientation);

            // Every missile in the salvo shares the same direction, target and spec values, so
            // launch position is the only thing that differs between them.
            missileStepper.Spawn(
                origin: launchPositionWorld,
                initialDirection: craftForward,
                shooterId: shooterEntityId,
                targetId: lockedTargetId,
                damage: weaponSpec.MissileDamage,
                pierce: weaponSpec.PierceRating,
                accuracy: weaponSpec.AccuracyRating,
                speed: weaponSpec.MissileSpeed,
                maxTurnRateRad: weaponSpec.MaxTurnRateRadPerSec,
                proximityRadius: weaponSpec.ProximityFuseRadius,
                lifetimeSeconds: weaponSpec.LifetimeSeconds,
                damageType: weaponSpec.DamageType,
                isShieldPenetrating: weaponSpec.IsShieldPenetrating);

            // Each missile is a secondary shot, so shot counters and the launch sound see the salvo.
            eventBus?.Publish(new WeaponFiredEvent(tick, shooterEntityId, weaponSpec.WeaponId, true, launchPositionWorld, craftForward));
        }
    }
}
