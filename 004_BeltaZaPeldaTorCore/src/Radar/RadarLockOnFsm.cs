using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Events;

namespace BeltaZa.PeldaTor.Core.Radar;

/// <summary>
/// Pure, stateless deterministic Finite State Machine driving single-target radar lock-on and
/// salvo release over <see cref="RadarLockOnFsmState"/>.
/// </summary>
/// <remarks>
/// Scanning finds no target; Locking accumulates ticks on one target until
/// <see cref="AdvancedRadarSpec.RequiredLockTicks"/>; Locked fires when the trigger is held;
/// SalvoRelease is the tick of the launch and starts the salvo cooldown; Cooldown counts it down.
/// Idle is only the initial (or reset) state.
/// </remarks>
public static class RadarLockOnFsm
{
    /// <summary>
    /// Advances the lock-on state by one fixed tick.
    /// </summary>
    /// <param name="spec">Radar range, cone, lock time and salvo cooldown.</param>
    /// <param name="state">The state after the previous tick.</param>
    /// <param name="craftPosition">World position of the radar.</param>
    /// <param name="craftForward">Unit boresight direction.</param>
    /// <param name="shooterFactionId">Candidates of this faction are never locked.</param>
    /// <param name="targets">Lockable candidates.</param>
    /// <param name="isFireHeld">Secondary trigger; releases the salvo once the lock is solid.</param>
    /// <param name="fixedDeltaTimeSeconds">Fixed tick duration in seconds.</param>
    /// <param name="isSalvoFireConfirmed">True only on the tick the salvo is released.</param>
    /// <param name="forcedTargetId">A designated target, preferred while it passes the radar checks; 0 for none.</param>
    /// <param name="tick">Simulation tick, stamped on published events.</param>
    /// <param name="trackerEntityId">Entity carrying the radar; never locks itself.</param>
    /// <param name="eventBus">Receives a <see cref="MissileLockedEvent"/> when locking starts on a target and when it becomes solid.</param>
    /// <returns>The state after this tick.</returns>
    public static RadarLockOnFsmState StepTick(
        in AdvancedRadarSpec spec,
        in RadarLockOnFsmState state,
        Vector3 craftPosition,
        Vector3 craftForward,
        byte shooterFactionId,
        ReadOnlySpan<TargetCandidate> targets,
        bool isFireHeld,
        float fixedDeltaTimeSeconds,
        out bool isSalvoFireConfirmed,
        uint forcedTargetId = 0,
        ulong tick = 0,
        uint trackerEntityId = 0,
        ISimulationEventPublisher? eventBus = null)
    {
        isSalvoFireConfirmed = false;

        // After a release the radar keeps the target id but cannot fire until the cooldown has run
        // out; the lock is re-checked on the tick it ends.
        if (state.CurrentState is RadarLockState.SalvoRelease or RadarLockState.Cooldown)
        {
            float remaining = MathF.Max(0f, state.CooldownRemaining - fixedDeltaTimeSeconds);
            if (remaining > 0f)
            {
                return state with
                {
                    CurrentState = RadarLockState.Cooldown,
                    CooldownRemaining = remaining
                };
            }
        }

        if (!TrySelectTarget(in spec, in state, craftPosition, craftForward, shooterFactionId, targets, forcedTargetId, trackerEntityId, out uint targetId))
        {
            return new RadarLockOnFsmState(RadarLockState.Scanning, 0u, 0u, 0f);
        }

        // Progress carries over only while the same target stays selected; a new target starts
        // from zero.
        bool isSameTarget = targetId == state.LockedTargetEntityId;
        uint previousTicks = isSameTarget ? state.AccumulatedLockTicks : 0u;
        uint lockTicks = previousTicks == uint.MaxValue ? previousTicks : previousTicks + 1u;

        if (!isSameTarget)
        {
            eventBus?.Publish(new MissileLockedEvent(tick, trackerEntityId, targetId, false));
        }

        if (lockTicks < spec.RequiredLockTicks)
        {
            return new RadarLockOnFsmState(RadarLockState.Locking, targetId, lockTicks, 0f);
        }

        // The solid-lock event fires once, on the tick the requirement is first met for this
        // target.
        if (!isSameTarget || previousTicks < spec.RequiredLockTicks)
        {
            eventBus?.Publish(new MissileLockedEvent(tick, trackerEntityId, targetId, true));
        }

        if (isFireHeld)
        {
            isSalvoFireConfirmed = true;
            return new RadarLockOnFsmState(RadarLockState.SalvoRelease, targetId, lockTicks, spec.SalvoCooldownSeconds);
        }

        return new RadarLockOnFsmState(RadarLockState.Locked, targetId, lockTicks, 0f);
    }

    /// <summary>
    /// Picks the target for this tick: the forced target if it passes the radar checks, else the
    /// currently tracked one if it still does, else the valid candidate closest to the boresight.
    /// </summary>
    private static bool TrySelectTarget(
        in AdvancedRadarSpec spec,
        in RadarLockOnFsmState state,
        Vector3 craftPosition,
        Vector3 craftForward,
        byte shooterFactionId,
        ReadOnlySpan<TargetCandidate> targets,
        uint forcedTargetId,
        uint trackerEntityId,
        out uint targetId)
    {
        uint currentTargetId = state.LockedTargetEntityId;
        bool isCurrentValid = false;
        int bestIndex = -1;
        float bestDot = float.NegativeInfinity;

        for (int i = 0; i < targets.Length; i++)
        {
            ref readonly TargetCandidate candidate = ref targets[i];
            if (!IsLockable(in spec, craftPosition, craftForward, shooterFactionId, trackerEntityId, in candidate))
            {
                continue;
            }

            if (forcedTargetId != 0 && candidate.EntityId == forcedTargetId)
            {
                targetId = forcedTargetId;
                return true;
            }

            if (currentTargetId != 0 && candidate.EntityId == currentTargetId)
            {
                isCurrentValid = true;
            }

            // Ties keep the earlier candidate in span order.
            float dot = Vector3.Dot(craftForward, Vector3.Normalize(candidate.Position - craftPosition));
            if (dot > bestDot)
            {
                bestDot = dot;
                bestIndex = i;
            }
        }

        if (isCurrentValid)
        {
            targetId = currentTargetId;
            return true;
        }

        targetId = bestIndex >= 0 ? targets[bestIndex].EntityId : 0u;
        return bestIndex >= 0;
    }

    private static bool IsLockable(
        in AdvancedRadarSpec spec,
        Vector3 craftPosition,
        Vector3 craftForward,
        byte shooterFactionId,
        uint trackerEntityId,
        in TargetCandidate candidate)
    {
        // Entity id 0 stands for "no target" in the lock state, so it can never be locked.
        return candidate.EntityId != 0
            && candidate.EntityId != trackerEntityId
            && candidate.FactionId != shooterFactionId
            && RadarTargetScanner.IsTargetValid(craftPosition, craftForward, in candidate, in spec);
    }
}
