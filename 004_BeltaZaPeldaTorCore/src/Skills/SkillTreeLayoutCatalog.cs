/*
 * Defines the skill tree layout for each airframe role as a static array of node descriptors, each
 * giving a skill, its branch, its tier and optionally a prerequisite skill and rank.
 * GetTreeForRole chooses the array for a FrameRole and returns a read-only span over that shared
 * array, so no copy is made per call. In every tree, tier-1 nodes have no prerequisite, and every
 * other node requires rank 1 of a node in the same branch exactly one tier below it. Universal
 * skills recur across trees, sometimes under different branches.
 */
using System;
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.Skills;

/// <summary>
/// Structural topology definition linking an isolated rail node into a branching tree.
/// </summary>
public readonly record struct SkillTreeNodeDescriptor(
    SkillId SkillId,
    SkillBranchKind Branch,
    int Tier,
    SkillId PrerequisiteSkill = SkillId.None,
    int PrerequisiteRank = 0);

/// <summary>
/// Static catalog registry linking physical airframe classes to branching topologies.
/// </summary>
public static class SkillTreeLayoutCatalog
{
    /// <summary>
    /// Three branches, where propulsion runs a linear chain through tier 3. Electronic warfare
    /// forks at tier 2 into two nodes that share the DecoyChaff prerequisite.
    /// </summary>
    private static readonly SkillTreeNodeDescriptor[] InterceptorTree = new[]
    {
        new SkillTreeNodeDescriptor(SkillId.IFrameFrenzy, SkillBranchKind.AssaultOrdnance, 1),
        new SkillTreeNodeDescriptor(SkillId.IFrameSnapTurn180, SkillBranchKind.AssaultOrdnance, 2, SkillId.IFrameFrenzy, 1),

        new SkillTreeNodeDescriptor(SkillId.UniversalBoosterBurn, SkillBranchKind.AerobaticsPropulsion, 1),
        new SkillTreeNodeDescriptor(SkillId.IFrameOverdriveThrust, SkillBranchKind.AerobaticsPropulsion, 2, SkillId.UniversalBoosterBurn, 1),
        new SkillTreeNodeDescriptor(SkillId.IFrameHyperBoost, SkillBranchKind.AerobaticsPropulsion, 3, SkillId.IFrameOverdriveThrust, 1),

        new SkillTreeNodeDescriptor(SkillId.UniversalDecoyChaff, SkillBranchKind.ElectronicWarfareSupport, 1),
        new SkillTreeNodeDescriptor(SkillId.IFrameDecoyFlare, SkillBranchKind.ElectronicWarfareSupport, 2, SkillId.UniversalDecoyChaff, 1),
        new SkillTreeNodeDescriptor(SkillId.UniversalEmergencyShieldPulse, SkillBranchKind.ElectronicWarfareSupport, 2, SkillId.UniversalDecoyChaff, 1)
    };

    /// <summary>
    /// Every branch stops at tier 2. AirMines sits under propulsion, gated by BoosterBurn, and
    /// electronic warfare forks at tier 2 the same way as in the interceptor tree.
    /// </summary>
    private static readonly SkillTreeNodeDescriptor[] BomberTree = new[]
    {
        new SkillTreeNodeDescriptor(SkillId.BFrameCarpetBombing, SkillBranchKind.AssaultOrdnance, 1),
        new SkillTreeNodeDescriptor(SkillId.BFrameCarpetSweep, SkillBranchKind.AssaultOrdnance, 2, SkillId.BFrameCarpetBombing, 1),

        new SkillTreeNodeDescriptor(SkillId.UniversalBoosterBurn, SkillBranchKind.AerobaticsPropulsion, 1),
        new SkillTreeNodeDescriptor(SkillId.BFrameAirMines, SkillBranchKind.AerobaticsPropulsion, 2, SkillId.UniversalBoosterBurn, 1),

        new SkillTreeNodeDescriptor(SkillId.UniversalDecoyChaff, SkillBranchKind.ElectronicWarfareSupport, 1),
        new SkillTreeNodeDescriptor(SkillId.BFrameHeavyFlakMine, SkillBranchKind.ElectronicWarfareSupport, 2, SkillId.UniversalDecoyChaff, 1),
        new SkillTreeNodeDescriptor(SkillId.UniversalEmergencyShieldPulse, SkillBranchKind.ElectronicWarfareSupport, 2, SkillId.UniversalDecoyChaff, 1)
    };

