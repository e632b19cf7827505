/*
 * Names the three skill branches, numbered 0 to 2.
 */
namespace BeltaZa.PeldaTor.Core.Skills;

public enum SkillBranchKind
{
	AssaultOrdnance = 0,
	AerobaticsPropulsion = 1,
	ElectronicWarfareSupport = 2
}
