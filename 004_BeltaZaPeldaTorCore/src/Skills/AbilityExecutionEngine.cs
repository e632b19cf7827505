/*
 * Drives up to ten ability slots through a per-slot state machine that advances by tick counts.
 * AssignSlot fills a slot from the skill catalog, scaled by rank. TryTriggerSlot checks role and
 * costs, deducts them, and moves the slot into Channeling or straight into execution. StepTick,
 * called once per tick, passes each busy slot whose PhaseEndTick has been reached to
 * AbilitySlotTransitionHandler. The handler moves Channeling to execution, Active to Cooldown, and
 * Cooldown or Interrupted back to Ready, adding the skill's buff through ActiveBuffManager when
 * the skill executes.
 */
using System;
using BeltaZa.PeldaTor.Core.Buffs;
using BeltaZa.PeldaTor.Core.Simulation;

namespace BeltaZa.PeldaTor.Core.Skills;

/// <summary>
/// Runs ability slots through an explicit 5-state execution loop
/// (ready, channeling, active, cooldown, interrupted) with deterministic tick timing.
/// </summary>
public sealed class AbilityExecutionEngine
{
    public const int MaxSlots = 10; // 5 Traditional + 5 Squadron

    /// <summary>
    /// Slots are immutable records, so every transition replaces the whole entry; the index here is
    /// the slotIndex used by every public method.
    /// </summary>
    private readonly AbilitySlotRuntime[] _slots = new AbilitySlotRuntime[MaxSlots];

    public AbilityExecutionEngine()
    {
        // Reset fills every slot with Empty, so a new engine starts with all ten slots unassigned
        // and Ready.
        Reset();
    }

    /// <summary>
    /// The uint cast turns negative indexes into large values, so one comparison rejects both
    /// negatives and indexes of 10 or more; reads out of range return Empty instead of throwing.
    /// </summary>
    public AbilitySlotRuntime GetSlotRuntime(int slotIndex) =>
        (uint)slotIndex < MaxSlots ? _slots[slotIndex] : AbilitySlotRuntime.Empty;

    public void AssignSlot(int slotIndex, SkillId skillId, int rank = 1)
    {
        if ((uint)slotIndex >= MaxSlots)
        {
            return;
        }

        if (skillId == SkillId.None)
        {
            _slots[slotIndex] = AbilitySlotRuntime.Empty;
            return;
        }

        RoleSkillCatalog.TryGetSkill(skillId, out SkillDefinition baseDef);
        SkillDefinition scaledDef = baseDef.ForRank(rank);

        // Rank is stored as at least 1, so a rank of 0 or below is kept as 1 for later ForRank
        // lookups; both phase ticks start at 0.
        _slots[slotIndex] = new AbilitySlotRuntime(
            skillId,
            AbilityExecutionState.Ready,
            Math.Max(1, rank),
            0u,
            0u,
            scaledDef.SpCost,
            scaledDef.EnergyCost);
    }

