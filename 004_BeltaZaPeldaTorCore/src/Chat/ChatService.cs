namespace BeltaZa.PeldaTor.Core.Chat;

/// <summary>
/// Enumerates supported chat channels.
/// </summary>
public enum ChatChannelKind
{
  /// <summary>
  /// Local sector or zone communications.
  /// </summary>
  Zone,

  /// <summary>
  /// Player faction communications.
  /// </summary>
  Faction,

  /// <summary>
  /// Squadron/Task Force private communications.
  /// </summary>
  Squadron,

  /// <summary>
  /// Commercial trade channel.
  /// </summary>
  Trade,

  /// <summary>
  /// Private 1-on-1 whisper messages.
  /// </summary>
  Whisper,

  /// <summary>
  /// Simulation-wide administrative announcements.
  /// </summary>
  SystemBroadcast
}

/// <summary>
/// Enumerates possible routing results and rejection reasons.
/// </summary>
public enum ChatRouteResult
{
  /// <summary>
  /// Message accepted and successfully routed.
  /// </summary>
  Success,

  /// <summary>
  /// Sender transmission rate limit exceeded.
  /// </summary>
  RateLimited,

  /// <summary>
  /// Message content was empty or contained illegal control characters.
  /// </summary>
  EmptyMessage,

  /// <summary>
  /// Sender identity not found in simulation or sender faction mismatch.
  /// </summary>
  SenderNotFound,

  /// <summary>
  /// Target whisper recipient identity not found.
  /// </summary>
  TargetNotFound
}
