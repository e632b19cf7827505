using System;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Core.Skills;

/// <summary>
/// Manages pilot Skill Points (SP) allocation, rank tracking, and 5-Standard + 5-Squadron
/// action bar slot assignments for networked ability triggers.
/// </summary>
public sealed partial class PilotSkillTreeProgression
{
    private const int MaxTrackedSkills = 64;
    private const int ActionBarCapacity = 10; // 5 Traditional + 5 Squadron

    public int UnallocatedSkillPoints { get; private set; }

    private readonly int[] _skillRanks = new int[MaxTrackedSkills];
    private readonly SkillId[] _actionBarSlots = new SkillId[ActionBarCapacity];

    public PilotSkillTreeProgression(int startingSkillPoints = 1)
    {
        UnallocatedSkillPoints = Math.Max(0, startingSkillPoints);
    }

    public int GetSkillRank(SkillId skillId)
    {
        int idx = (int)skillId;
        // Out-of-range skill ids report rank 0 instead of throwing.
        return (uint)idx < MaxTrackedSkills ? _skillRanks[idx] : 0;
    }

    /// <summary>
    /// Awards skill points from career progression, quest completions, or credits exchange.
    /// </summary>
    public void AwardSkillPoints(int points)
    {
        if (points > 0)
        {
            UnallocatedSkillPoints += points;
        }
    }

    /// <summary>
    /// Validates prerequisites and invests one SP to upgrade a skill rank.
    /// </summary>
    public bool TryUpgradeSkill(
        SkillId skillId,
        in PilotProgressionState progression,
        FrameRole activeRole,
        out int newRank)
    {
        // Preconditions, including the SP and index checks, are expected to be enforced by
        // CanUpgradeSkill before the unchecked array write.
        if (!CanUpgradeSkill(skillId, in progression, activeRole))
        {
            newRank = GetSkillRank(skillId);
            return false;
        }

        int idx = (int)skillId;
        // One upgrade costs exactly one point and raises the rank by one.
        _skillRanks[idx]++;
        UnallocatedSkillPoints--;
        newRank = _skillRanks[idx];
        return true;
    }

    /// <summary>
    /// Refunds all spent skill points, returning them to the unallocated pool.
    /// </summary>
    public int ResetSkills()
    {
        int refunded = 0;
        // Refunds one point per rank across every tracked skill, e.g. ranks 3 and 2 return 5
        // points.
        for (int i = 0; i < _skillRanks.Length; i++)
        {
            refunded += _skillRanks[i];
            _skillRanks[i] = 0;
        }

        // Action bar slots are not cleared here, so they can still reference skills now at rank 0.
        UnallocatedSkillPoints += refunded;
        return refunded;
    }

    public SkillId GetActionBarSlot(int slotIndex) =>
        (uint)slotIndex < ActionBarCapacity ? _actionBarSlots[slotIndex] : SkillId.None;

    /// <summary>
    /// Assigns a skill to the action bar. Validates that the pilot has invested at least 1 rank.
    /// </summary>
    public bool TryAssignActionBarSlot(int slotIndex, SkillId skillId)
    {
        if ((uint)slotIndex >= ActionBarCapacity)
        {
            return false;
        }

        // SkillId.None is always accepted so a slot can be cleared.
        if (skillId != SkillId.None && GetSkillRank(skillId) <= 0)
        {
            return false; // Cannot assign untrained skill
        }

        _actionBarSlots[slotIndex] = skillId;
        return true;
    }
}
