using System;
using System.Collections.Generic;
using Godot;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Core.PvE.Loot;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Client.Combat
{
    internal static class CombatCollisionResolver
    {
        /// <summary>
        /// Squared 4-unit hit radius, the same as the dummy's; it covers the drone's 3.6-unit
        /// shield sphere.
        /// </summary>
        private const float DroneHitRadiusSq = 16.0f;

        /// <summary>
        /// Tests every active ballistic projectile against the dummy first, then the drones in list
        /// order. The first target inside the hit radius takes the damage and spends the
        /// projectile; a drone destroyed by the hit hands its loot drop to onDroneDefeated.
        /// </summary>
        public static void ResolveProjectileCollisions(
            OryxCradleFlightRigController rig,
            TargetDummyDroneNode? dummy,
            List<TargetDroneViewNode> drones,
            Node3D? parent,
            ref Xoroshiro128StarStar prng,
            Vector3 playerPos,
            DroneDefeatedCallback onDroneDefeated)
        {
            ReadOnlySpan<BallisticProjectile> projectiles = rig.ProjectilePool.Projectiles;
            for (int i = 0; i < projectiles.Length; i++)
            {
                // A copy, since a hit deactivates the slot in the pool.
                BallisticProjectile p = projectiles[i];
                if (!p.IsActive)
                {
                    continue;
                }

                Vector3 projPos = new(p.Position.X, p.Position.Y, p.Position.Z);
                if (TryDamageDummyProjectile(rig, dummy, parent, in p, projPos, i, ref prng))
                {
                    continue;
                }

                if (FindDroneWithin(drones, projPos, DroneHitRadiusSq) is TargetDroneViewNode drone)
                {
                    rig.ProjectilePool.Deactivate(i);
                    DamageDrone(rig, drone, parent, p.Damage, p.PierceRating, p.AccuracyRating, p.ShooterEntityId, playerPos, ref prng, onDroneDefeated);
                }
            }
        }

        /// <summary>
        /// Detonates every active missile whose proximity fuse reaches the dummy or a drone,
        /// whichever it meets first; it need not be the missile's own target.
        /// </summary>
        public static void ResolveMissileCollisions(
            OryxCradleFlightRigController rig,
            TargetDummyDroneNode? dummy,
            List<TargetDroneViewNode> drones,
            Node3D? parent,
            ref Xoroshiro128StarStar prng,
            Vector3 playerPos,
            DroneDefeatedCallback onDroneDefeated)
        {
            ReadOnlySpan<GuidedMissile> missiles = rig.MissileStepper.Missiles;
            for (int i = 0; i < missiles.Length; i++)
            {
                GuidedMissile m = missiles[i];
                if (!m.IsActive)
                {
                    continue;
                }

                Vector3 missilePos = new(m.Position.X, m.Position.Y, m.Position.Z);
                float fuseSq = m.ProximityFuseRadius * m.ProximityFuseRadius;
                if (TryDamageDummyMissile(rig, dummy, parent, in m, missilePos, fuseSq, ref prng))
                {
                    continue;
                }

                if (FindDroneWithin(drones, missilePos, fuseSq) is TargetDroneViewNode drone)
                {
                    rig.MissileStepper.Deactivate(m.MissileId);
                    DamageDrone(rig, drone, parent, m.Damage, m.PierceRating, m.AccuracyRating, m.ShooterEntityId, playerPos, ref prng, onDroneDefeated);
                }
            }
        }

        /// <summary>
        /// The first drone in list order within the squared radius of a point. Hidden or dead
        /// drones are skipped, so shots pass through a drone awaiting respawn.
        /// </summary>
        private static TargetDroneViewNode? FindDroneWithin(List<TargetDroneViewNode> drones, Vector3 point, float radiusSq)
        {
            foreach (TargetDroneViewNode drone in drones)
            {
                if (drone.Visible && drone.Vitals.IsAlive && drone.GlobalPosition.DistanceSquaredTo(point) <= radiusSq)
                {
                    return drone;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves one hit on a drone through CombatDamageResolver the same way as on the dummy;
        /// the drone also records the shooter's threat from the player's position.
        /// </summary>
        private static void DamageDrone(
            OryxCradleFlightRigController rig,
            TargetDroneViewNode drone,
            Node3D? parent,
            float damage,
            float pierce,
            float accuracy,
            uint shooterEntityId,
            Vector3 playerPos,
            ref Xoroshiro128StarStar prng,
            DroneDefeatedCallback onDroneDefeated)
        {
            FrameVitalsState vitalsCopy = drone.Vitals;
            DamageResolutionResult res = CombatDamageResolver.ResolveDamage(
                in vitalsCopy,
                damage,
                pierce,
                accuracy,
                ref prng,
                false,
                0.05f,
                (ulong)rig.TickRunner.CurrentTick,
                shooterEntityId,
                drone.EntityId,
                rig.EventBus
            );

            FloatingCargoContainer? drop = drone.ApplyDamageResult(in res, shooterEntityId, playerPos);
            FloatingCombatTextManager.SpawnDamageText(parent, drone.GlobalPosition + Vector3.Up * 2.0f, in res);
            rig.CombatAnalytics.RecordDamageDealt(res.TotalDamageDealt, res.IsCritical);

            // Only the killing blow returns a drop.
            if (drop.HasValue)
            {
                onDroneDefeated(drone, drop.Value);
            }
        }

        private static bool TryDamageDummyProjectile(
            OryxCradleFlightRigController rig,
            TargetDummyDroneNode dummy,
            Node3D parent,
            in BallisticProjectile p,
            Vector3 projPos,
            int pIdx,
            ref Xoroshiro128StarStar prng)
        {
            // 16 is the squared distance, which gives a 4-unit hit radius.
            if (dummy == null || !dummy.Visible || dummy.GlobalPosition.DistanceSquaredTo(projPos) > 16.0f)
            {
                return false;
            }

            // The projectile slot is freed as soon as a hit is confirmed, before any damage is
            // worked out.
            rig.ProjectilePool.Deactivate(pIdx);
            // ResolveDamage works on a local copy of the vitals. The dummy itself changes only
            // through ApplyDamageResult.
            FrameVitalsState vitalsCopy = dummy.Vitals;
            // prng is passed by ref, so the rolls advance the caller's generator state.
            DamageResolutionResult res = CombatDamageResolver.ResolveDamage(
                ref vitalsCopy,
                p.Damage,
                p.PierceRating,
                p.AccuracyRating,
                ref prng,
                false, 
                0.05f, 
                (ulong)rig.TickRunner.CurrentTick,
                p.ShooterEntityId,
                dummy.EntityId,
                rig.EventBus
            );
            
            dummy.ApplyDamageResult(in res);
            // The damage text spawns 2 units above the dummy's position.
            FloatingCombatTextManager.SpawnDamageText(parent, dummy.GlobalPosition + Vector3.Up * 2.0f, in res);
            rig.CombatAnalytics.RecordDamageDealt(res.TotalDamageDealt, res.IsCritical);
            return true;
        }

        private static bool TryDamageDummyMissile(
            OryxCradleFlightRigController rig,
            TargetDummyDroneNode dummy,
            Node3D parent,
            in GuidedMissile m,
            Vector3 missilePos,
            float fuseSq,
            ref Xoroshiro128StarStar prng)
        {
            // fuseSq must already be squared. A 6-unit fuse radius is passed as 36.
            if (dummy == null || !dummy.Visible || dummy.GlobalPosition.DistanceSquaredTo(missilePos) > fuseSq)
            {
                return false;
            }

            // Missiles are deactivated by MissileId, while projectiles are deactivated by pool
            // index.
            rig.MissileStepper.Deactivate(m.MissileId);
            FrameVitalsState vitalsCopy = dummy.Vitals;
            DamageResolutionResult res = CombatDamageResolver.ResolveDamage(
                ref vitalsCopy,
                m.Damage,
                m.PierceRating,
                m.AccuracyRating,
                ref prng,
                false,
                0.05f,
                (ulong)rig.TickRunner.CurrentTick,
                m.ShooterEntityId,
                dummy.EntityId,
                rig.EventBus
            );
            
            dummy.ApplyDamageResult(in res);
            FloatingCombatTextManager.SpawnDamageText(parent, dummy.GlobalPosition + Vector3.Up * 2.0f, in res);
            rig.CombatAnalytics.RecordDamageDealt(res.TotalDamageDealt, res.IsCritical);
            return true;
        }
    }
}
