/*
 * Runs one combat step for a stationary turret: it aims at a predicted intercept point when the
 * lead solver finds one, otherwise straight at the target, then lets MinimumRangeKeeper.TryFire
 * decide firing from the true target distance and the cooldown. The result is a copy of the
 * incoming state with zero desired velocity, so the turret never moves. The class holds no
 * instance fields, so the single shared Instance serves every turret, and the interface method
 * forwards to the public one.
 */
using System;
using System.Numerics;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.PvE.Behaviors;

/// <summary>
/// Stateless, zero-thrust autonomous combat reducer governing stationary ground flak batteries.
/// Executes target lead prediction, updates the aim direction,
/// and triggers fire requests when cooldown and range allow.
/// </summary>
public sealed class GroundFlakTurretAiBehavior : IMobAiBehavior
{
    public static readonly GroundFlakTurretAiBehavior Instance = new GroundFlakTurretAiBehavior();

    public MobArchetype Archetype => MobArchetype.GroundFlakTurret;

    /// <summary>
    /// A tuned lead speed that is zero or negative falls back to 600 m/s, so the solver is never
    /// given a non-positive projectile speed.
    /// </summary>
    public MobAiState StepCombatBehavior(
        in MobArchetypeTuningSpec tuning,
        in MobAiState currentState,
        Vector3 mobPosition,
        uint highestThreatTargetId,
        Vector3 targetPosition,
        Vector3 targetVelocity,
        float fireCooldownSeconds,
        float fixedDeltaTimeSeconds)
    {
        // 1. Calculate ballistic lead prediction vector
        float leadSpeed = tuning.ProjectileLeadSpeedMetersPerSec > 0f 
            ? tuning.ProjectileLeadSpeedMetersPerSec 
            : 600f;

        Vector3 aimDirection;
        Vector3 predictedLead = default;
        float interceptTimeSeconds = default;
        // When no intercept is found, aim falls back to the target's current position; firing
        // range below is measured to the target itself, not to the lead point.
        if (BeltaZa.Framework.Math.LeadTargetPredictor.TryPredictLeadIntercept(
            mobPosition,
            targetPosition,
            targetVelocity,
            leadSpeed,
            out predictedLead,
            out interceptTimeSeconds))
        {
            var leadDiff = predictedLead - mobPosition;
            // The squared-length check keeps Normalize off near-zero vectors; a lead point 0.02 m
            // away gives 0.0004, below 0.001, so aim defaults to -Z, the forward axis.
            aimDirection = leadDiff.LengthSquared() > 0.001f 
                ? Vector3.Normalize(leadDiff) 
                : -Vector3.UnitZ;
        }
        else
        {
            var diff = targetPosition - mobPosition;
            aimDirection = diff.LengthSquared() > 0.001f 
                ? Vector3.Normalize(diff) 
                : -Vector3.UnitZ;
        }

        // 2. Measure distance to the target
        float distanceMeters = Vector3.Distance(mobPosition, targetPosition);

        // 3. Evaluate firing gates against cooldown schedule
        bool firedThisStep = MinimumRangeKeeper.TryFire(
            in tuning,
            distanceMeters,
            fireCooldownSeconds,
            out float updatedCooldown);

        // Resolve active firing directive
        return currentState with
        {
            Behavior = MobAiBehaviorKind.TurretTrackAndFire,
            TargetEntityId = highestThreatTargetId,
            DesiredVelocity = Vector3.Zero,
            AimDirection = aimDirection,
            FireCooldownSeconds = updatedCooldown,
            WantsFirePrimary = firedThisStep
        };
    }

    /// <summary>
    /// Forwards every argument unchanged, so callers through IMobAiBehavior get the same result.
    /// </summary>
    MobAiState IMobAiBehavior.StepCombatBehavior(
        in MobArchetypeTuningSpec tuning,
        in MobAiState currentState,
        Vector3 mobPosition,
        uint highestThreatTargetId,
        Vector3 targetPosition,
        Vector3 targetVelocity,
        float fireCooldownSeconds,
        float fixedDeltaTimeSeconds)
    {
        return StepCombatBehavior(
            in tuning,
            in currentState,
            mobPosition,
            highestThreatTargetId,
            targetPosition,
            targetVelocity,
            fireCooldownSeconds,
            fixedDeltaTimeSeconds);
    }
}