    /// <summary>
    /// Branch roots differ from the other roles. BoosterBurn is the lone assault-ordnance node with
    /// nothing after it, DecoyChaff roots propulsion, and electronic warfare forks at tier 3 into
    /// two nodes that both need RepairNaniteBeam.
    /// </summary>
    private static readonly SkillTreeNodeDescriptor[] SupportTree = new[]
    {
        new SkillTreeNodeDescriptor(SkillId.UniversalBoosterBurn, SkillBranchKind.AssaultOrdnance, 1),

        new SkillTreeNodeDescriptor(SkillId.UniversalDecoyChaff, SkillBranchKind.AerobaticsPropulsion, 1),
        new SkillTreeNodeDescriptor(SkillId.MFrameSquadronBuffAura, SkillBranchKind.AerobaticsPropulsion, 2, SkillId.UniversalDecoyChaff, 1),

        new SkillTreeNodeDescriptor(SkillId.MFrameMedicalTether, SkillBranchKind.ElectronicWarfareSupport, 1),
        new SkillTreeNodeDescriptor(SkillId.MFrameRepairNaniteBeam, SkillBranchKind.ElectronicWarfareSupport, 2, SkillId.MFrameMedicalTether, 1),
        new SkillTreeNodeDescriptor(SkillId.MFrameEmpJammingWave, SkillBranchKind.ElectronicWarfareSupport, 3, SkillId.MFrameRepairNaniteBeam, 1),
        new SkillTreeNodeDescriptor(SkillId.MFrameInvulnerabilityField, SkillBranchKind.ElectronicWarfareSupport, 3, SkillId.MFrameRepairNaniteBeam, 1),
    };

    /// <summary>
    /// Electronic warfare here is a linear three-tier chain ending in RadarJammer. The other two
    /// branches stop at tier 2.
    /// </summary>
    private static readonly SkillTreeNodeDescriptor[] AssaultTree = new[]
    {
        new SkillTreeNodeDescriptor(SkillId.AFrameArtilleryBarrage, SkillBranchKind.AssaultOrdnance, 1),
        new SkillTreeNodeDescriptor(SkillId.AFrameSiegeLockout, SkillBranchKind.AssaultOrdnance, 2, SkillId.AFrameArtilleryBarrage, 1),

        new SkillTreeNodeDescriptor(SkillId.UniversalBoosterBurn, SkillBranchKind.AerobaticsPropulsion, 1),
        new SkillTreeNodeDescriptor(SkillId.AFrameCaterpillarOverdrive, SkillBranchKind.AerobaticsPropulsion, 2, SkillId.UniversalBoosterBurn, 1),

        new SkillTreeNodeDescriptor(SkillId.UniversalDecoyChaff, SkillBranchKind.ElectronicWarfareSupport, 1),
        new SkillTreeNodeDescriptor(SkillId.AFrameDefenseDome, SkillBranchKind.ElectronicWarfareSupport, 2, SkillId.UniversalDecoyChaff, 1),
        new SkillTreeNodeDescriptor(SkillId.AFrameRadarJammer, SkillBranchKind.ElectronicWarfareSupport, 3, SkillId.AFrameDefenseDome, 1)
    };

    /// <summary>
    /// Returns the skill tree for the given role, falling back to the interceptor tree.
    /// </summary>
    public static ReadOnlySpan<SkillTreeNodeDescriptor> GetTreeForRole(FrameRole role)
    {
        // Any role without its own case, including Universal, gets the interceptor layout rather
        // than an empty span. Because the span wraps the static array, every caller sees the same
        // data.
        return role switch
        {
            FrameRole.Interceptor => InterceptorTree,
            FrameRole.Bomber => BomberTree,
            FrameRole.SupportVtol => SupportTree,
            FrameRole.AssaultHybrid => AssaultTree,
            _ => InterceptorTree
        };
    }
}
