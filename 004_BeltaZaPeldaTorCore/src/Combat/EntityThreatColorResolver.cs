using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Evaluates level differences and disposition using lower-first thresholds to resolve threat assessments.
/// Computes absolute ZERO strings. Only performs mathematical differences and enum lookups.
/// </summary>
public static class EntityThreatColorResolver
{
    private const string LethalWarningIndicator = "[!!] ";

    /// <summary>
    /// Resolves the identity outline / accent color corresponding to an entity's structural disposition.
    /// </summary>
    public static RgbaColor ResolveIdentityColor(EntityDisposition disposition)
    {
        // Unlisted dispositions fall back to the same silver-white used for neutral civilians.
        return disposition switch
        {
            EntityDisposition.HostileMob => RgbaColor.CrimsonRed,
            EntityDisposition.GoldieMob => RgbaColor.ShimmeringGold,
            EntityDisposition.FriendlyWingman => RgbaColor.DirectorateCyan,
            EntityDisposition.NeutralCivilian => RgbaColor.TacticalSilverWhite,
            EntityDisposition.EnemyPilot => RgbaColor.HostileOrangeRed,
            _ => RgbaColor.TacticalSilverWhite
        };
    }

    /// <summary>
    /// Resolves the threat assessment color bracket corresponding to the level delta differential.
    /// </summary>
    /// <returns>A classic ranking color packed as 32-bit unsigned RGBA pixel value.</returns>
    public static RgbaColor ResolveLevelBracketColor(int deltaLevel)
    {
        // Arms are checked top-down, so each bound applies only to values above the previous one.
        // For example, -6 is grey, -5 is emerald, 1 is yellow, 4 is amber and 5 is crimson.
        return deltaLevel switch
        {
            <= -6 => RgbaColor.TrivialGrey,       // Target is >= 6 levels weaker
            <= -2 => RgbaColor.EasyEmerald,      // Target is 2-5 levels weaker
            <= 1 => RgbaColor.EvenMatchYellow,   // Target is within +/- 1 level
            <= 4 => RgbaColor.HazardousAmberOrange, // Target is 2-4 levels stronger
            _ => RgbaColor.LethalSkullCrimson        // Target is >= 5 levels stronger
        };
    }

    /// <summary>
    /// Computes the complete zero-alloc differential assessment struct for HUD reticle construction.
    /// </summary>
    public static ThreatEvaluation EvaluateThreat(
        EntityDisposition disposition, 
        int targetLevel, 
        int pilotLevel)
    {
        // Positive delta means the target is higher level than the pilot. For example, a level 12
        // target against a level 7 pilot gives 5.
        int delta = targetLevel - pilotLevel;
        RgbaColor identityColor = ResolveIdentityColor(disposition);
        RgbaColor bracketColor = ResolveLevelBracketColor(delta);
        // This uses the same threshold of 5 as the crimson bracket, so the warning text and the
        // lethal colour always appear together.
        bool lethalWarning = delta >= 5;
        // Both values are constants, so no string is built per call.
        string warningText = lethalWarning ? LethalWarningIndicator : string.Empty;

        return new ThreatEvaluation(
            IdentityColor: identityColor,
            LevelBracketColor: bracketColor,
            LevelDifference: delta,
            IsLethalThreat: lethalWarning,
            ThreatPrefix: warningText);
    }
}
