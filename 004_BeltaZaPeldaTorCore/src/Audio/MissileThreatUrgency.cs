namespace BeltaZa.PeldaTor.Core.Audio;

/// <summary>
/// Urgency levels of an incoming missile threat.
/// </summary>
public enum MissileThreatUrgency
{
  /// <summary>
  /// No missile threat.
  /// </summary>
  None = 0,

  /// <summary>
  /// A missile is approaching.
  /// </summary>
  Approaching = 1,

  /// <summary>
  /// A missile is close.
  /// </summary>
  Critical = 2,

  /// <summary>
  /// Impact is imminent.
  /// </summary>
  Imminent = 3
}
