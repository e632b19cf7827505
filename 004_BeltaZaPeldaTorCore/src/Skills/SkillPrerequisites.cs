using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Core.Skills;

/// <summary>
/// Immutable structural requirements gating a skill's timeline acquisition tier.
/// </summary>
public readonly record struct SkillPrerequisites(
    int RequiredLevel,
    PilotAttributeKind RequiredAttribute,
    int RequiredAttributeRating,
    FrameRole RequiredRole = FrameRole.Universal,
    SkillId PrerequisiteSkill = SkillId.None,
    int PrerequisiteSkillRank = 0)
{
    /// <summary>
    /// Baseline requirements: level one, any role, no attribute rating and no prerequisite skill.
    /// </summary>
    public static SkillPrerequisites None => new SkillPrerequisites(1, PilotAttributeKind.Attack, 0);

    /// <summary>
    /// Pure structural tree checker evaluating requirements against input state snapshot.
    /// </summary>
    public bool IsSatisfied(
        in PilotProgressionState progression,
        FrameRole activeRole,
        int prerequisiteLearnedRank)
    {
        // Level is checked first, so an underleveled pilot fails regardless of role or attribute
        // rating.
        if (progression.Level < RequiredLevel) return false;
        // Universal requirements match any active role; any other role must match exactly.
        if (RequiredRole != FrameRole.Universal && RequiredRole != activeRole) return false;
        // A zero required rating always passes here, which is how None imposes no attribute gate.
        if (progression.Attributes.GetRating(RequiredAttribute) < RequiredAttributeRating) return false;

        // Verify tree progression order (skipping structural 'None' anchors)
        if (PrerequisiteSkill != SkillId.None && prerequisiteLearnedRank < PrerequisiteSkillRank) return false;

        // The prerequisite rank check is skipped when PrerequisiteSkill is None, so a zero or
        // stale learned rank cannot block a root skill.
        return true;
    }
}
