using System;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Audio.Patterns;

/// <summary>
/// Represents an interval of time [Start, End) in the musical pattern timeline, where intervals are relative to the pattern cycle (1 cycle = 1.0).
/// </summary>
public readonly record struct PatternArc
{
  /// <summary>
  /// Gets the start time of the interval.
  /// </summary>
  public double Start { get; }

  /// <summary>
  /// Gets the end time of the interval (exclusive).
  /// </summary>
  public double End { get; }

  /// <summary>
  /// Initializes a new instance of the <see cref="PatternArc"/> struct.
  /// </summary>
  /// <param name="start">Start time of the interval.</param>
  /// <param name="end">End time of the interval (exclusive).</param>
  public PatternArc(double start, double end)
  {
    // Start and End are not ordered or checked. An arc with End at or before Start has a
    // non-positive Duration, and every pattern query returns nothing for it.
    Start = start;
    End = end;
  }

  /// <summary>
  /// Gets the duration of the arc interval.
  /// </summary>
  public double Duration => End - Start;

  /// <summary>
  /// Determines whether this arc interval intersects with the specified other arc interval.
  /// </summary>
  /// <param name="other">The other arc interval.</param>
  /// <returns>True if intervals overlap, false otherwise.</returns>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public bool Intersects(PatternArc other)
  {
    // This is a half-open test, so arcs that only touch, such as [0, 1) and [1, 2), do not
    // intersect.
    return Start < other.End && End > other.Start;
  }

  /// <summary>
  /// Calculates the intersection arc of this arc interval and the specified other arc interval.
  /// </summary>
  /// <param name="other">The intersecting arc interval.</param>
  /// <returns>Intersection arc, or empty arc if they do not intersect.</returns>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public PatternArc Intersection(PatternArc other)
  {
    var start = Math.Max(Start, other.Start);
    var end = Math.Min(End, other.End);
    // Disjoint or merely touching arcs yield a zero-length arc at 0. Callers can detect it by
    // Duration <= 0 instead of comparing positions.
    return start < end ? new PatternArc(start, end) : new PatternArc(0.0, 0.0);
  }

  /// <summary>
  /// Gets the index of the cycle that contains the start of this arc.
  /// </summary>
  public long CycleIndex => (long)Math.Floor(Start);

  /// <summary>
  /// Gets the phase position of the start of this arc within its cycle [0.0, 1.0).
  /// </summary>
  public double CyclePhase => Start - Math.Floor(Start);

  /// <summary>
  /// Returns a string representation of this arc interval.
  /// </summary>
  public override string ToString() => $"[{Start:F3}, {End:F3})";
}
