namespace BeltaZa.PeldaTor.Core.LiveOps;

/// <summary>
/// Seasonal live event.
/// </summary>
public enum SeasonalEventKind
{
    /// <summary>
    /// None is the default value, meaning no event.
    /// </summary>
    None,
    WinterFest,
    Halloween,
    LunarNewYear,
    SummerSolstice
}
