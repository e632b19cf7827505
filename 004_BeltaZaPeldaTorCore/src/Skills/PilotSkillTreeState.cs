namespace BeltaZa.PeldaTor.Core.Skills;

using System;
using BeltaZa.PeldaTor.Core.Buffs;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Simulation;

/// <summary>
/// Tracks operational pilot skill tree cooldowns and triggers abilities dynamically against spawned frames.
/// </summary>
public sealed class PilotSkillTreeState
{
    // Pre-allocated cooldown expiration ticks (Index = (int)SkillId)
    private readonly uint[] _cooldownExpirationTicks = new uint[MaxTrackedSkills];
    /// <summary>
    /// The length of the array above. Skill ids at or beyond 64 are never stored and so never
    /// report a cooldown.
    /// </summary>
    private const int MaxTrackedSkills = 64;

    /// <summary>
    /// Checks if requested skill is still on cooldown.
    /// </summary>
    public bool IsOnCooldown(SkillId skillId, uint currentTick)
    {
        int index = (int)skillId;
        // A negative id would pass this bound check and index out of range.
        return index < MaxTrackedSkills && _cooldownExpirationTicks[index] > currentTick;
    }

    /// <summary>
    /// Remaining cooldown time in seconds.
    /// </summary>
    public float GetCooldownRemainingSeconds(SkillId skillId, uint currentTick)
    {
        int index = (int)skillId;
        if (index >= MaxTrackedSkills || _cooldownExpirationTicks[index] <= currentTick)
        {
            return 0f;
        }

        // Assumes 60 ticks per second: 90 remaining ticks gives 1.5 seconds.
        return (_cooldownExpirationTicks[index] - currentTick) * FixedTickRunner.FixedDeltaTimeSeconds;
    }

    /// <summary>
    /// Verifies if skill can legally activate.
    /// </summary>
    public bool CanActivate(SkillId skillId, FrameRole activeRole, float currentEnergy, uint currentTick)
    {
        // Cooldown is checked first, so an unknown id outside the tracked range still fails at the
        // catalog lookup below.
        if (IsOnCooldown(skillId, currentTick))
        {
            return false;
        }

        if (!RoleSkillCatalog.TryGetSkill(skillId, out SkillDefinition definition))
        {
            return false;
        }

        // Enforce execution role matching active frame role
        if (definition.RequiredRole != activeRole)
        {
            return false;
        }

        // Energy exactly equal to the cost is enough.
        return currentEnergy >= definition.EnergyCost;
    }

    /// <summary>
    /// Attempts activation, updates cooldown ticks, deducts energy, and registers server buff mutation.
    /// </summary>
    public bool TryActivate(
        SkillId skillId,
        FrameRole activeRole,
        ref float currentEnergy,
        uint currentTick,
        ActiveBuffManager buffManager,
        out SkillDefinition definition)
    {
        if (!CanActivate(skillId, activeRole, currentEnergy, currentTick))
        {
            // The lookup still runs so the caller gets the definition, or the default on an
            // unknown id, to explain the refusal.
            RoleSkillCatalog.TryGetSkill(skillId, out definition);
            return false;
        }

        // This succeeds here because CanActivate already required the id to exist in the catalog.
        RoleSkillCatalog.TryGetSkill(skillId, out definition);

        // Deduct flight energy cost
        currentEnergy = System.Math.Max(0f, currentEnergy - definition.EnergyCost);

        // Commit cooldown expiration timestamp
        int index = (int)skillId;
        // Ids outside the tracked range activate without any cooldown being recorded.
        if (index < MaxTrackedSkills)
        {
            // Unsigned addition wraps if the tick nears uint.MaxValue, which would give an
            // expiration in the past.
            _cooldownExpirationTicks[index] = currentTick + definition.CooldownTicks;
        }

        // Spawn timed buff
        if (buffManager != null && definition.DurationTicks > 0)
        {
            // The skill id doubles as the buff type id, so reactivating the same skill refreshes
            // its buff rather than adding a second one; stacks are capped at 1.
            var buff = new ActiveBuff(
                BuffId: (uint)skillId,
                EffectKind: definition.BuffEffect,
                Magnitude: definition.BuffMagnitude,
                ExpirationTick: currentTick + definition.DurationTicks,
                SourceEntityId: 0u,
                StackCount: 1);

            // The result of adding the buff is ignored; energy and cooldown are already committed
            // either way.
            buffManager.TryAddOrRefreshBuff(in buff, 1);
        }

        return true;
    }

    /// <summary>
    /// Resets cooldowns array for pooling cycles.
    /// </summary>
    public void Reset()
    {
        // Zero means expired for any current tick, so every skill becomes usable at once.
        Array.Clear(_cooldownExpirationTicks, 0, _cooldownExpirationTicks.Length);
    }
}
