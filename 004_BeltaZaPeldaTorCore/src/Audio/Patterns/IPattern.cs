using System;

namespace BeltaZa.PeldaTor.Core.Audio.Patterns;

/// <summary>
/// Composable, pure functional time-based pattern abstraction.
/// Queried with a time arc to extract matching pattern events.
/// </summary>
public interface IPattern
{
  /// <summary>
  /// Queries the pattern for events that intersect with the specified arc query interval.
  /// Zero-allocation design: writes events directly to caller's span destination.
  /// </summary>
  /// <param name="queryArc">The musical time interval to query [Start, End).</param>
  /// <param name="destination">Allocation-free destination span for result events.</param>
  /// <returns>The number of matched events written.</returns>
  int Query(PatternArc queryArc, Span<PatternEvent> destination);
}