    /// <summary>
    /// Validates costs and starts channeling (or direct active phase) for a specific slot.
    /// </summary>
    public bool TryTriggerSlot(
        int slotIndex,
        Frames.FrameRole activeRole,
        ref float currentSp,
        ref float currentEnergy,
        uint currentTick,
        ActiveBuffManager buffManager,
        out string failureReason)
    {
        if ((uint)slotIndex >= MaxSlots)
        {
            failureReason = "Invalid slot";
            return false;
        }

        // A ref to the array element lets the checks read the slot without copying it; changes are
        // still written back as new records through with.
        ref AbilitySlotRuntime slot = ref _slots[slotIndex];
        if (slot.SkillId == SkillId.None)
        {
            failureReason = "No ability assigned";
            return false;
        }

        // Any state other than Ready blocks triggering; only Cooldown is reported as cooldown,
        // while Channeling, Active and Interrupted are all reported as busy.
        if (!slot.IsReady)
        {
            failureReason = slot.IsOnCooldown ? "Ability on cooldown" : "Ability busy";
            return false;
        }

        // The definition is read again and scaled from the slot's stored rank here; the costs
        // cached in the slot are not used.
        RoleSkillCatalog.TryGetSkill(slot.SkillId, out SkillDefinition baseDef);
        SkillDefinition def = baseDef.ForRank(slot.Rank);

        // Universal skills pass for any role; every other skill needs the caller's active role to
        // match exactly.
        if (def.RequiredRole != Frames.FrameRole.Universal && def.RequiredRole != activeRole)
        {
            failureReason = "Role mismatch";
            return false;
        }

        if (currentSp < def.SpCost)
        {
            failureReason = "Insufficient SP";
            return false;
        }

        if (currentEnergy < def.EnergyCost)
        {
            failureReason = "Insufficient Boost Energy";
            return false;
        }

        // Deduct immediate costs
        currentSp -= def.SpCost;
        // SP was just checked to be at least the cost, so it is subtracted directly; energy is
        // clamped at zero, e.g. 30 energy with a cost of 25 leaves 5.
        currentEnergy = Math.Max(0.0f, currentEnergy - def.EnergyCost);

        if (def.IsChannelingRequired)
        {
            // The skill executes only after ChannelTicks, e.g. a trigger at tick 1000 with 30
            // channel ticks ends at 1030, and StepTick executes it on the first call at tick 1030
            // or later.
            _slots[slotIndex] = slot with
            {
                State = AbilityExecutionState.Channeling,
                PhaseStartTick = currentTick,
                PhaseEndTick = currentTick + def.ChannelTicks
            };
            failureReason = string.Empty;
            return true;
        }

        // Immediate execution without channeling latency
        AbilitySlotTransitionHandler.ApplyExecution(ref _slots[slotIndex], in def, currentTick, buffManager);
        failureReason = string.Empty;
        return true;
    }

    /// <summary>
    /// Interrupts critical casting/channeling phase (e.g., organic role transition).
    /// </summary>
    public void InterruptSlot(int slotIndex, uint currentTick, uint penaltyCooldownTicks = 120u)
    {
        if ((uint)slotIndex >= MaxSlots)
        {
            return;
        }

        ref AbilitySlotRuntime slot = ref _slots[slotIndex];
        // Only Channeling or Active slots are interrupted; Ready, Cooldown and Interrupted slots
        // are left alone, so repeated calls do not extend the penalty.
        if (slot.IsChanneling || slot.IsActive)
        {
            // Costs already deducted are not refunded; StepTick returns the slot to Ready once the
            // penalty, 120 ticks by default, has passed.
            _slots[slotIndex] = slot with
            {
                State = AbilityExecutionState.Interrupted,
                PhaseStartTick = currentTick,
                PhaseEndTick = currentTick + penaltyCooldownTicks
            };
        }
    }

    /// <summary>
    /// Master deterministic simulation loop for skill state machines. Called once per tick.
    /// </summary>
    public void StepTick(uint currentTick, ActiveBuffManager buffManager, Action<SkillId>? onSignatureTriggered = null)
    {
        for (int i = 0; i < MaxSlots; i++)
        {
            ref AbilitySlotRuntime slot = ref _slots[i];
            // Unassigned and Ready slots have no pending phase and are skipped.
            if (slot.SkillId == SkillId.None || slot.IsReady)
            {
                continue;
            }

            // A slot advances at most one state per call, and the new phase starts at currentTick,
            // not at the old PhaseEndTick.
            if (currentTick >= slot.PhaseEndTick)
            {
                AbilitySlotTransitionHandler.StepSlotTransition(ref slot, currentTick, buffManager, onSignatureTriggered);
            }
        }
    }

    public void Reset()
    {
        for (int i = 0; i < MaxSlots; i++)
        {
            _slots[i] = AbilitySlotRuntime.Empty;
        }
    }
}

