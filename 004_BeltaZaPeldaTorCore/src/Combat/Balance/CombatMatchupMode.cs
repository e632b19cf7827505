namespace BeltaZa.PeldaTor.Core.Combat.Balance;

/// <summary>
/// Team size format of a PvP match.
/// </summary>
public enum CombatMatchupMode
{
    /// <summary>
    /// None is the default value, meaning no matchup.
    /// </summary>
    None,
    Duel1v1,
    Wingman2v2,
    Squadron4v4
}
