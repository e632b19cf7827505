using System;
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Events;

namespace BeltaZa.PeldaTor.Core.Weapons
{
    /// <summary>
    /// Static, stateless execution controller evaluating discrete laser / blaster tick boundaries.
    /// Enforces reattack rate constraints, temporal heat accummulation, cooling countdowns, 
    /// and penalty transitions.
    /// </summary>
    public static class StandardWeaponController
    {
        public static StandardWeaponState StepTick(
            in StandardWeaponSpec spec,
            in StandardWeaponState state,
            bool isTriggerHeld,
            float fixedDeltaTimeSeconds,
            out bool didFire,
            Vector3 firingOrigin = default,
            Vector3 firingDirection = default,
            ulong tick = 0UL,
            uint shooterEntityId = 0U,
            ISimulationEventPublisher? eventBus = null,
            SubTickFraction subTickFireOffset = default)
        {
            didFire = false;

            // 1. Enforce cached cooldown duration
            float remainingCooldown = Math.Max(0f, state.ReattackCooldownRemaining - fixedDeltaTimeSeconds);
            
            float currentHeat = state.CurrentHeat;
            bool isOverheated = state.IsOverheated;
            float overheatPenaltyTimer = state.OverheatPenaltyTimer;

            // 2. Process Heat Penalty & Passive Cooling Mechanics
            if (isOverheated)
            {
                overheatPenaltyTimer = Math.Max(0f, overheatPenaltyTimer - fixedDeltaTimeSeconds);
                // An overheated weapon cools at the normal rate, but it stays locked until it
                // meets both of the exit conditions below.
                currentHeat = Math.Max(0f, currentHeat - (spec.CoolingRatePerSecond * fixedDeltaTimeSeconds));

                // The lockout ends only when the penalty timer has run out and heat is at or below
                // 20% of the threshold, e.g. 20 when the threshold is 100.
                if (overheatPenaltyTimer <= 0f && currentHeat <= spec.OverheatThreshold * 0.2f)
                {
                    // Exit penalty state cleanly
                    isOverheated = false;
                    eventBus?.Publish(new OverheatStateChangedEvent(tick, shooterEntityId, currentHeat, false));
                }
            }
            else
            {
                currentHeat = Math.Max(0f, currentHeat - (spec.CoolingRatePerSecond * fixedDeltaTimeSeconds));
            }

            // 3. Fire Resolution Gating Decision Tree
            if (isTriggerHeld && !isOverheated && remainingCooldown <= 0f)
            {
                didFire = true;
                // The full reattack time is restarted without carrying any leftover, so the fire
                // rate is at most one shot per tick. It runs from the moment inside the tick at
                // which the shot left, so a shot late in the tick frees the next one later.
                remainingCooldown = spec.ReattackTimeSeconds + subTickFireOffset.ToElapsedSeconds(fixedDeltaTimeSeconds);

                // Accumulate thermal delta per projectile payload spawn
                currentHeat += spec.HeatPerShot;

                // The shot that crosses the threshold still fires; the lockout only applies from
                // the next tick on.
                if (currentHeat >= spec.OverheatThreshold)
                {
                    isOverheated = true;
                    overheatPenaltyTimer = spec.PenaltyCoolingDurationSeconds;
                    eventBus?.Publish(new OverheatStateChangedEvent(tick, shooterEntityId, currentHeat, true));
                }

                eventBus?.Publish(new WeaponFiredEvent(tick, shooterEntityId, spec.WeaponId, false, firingOrigin, firingDirection));
            }

            return new StandardWeaponState(remainingCooldown, currentHeat, isOverheated, overheatPenaltyTimer);
        }
    }
}
