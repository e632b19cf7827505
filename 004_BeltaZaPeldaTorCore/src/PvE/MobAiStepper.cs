/*
 * Advances one mob's AI by a single tick without side effects: the previous MobAiState and
 * positions go in, and a new state with desired velocity, aim direction and a fire request comes
 * out. StepTick first counts the fire cooldown down. It then routes to an idle orbit when there is
 * no target, or to a per-archetype routine; archetypes without one fall back to orbiting. Each
 * combat routine raises WantsFirePrimary only when the cooldown has reached zero inside its range,
 * and restarts the cooldown then. The caller has to pass the returned state back in next tick so
 * that timers, orbit angle and flank sign carry over.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.PvE;

public static class MobAiStepper
{
    /// <summary>
    /// Calculates next frame steering, aiming, and attack triggers based on the current target state.
    /// </summary>
    public static MobAiState StepTick(
        MobArchetype archetype,
        in MobAiState currentState,
        Vector3 mobPosition,
        Vector3 homePosition,
        float orbitRadius,
        float patrolSpeed,
        uint highestThreatTargetId,
        bool hasTarget,
        Vector3 targetPosition,
        Vector3 targetVelocity,
        float dt)
    {
        // Clamped at zero: with 0.2 s left and dt 0.5 this gives 0, not -0.3, so the ready check
        // below sees zero.
        float nextCooldown = Math.Max(0.0f, currentState.FireCooldownSeconds - dt);

        // Both checks apply: a target flagged present but with id 0 still makes the mob orbit.
        if (!hasTarget || highestThreatTargetId == 0)
        {
            return StepIdleOrbit(
                currentState,
                mobPosition,
                homePosition,
                orbitRadius,
                patrolSpeed,
                nextCooldown,
                dt
            );
        }

        return archetype switch
        {
            MobArchetype.SwarmDrone => StepSwarmDrone(
                currentState,
                mobPosition,
                highestThreatTargetId,
                targetPosition,
                nextCooldown,
                dt
            ),
            MobArchetype.GroundFlakTurret => StepFlakTurret(
                currentState,
                mobPosition,
                highestThreatTargetId,
                targetPosition,
                targetVelocity,
                nextCooldown
            ),
            MobArchetype.AirCruiserBoss => StepCruiserBoss(
                currentState,
                mobPosition,
                highestThreatTargetId,
                targetPosition,
                nextCooldown
            ),
            _ => StepIdleOrbit(
                currentState,
                mobPosition,
                homePosition,
                orbitRadius,
                patrolSpeed,
                nextCooldown,
                dt
            )
        };
    }

    private static MobAiState StepIdleOrbit(
        in MobAiState state,
        Vector3 mobPosition,
        Vector3 homePosition,
        float orbitRadius,
        float patrolSpeed,
        float fireCooldown,
        float dt)
    {
        // patrolSpeed serves both as the angular rate in radians per second and, below, as the
        // linear steering speed. The orbit point circles home at orbitRadius in the XZ plane and
        // bobs ±6 in Y at twice the rate. At angle 0 the point is (home.X, home.Y, home.Z +
        // orbitRadius).
        float nextAngle = state.OrbitAngle + (patrolSpeed * dt);
        float targetX = homePosition.X + (MathF.Sin(nextAngle) * orbitRadius);
        float targetZ = homePosition.Z + (MathF.Cos(nextAngle) * orbitRadius);
        float targetY = homePosition.Y + (MathF.Sin(nextAngle * 2.0f) * 6.0f);

        var orbitCenterTarget = new Vector3(targetX, targetY, targetZ);
        var toCenter = orbitCenterTarget - mobPosition;
        // The threshold of about 0.03 units keeps Normalize away from a zero vector once the mob
        // sits on the orbit point.
        var desiredVel = toCenter.LengthSquared() > 0.001f
            ? Vector3.Normalize(toCenter) * patrolSpeed
            : Vector3.Zero;

        // This is the derivative of (sin, cos), so the mob faces its direction of travel along the
        // circle.
        var aimDir = new Vector3(MathF.Cos(nextAngle), 0.0f, -MathF.Sin(nextAngle));

        // Drops the target and any fire request. BehaviorTimer and FlankDirection are kept as they
        // were.
        return state with
        {
            Behavior = MobAiBehaviorKind.PatrolOrbit,
            TargetEntityId = 0u,
            OrbitAngle = nextAngle,
            DesiredVelocity = desiredVel,
            AimDirection = aimDir,
            FireCooldownSeconds = fireCooldown,
            WantsFirePrimary = false
        };
    }

    private static MobAiState StepSwarmDrone(
        in MobAiState state,
        Vector3 mobPosition,
        uint targetId,
        Vector3 targetPos,
        float fireCooldown,
        float dt)
    {
        Vector3 diff = targetPos - mobPosition;
        float dist = diff.Length();
        // When the mob and target overlap, -Z stands in for the direction.
        Vector3 toTarget = dist > 0.001f ? diff / dist : -Vector3.UnitZ;

        float timer = state.BehaviorTimer + dt;
        MobAiBehaviorKind behavior = state.Behavior;
        float flankDir = state.FlankDirection;

        // Coming from any other behavior, such as PatrolOrbit, this enters DogfightFlank. After
        // that the phases swap every 4 s of accumulated timer. Each swap negates the flank sign
        // and zeroes the timer.
        if (behavior is not (MobAiBehaviorKind.DogfightFlank or MobAiBehaviorKind.StrafeRun) ||
            timer >= 4.0f)
        {
            behavior = behavior == MobAiBehaviorKind.DogfightFlank
                ? MobAiBehaviorKind.StrafeRun
                : MobAiBehaviorKind.DogfightFlank;
            flankDir = -flankDir;
            timer = 0.0f;
        }

        Vector3 desiredVel;
        if (behavior == MobAiBehaviorKind.DogfightFlank)
        {
            // Cross with UnitY is zero when the target is straight above or below, so UnitX
            // stands in as the flank axis there.
            var flankCross = Vector3.Cross(toTarget, Vector3.UnitY);
            var flankAxis = (flankCross.LengthSquared() > 0.001f
                ? Vector3.Normalize(flankCross)
                : Vector3.UnitX) * flankDir;
            // The mob moves sideways at 120 plus 25 toward the target, about 122.6 in total.
            desiredVel = flankAxis * 120.0f + (toTarget * 25.0f);
        }
        else
        {
            // A strafe run charges straight at the target at 175.
            desiredVel = toTarget * 175.0f;
        }

        bool firePrimary = false;
        // Fires within 400 units and then waits 0.5 s.
        if (dist <= 400.0f && fireCooldown <= 0.0f)
        {
            firePrimary = true;
            fireCooldown = 0.5f;
        }

        return state with
        {
            Behavior = behavior,
            TargetEntityId = targetId,
            BehaviorTimer = timer,
            FlankDirection = flankDir,
            DesiredVelocity = desiredVel,
            AimDirection = toTarget,
            FireCooldownSeconds = fireCooldown,
            WantsFirePrimary = firePrimary
        };
    }

    private static MobAiState StepFlakTurret(
        in MobAiState state,
        Vector3 mobPos,
        uint targetId,
        Vector3 targetPos,
        Vector3 targetVel,
        float fireCooldown)
    {
        Vector3 aimDir;
        // 600 is passed as the speed argument. When no intercept is found, the turret aims at the
        // target's current position.
        if (LeadTargetPredictor.TryPredictLeadIntercept(
            mobPos,
            targetPos,
            targetVel,
            600.0f,
            out Vector3 leadPt,
            out _))
        {
            var toLead = leadPt - mobPos;
            aimDir = toLead.LengthSquared() > 0.001f ? Vector3.Normalize(toLead) : -Vector3.UnitZ;
        }
        else
        {
            var toTarget = targetPos - mobPos;
            aimDir = toTarget.LengthSquared() > 0.001f ? Vector3.Normalize(toTarget) : -Vector3.UnitZ;
        }

        // The range check uses the target's current position, not the lead point: 800 units, with
        // 1.2 s between shots.
        float dist = Vector3.Distance(mobPos, targetPos);
        bool firePrimary = false;
        if (dist <= 800.0f && fireCooldown <= 0.0f)
        {
            firePrimary = true;
            fireCooldown = 1.2f;
        }

        // A turret never steers. BehaviorTimer, FlankDirection and OrbitAngle carry through
        // unchanged.
        return state with
        {
            Behavior = MobAiBehaviorKind.TurretTrackAndFire,
            TargetEntityId = targetId,
            DesiredVelocity = Vector3.Zero,
            AimDirection = aimDir,
            FireCooldownSeconds = fireCooldown,
            WantsFirePrimary = firePrimary
        };
    }

    private static MobAiState StepCruiserBoss(
        in MobAiState state,
        Vector3 mobPos,
        uint targetId,
        Vector3 targetPos,
        float fireCooldown)
    {
        var diff = targetPos - mobPos;
        float dist = diff.Length();
        Vector3 toTarget = dist > 0.001f ? diff / dist : -Vector3.UnitZ;

        bool firePrimary = false;
        if (dist <= 1200.0f && fireCooldown <= 0.0f)
        {
            firePrimary = true;
            fireCooldown = 0.75f;
        }

        // The boss drifts at a constant 20 along world -Z whatever the target does. It aims
        // straight at the target and fires within 1200 units every 0.75 s.
        return state with
        {
            Behavior = MobAiBehaviorKind.CapitalBarrage,
            TargetEntityId = targetId,
            DesiredVelocity = -Vector3.UnitZ * 20.0f,
            AimDirection = toTarget,
            FireCooldownSeconds = fireCooldown,
            WantsFirePrimary = firePrimary
        };
    }
}
