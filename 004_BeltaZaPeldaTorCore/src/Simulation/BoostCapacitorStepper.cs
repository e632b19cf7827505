/*
 * Advances boost energy one tick at a time from an immutable BoostCapacitorState and returns the
 * next state, so callers must feed each result back into the following call. StepTick sends locked
 * capacitors down a lockout path, which waits out the cooldown and then recharges until the
 * reserve ratio is reached. Unlocked capacitors either drain while boost is requested or count
 * down the regen delay and then recharge. DeductExternalEnergy applies one-off costs between ticks
 * and, like draining, locks the capacitor once energy falls to about zero.
 */
using System;

namespace BeltaZa.PeldaTor.Core.Simulation;

/// <summary>
/// A stateless, tick-deterministic decay and hysteresis engine for boost energy.
/// </summary>
public static class BoostCapacitorStepper
{
    /// <summary>
    /// Stateless step advancing the capacitor battery, balancing net drain against recharging.
    /// </summary>
    public static BoostCapacitorState StepTick(
        in BoostCapacitorState current,
        bool wantsBoost,
        float maxEnergy,
        float drainRatePerSec,
        float regenRatePerSec,
        float dt,
        out bool isBoostActive)
    {
        // ─────────────────────────────────────────────────────
        // PASS 1: DEPLETION HYSTERESIS LOCKOUT PATH
        // ─────────────────────────────────────────────────────
        if (current.IsDepletionLocked)
        {
            // While locked, the boost request is ignored entirely, so holding the input cannot
            // shorten or skip the lockout.
            isBoostActive = false;
            return StepDepletedState(in current, maxEnergy, regenRatePerSec, dt);
        }

        // ─────────────────────────────────────────────────────
        // PASS 2: ACTIVE BURN OR RECHARGE
        // ─────────────────────────────────────────────────────
        return StepActiveState(
            in current,
            wantsBoost,
            maxEnergy,
            drainRatePerSec,
            regenRatePerSec,
            dt,
            out isBoostActive);
    }

    /// <summary>
    /// Instantly debits an external energy cost from the capacitor.
    /// </summary>
    public static BoostCapacitorState DeductExternalEnergy(in BoostCapacitorState current, float amount)
    {
        float adjustedEnergy = MathF.Max(0f, current.SpecificEnergy - amount);

        // Anything at or below 1e-06 counts as empty and triggers a full lockout with a fresh 3 s
        // cooldown, replacing whatever timer was running.
        if (adjustedEnergy <= 1e-06f)
        {
            return new BoostCapacitorState(0f, true, BoostCapacitorState.DepletionCooldownDelaySeconds);
        }

        // The lock flag is kept, and the timer is raised to at least 0.75 s without ever
        // shortening a longer cooldown already in progress.
        return current with
        {
            SpecificEnergy = adjustedEnergy,
            CooldownTimerSeconds = MathF.Max(current.CooldownTimerSeconds, BoostCapacitorState.NormalRegenDelaySeconds)
        };
    }

    // ─────────────────────────────────────────────────────
    // INTERNAL ALGORITHMS
    // ─────────────────────────────────────────────────────

    private static BoostCapacitorState StepDepletedState(in BoostCapacitorState current, float maxEnergy, float regenRatePerSec, float dt)
    {
        // Phase A: Lockout countdown window
        float tickBoundaryThreshold = 0.5f * dt;

        // Remainders under half a tick count as expired. With dt 0.1, a timer of 0.12 leaves 0.02,
        // which is at most 0.05, so recharge starts this same tick instead of spending a whole
        // tick on a sliver. A timer of 3.0 simply becomes 2.9 with energy unchanged.
        if (current.CooldownTimerSeconds > tickBoundaryThreshold)
        {
            float timer = MathF.Max(0f, current.CooldownTimerSeconds - dt);
            if (timer > tickBoundaryThreshold)
            {
                return current with { CooldownTimerSeconds = timer };
            }
        }

        // Phase B: Active charge recirculation
        float recharged = Math.Clamp(current.SpecificEnergy + regenRatePerSec * dt, 0f, maxEnergy);
        // With maxEnergy 100 the target is 25, so 24.9 stays locked. The epsilon lets a float
        // result a hair under 25 still count as reached.
        float recoveryTarget = maxEnergy * BoostCapacitorState.MinReengageThresholdRatio;

        bool remainsLocked = recharged < recoveryTarget - 1e-06f;

        return new BoostCapacitorState(recharged, remainsLocked, 0f);
    }

    private static BoostCapacitorState StepActiveState(
        in BoostCapacitorState current,
        bool wantsBoost,
        float maxEnergy,
        float drainRatePerSec,
        float regenRatePerSec,
        float dt,
        out bool isBoostActive)
    {
        // ── ACTIVATION PASS ──
        if (wantsBoost && current.SpecificEnergy > 1e-06f)
        {
            // Drain is not clamped, so a single large tick can overshoot below zero. That case is
            // caught just below and stored as exactly 0.
            float drained = current.SpecificEnergy - drainRatePerSec * dt;

            if (drained <= 1e-06f)
            {
                // The tick that empties the capacitor reports boost as inactive even though energy
                // was spent.
                isBoostActive = false;
                return new BoostCapacitorState(0f, true, BoostCapacitorState.DepletionCooldownDelaySeconds);
            }

            isBoostActive = true;
            // Every boosting tick resets the delay to 0.75 s, so regeneration only begins after
            // 0.75 s with no boost.
            return new BoostCapacitorState(
                drained,
                false,
                BoostCapacitorState.NormalRegenDelaySeconds);
        }

        // ── RECHARGE PASS ──
        isBoostActive = false;

        // Timer runout phase
        float activeTickThreshold = 0.5f * dt;

        // Uses the same half-tick expiry rule as the lockout path. A running delay holds energy
        // still until it lapses.
        if (current.CooldownTimerSeconds > activeTickThreshold)
        {
            float timer = MathF.Max(0f, current.CooldownTimerSeconds - dt);
            if (timer > activeTickThreshold)
            {
                return current with { CooldownTimerSeconds = timer };
            }
        }

        // The result is clamped to [0, maxEnergy]. For example, energy 99 with regen 20 and dt 0.1
        // gives 101, which is stored as 100.
        float r = Math.Clamp(current.SpecificEnergy + regenRatePerSec * dt, 0f, maxEnergy);

        return new BoostCapacitorState(r, false, 0f);
    }
}
