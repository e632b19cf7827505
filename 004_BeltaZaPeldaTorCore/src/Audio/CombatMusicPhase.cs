namespace BeltaZa.PeldaTor.Core.Audio;

/// <summary>
/// Intensity phases of the adaptive combat music.
/// </summary>
public enum CombatMusicPhase
{
  /// <summary>
  /// Calm patrol phase.
  /// </summary>
  PatrolLiquid = 0,

  /// <summary>
  /// Light engagement phase.
  /// </summary>
  SkirmishRolling = 1,

  /// <summary>
  /// Intense close-combat phase.
  /// </summary>
  DogfightClimax = 2,

  /// <summary>
  /// Highest-intensity crisis phase.
  /// </summary>
  CrisisOverdrive = 3
}