/// <summary>
/// Snapshot of one slot: state, rank, cached costs and the tick window of the current phase.
/// </summary>
public readonly record struct AbilitySlotRuntime(
    SkillId SkillId,
    AbilityExecutionState State,
    int Rank,
    uint PhaseStartTick,
    uint PhaseEndTick,
    float SpCost,
    float EnergyCost)
{
    public static AbilitySlotRuntime Empty => new AbilitySlotRuntime(
        SkillId.None,
        AbilityExecutionState.Ready,
        0,
        0u,
        0u,
        0.0f,
        0.0f);

    public bool IsReady => State == AbilityExecutionState.Ready;
    public bool IsChanneling => State == AbilityExecutionState.Channeling;
    public bool IsActive => State == AbilityExecutionState.Active;
    public bool IsOnCooldown => State == AbilityExecutionState.Cooldown;
    public bool IsInterrupted => State == AbilityExecutionState.Interrupted;

    /// <summary>
    /// Converts the ticks left in the current phase to seconds using the fixed tick length; a phase
    /// that has ended reports 0.
    /// </summary>
    public float GetRemainingSeconds(uint currentTick)
    {
        if (PhaseEndTick <= currentTick)
        {
            return 0.0f;
        }

        // 60 Hz simulation tick
        return (float)(PhaseEndTick - currentTick) * FixedTickRunner.FixedDeltaTimeSeconds;
    }

    /// <summary>
    /// Fraction of the phase elapsed, e.g. start 100, end 160, tick 130 gives 0.5; an empty or
    /// reversed window gives 0.
    /// </summary>
    public float GetProgressFraction(uint currentTick)
    {
        if (PhaseEndTick <= PhaseStartTick || currentTick <= PhaseStartTick)
        {
            return 0.0f;
        }

        if (currentTick >= PhaseEndTick)
        {
            return 1.0f;
        }

        return (float)(currentTick - PhaseStartTick) / (float)(PhaseEndTick - PhaseStartTick);
    }
}

/// <summary>
/// Shared transition rules used both by StepTick and by immediate execution in TryTriggerSlot.
/// </summary>
internal static class AbilitySlotTransitionHandler
{
    public static void StepSlotTransition(
        ref AbilitySlotRuntime slot,
        uint currentTick,
        ActiveBuffManager buffManager,
        Action<SkillId>? onSignatureTriggered)
    {
        RoleSkillCatalog.TryGetSkill(slot.SkillId, out SkillDefinition baseDef);
        SkillDefinition def = baseDef.ForRank(slot.Rank);

        if (slot.IsChanneling)
        {
            ApplyExecution(ref slot, in def, currentTick, buffManager);
            // The signature callback fires only when a channel completes, not when a skill
            // executes immediately from TryTriggerSlot.
            onSignatureTriggered?.Invoke(slot.SkillId);
            return;
        }

        if (slot.IsActive)
        {
            slot = slot with
            {
                State = AbilityExecutionState.Cooldown,
                PhaseStartTick = currentTick,
                PhaseEndTick = currentTick + def.CooldownTicks
            };
            return;
        }

        // Cooldown or Interrupted finished
        slot = slot with
        {
            State = AbilityExecutionState.Ready,
            PhaseStartTick = 0u,
            PhaseEndTick = 0u
        };
    }

    public static void ApplyExecution(
        ref AbilitySlotRuntime slot,
        in SkillDefinition def,
        uint currentTick,
        ActiveBuffManager buffManager)
    {
        // Apply the skill's timed buff effect
        if (buffManager != null && def.DurationTicks > 0)
        {
            // The buff is tagged with the skill's numeric id and expires DurationTicks after the
            // current tick.
            var buf = new ActiveBuff(
                (uint)def.SkillId,
                def.BuffEffect,
                def.BuffMagnitude,
                currentTick + def.DurationTicks,
                0u,
                1);

            buffManager.TryAddOrRefreshBuff(in buf, 1);
        }

        // Skills with no duration skip the Active phase and go straight to Cooldown.
        if (def.DurationTicks > 0)
        {
            slot = slot with
            {
                State = AbilityExecutionState.Active,
                PhaseStartTick = currentTick,
                PhaseEndTick = currentTick + def.DurationTicks
            };
        }
        else
        {
            slot = slot with
            {
                State = AbilityExecutionState.Cooldown,
                PhaseStartTick = currentTick,
                PhaseEndTick = currentTick + def.CooldownTicks
            };
        }
    }
}
