using System;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Core.Skills;

public sealed partial class PilotSkillTreeProgression
{
    /// <summary>
    /// True when one more rank can be bought: a point is free, the skill sits in the active
    /// role's tree below the rank cap, and its tree prerequisite has the required rank.
    /// </summary>
    public bool CanUpgradeSkill(
        SkillId skillId,
        in PilotProgressionState progression,
        FrameRole activeRole)
    {
        int idx = (int)skillId;
        if (UnallocatedSkillPoints <= 0 || skillId == SkillId.None || (uint)idx >= MaxTrackedSkills)
        {
            return false;
        }

        if (!TryFindTreeNode(skillId, activeRole, out SkillTreeNodeDescriptor node))
        {
            return false;
        }

        if (_skillRanks[idx] >= SkillDefinition.MaxSkillRank)
        {
            return false;
        }

        // The tree node supplies the prerequisite; the role is already settled by the tree lookup.
        SkillPrerequisites prerequisites = SkillPrerequisites.None with
        {
            PrerequisiteSkill = node.PrerequisiteSkill,
            PrerequisiteSkillRank = node.PrerequisiteRank
        };

        return prerequisites.IsSatisfied(in progression, activeRole, GetSkillRank(node.PrerequisiteSkill));
    }

    private static bool TryFindTreeNode(SkillId skillId, FrameRole activeRole, out SkillTreeNodeDescriptor node)
    {
        ReadOnlySpan<SkillTreeNodeDescriptor> tree = SkillTreeLayoutCatalog.GetTreeForRole(activeRole);
        for (int i = 0; i < tree.Length; i++)
        {
            if (tree[i].SkillId == skillId)
            {
                node = tree[i];
                return true;
            }
        }

        node = default;
        return false;
    }
}
