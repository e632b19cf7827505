namespace BeltaZa.PeldaTor.Core.Audio;

/// <summary>
/// Kinds of threat alerts signalled to the player.
/// </summary>
public enum ThreatAlertKind
{
  /// <summary>
  /// No alert.
  /// </summary>
  None = 0,

  /// <summary>
  /// The ship is being painted by an enemy radar.
  /// </summary>
  RadarPainted = 1,

  /// <summary>
  /// The ship's shield has been depleted.
  /// </summary>
  ShieldDepleted = 2,

  /// <summary>
  /// An enemy missile lock has been acquired on the ship.
  /// </summary>
  MissileLockAcquired = 3,

  /// <summary>
  /// A missile is inbound.
  /// </summary>
  MissileInbound = 4
}
