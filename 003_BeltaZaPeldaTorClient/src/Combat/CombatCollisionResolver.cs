using Godot;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Client.Combat
{
    internal static class CombatCollisionResolver
    {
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
