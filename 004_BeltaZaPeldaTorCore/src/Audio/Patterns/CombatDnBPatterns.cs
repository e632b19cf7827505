namespace BeltaZa.PeldaTor.Core.Audio.Patterns;

/// <summary>
/// Static factory class containing pre-compiled highly optimized combat/space drum'n'bass sequence notations and cache of compiled <see cref="IPattern"/> objects.
/// </summary>
public static class CombatDnBPatterns
{
  /// <summary>
  /// Breakbeat patrol rhythm (Phase 0): Liquid garage, airy, high-spaced breakbeats.
  /// </summary>
  public const string PatrolLiquidNotation =
      "amen:0 ~ ~ ~";

  /// <summary>
  /// Rolling bass and edge rhythm (Phase 1): Hard rolling breakbeats with fast offbeat chops.
  /// </summary>
  public const string SkirmishRollingNotation =
      "amen:0 amen:2 amen:1 [amen:3 amen:0]";

  /// <summary>
  /// Intense beat climax (Phase 2): Tight polyrhythmic fills with syncopated speed and triplets.
  /// </summary>
  public const string DogfightClimaxNotation =
      "amen:0 [amen:3*2] [amen:1 amen:4] [amen:5*4]";

  /// <summary>
  /// Hypergrid Crisis drumfunk (Phase 3): Ultraviolent polyrhythmic thunder, giant gated snare fills with 16th and 32nd-note triplets.
  /// </summary>
  public const string CrisisOverdriveNotation =
      "[amen:0*2] [amen:3*4] [amen:1*2] [amen:5*8]";

  /// <summary>
  /// Pre-parsed pattern for patrol phase.
  /// </summary>
  private static readonly IPattern PatrolPattern = TidalMiniNotationParser.Parse(PatrolLiquidNotation);

  /// <summary>
  /// Pre-parsed pattern for skirmish phase.
  /// </summary>
  private static readonly IPattern SkirmishPattern = TidalMiniNotationParser.Parse(SkirmishRollingNotation);

  /// <summary>
  /// Pre-parsed pattern for dogfight phase.
  /// </summary>
  private static readonly IPattern ClimaxPattern = TidalMiniNotationParser.Parse(DogfightClimaxNotation);

  /// <summary>
  /// Pre-parsed pattern for crisis phase.
  /// </summary>
  private static readonly IPattern CrisisPattern = TidalMiniNotationParser.Parse(CrisisOverdriveNotation);

  /// <summary>
  /// Gets the pre-parsed pattern for the specified combat music phase.
  /// Allocates zero bytes.
  /// </summary>
  /// <param name="phase">Active combat music phase.</param>
  /// <returns>Cached compiled <see cref="IPattern"/>.</returns>
  public static IPattern GetPatternForPhase(CombatMusicPhase phase) =>
      phase switch
      {
        CombatMusicPhase.CrisisOverdrive => CrisisPattern,
        CombatMusicPhase.DogfightClimax => ClimaxPattern,
        CombatMusicPhase.SkirmishRolling => SkirmishPattern,
        _ => PatrolPattern
      };
}
