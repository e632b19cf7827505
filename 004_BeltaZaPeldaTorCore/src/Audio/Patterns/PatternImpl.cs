using System;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Audio.Patterns;

/// <summary>
/// A pattern query that returns no events (silence).
/// </summary>
public sealed class EmptyPattern : IPattern
{
  /// <summary>
  /// Static shared singleton instance.
  /// </summary>
  public static readonly EmptyPattern Instance = new();

  private EmptyPattern()
  {
  }

  /// <inheritdoc />
  public int Query(PatternArc queryArc, Span<PatternEvent> destination) => 0;
}

/// <summary>
/// An atomic pattern representing a single sample trigger per cycle.
/// Zero allocation writing directly to caller-provided span.
/// </summary>
public sealed class AtomPattern : IPattern
{
  private readonly string _sampleName;
  private readonly int _sampleIndex;
  private readonly float _gain;
  private readonly float _pan;
  private readonly float _speed;

  /// <summary>
  /// Initializes a new instance of the <see cref="AtomPattern"/> class.
  /// </summary>
  public AtomPattern(string sampleName, int sampleIndex = 0, float gain = 1.0f, float pan = 0.0f, float speed = 1.0f)
  {
    _sampleName = sampleName;
    _sampleIndex = sampleIndex;
    _gain = gain;
    _pan = pan;
    _speed = speed;
  }

  /// <inheritdoc />
  public int Query(PatternArc queryArc, Span<PatternEvent> destination)
  {
    if (destination.IsEmpty || queryArc.Duration <= 0.0)
      return 0;

    // An atom triggers exactly one sample at the start of each cycle
    var firstCycle = (long)Math.Floor(queryArc.Start);
    // Subtracting 1e-6 stops an End lying exactly on a cycle boundary from adding the next cycle,
    // so [0, 1) visits only cycle 0. Max keeps at least the start cycle.
    var lastCycle = (long)Math.Floor(Math.Max(queryArc.Start, queryArc.End - 1e-6));

    var emittedCount = 0;
    // Output stops once the destination is full. The return value is the number of events actually
    // written.
    for (var c = firstCycle; c <= lastCycle && emittedCount < destination.Length; c++)
    {
      var arc = new PatternArc(c, c + 1.0);
      if (arc.Intersects(queryArc))
      {
        destination[emittedCount++] = new PatternEvent(arc, _sampleName, _sampleIndex, _gain, _pan, _speed);
      }
    }

    return emittedCount;
  }
}

/// <summary>
/// A pattern composed of sequential subpatterns subdividing each cycle.
/// Uses a reusable buffer of 32 events to collect nested events without per-query allocation.
/// </summary>
public sealed class SequencePattern : IPattern
{
  private readonly IPattern[] _elements;
  /// <summary>
  /// This buffer is shared by every query on this instance, so only one query may run on an
  /// instance at a time. It also caps each element's results at 32 events.
  /// </summary>
  private readonly PatternEvent[] _localBuffer = new PatternEvent[32];

  /// <summary>
  /// Initializes a new instance of the <see cref="SequencePattern"/> class.
  /// </summary>
  public SequencePattern(IPattern[] elements)
  {
    _elements = elements;
  }

  /// <inheritdoc />
  public int Query(PatternArc queryArc, Span<PatternEvent> destination)
  {
    if (_elements.Length == 0 || destination.IsEmpty || queryArc.Duration <= 0.0)
      return 0;

    var firstCycle = (long)Math.Floor(queryArc.Start);
    var lastCycle = (long)Math.Floor(Math.Max(queryArc.Start, queryArc.End - 1e-6));

    var emittedCount = 0;
    // With 4 elements the step is 0.25, so element 2 of cycle 3 spans [3.5, 3.75).
    var step = 1.0 / _elements.Length;

    for (var c = firstCycle; c <= lastCycle && emittedCount < destination.Length; c++)
    {
      for (var i = 0; i < _elements.Length && emittedCount < destination.Length; i++)
      {
        var elementStart = c + (i * step);
        var elementEnd = elementStart + step;
        var elementArc = new PatternArc(elementStart, elementEnd);

        if (!elementArc.Intersects(queryArc))
          continue;

        // Query subpattern over the intersection of element slot and query arc, mapped to [c, c + 1)
        // so that an alternation inside the sequence still sees which cycle it is in
        var subStart = c + Math.Max(0.0, (queryArc.Start - elementStart) / step);
        var subEnd = c + Math.Min(1.0, (queryArc.End - elementStart) / step);
        var subArc = new PatternArc(subStart, subEnd);

        var subCount = _elements[i].Query(subArc, _localBuffer);
        for (var j = 0; j < subCount && emittedCount < destination.Length; j++)
        {
          var ev = _localBuffer[j];
          // Map back from [c, c + 1) subplate cycle to [elementStart, elementEnd) parent timeline
          var mappedStart = elementStart + ((ev.Arc.Start - c) * step);
          var mappedEnd = elementStart + ((ev.Arc.End - c) * step);
          destination[emittedCount++] = ev with { Arc = new PatternArc(mappedStart, mappedEnd) };
        }
      }
    }

    return emittedCount;
  }
}

/// <summary>
/// A pattern that alternates among multiple subpatterns per cycle.
/// </summary>
public sealed class AlternatingPattern : IPattern
{
  private readonly IPattern[] _alternatives;

  /// <summary>
  /// Initializes a new instance of the <see cref="AlternatingPattern"/> class.
  /// </summary>
  public AlternatingPattern(IPattern[] alternatives)
  {
    _alternatives = alternatives;
  }

  /// <inheritdoc />
  public int Query(PatternArc queryArc, Span<PatternEvent> destination)
  {
    if (_alternatives.Length == 0 || destination.IsEmpty || queryArc.Duration <= 0.0)
      return 0;

    var firstCycle = (long)Math.Floor(queryArc.Start);
    var lastCycle = (long)Math.Floor(Math.Max(queryArc.Start, queryArc.End - 1e-6));

    var emittedCount = 0;
    var numAlternatives = _alternatives.Length;

    for (var c = firstCycle; c <= lastCycle && emittedCount < destination.Length; c++)
    {
      // The double modulo keeps negative cycles in range. With 3 alternatives, c = -1 selects
      // index 2.
      var activeIndex = (int)(((c % numAlternatives) + numAlternatives) % numAlternatives);
      var cycleArc = new PatternArc(c, c + 1.0);

      if (cycleArc.Intersects(queryArc))
      {
        // Delegate query directly to active alternative, passing the local slice
        var subCount = _alternatives[activeIndex].Query(cycleArc.Intersection(queryArc), destination[emittedCount..]);
        emittedCount += subCount;
      }
    }

    return emittedCount;
  }
}

/// <summary>
/// A pattern that applies a time-scaling factor (fast/slow) to another pattern.
/// Uses an internal scratch buffer of size 32 to apply mapping filters with zero allocation.
/// </summary>
public sealed class FastPattern : IPattern
{
  private readonly IPattern _inner;
  private readonly double _factor;
  private readonly PatternEvent[] _scratchBuffer = new PatternEvent[32];

  /// <summary>
  /// Initializes a new instance of the <see cref="FastPattern"/> class.
  /// </summary>
  public FastPattern(IPattern inner, double factor)
  {
    _inner = inner;
    // The factor is floored at 0.0001, so the divisions below never divide by zero or by a
    // negative number.
    _factor = Math.Max(0.0001, factor);
  }

  /// <inheritdoc />
  public int Query(PatternArc queryArc, Span<PatternEvent> destination)
  {
    if (destination.IsEmpty || queryArc.Duration <= 0.0)
      return 0;

    // Query inner pattern with time multiplied by fast factor
    var mappedQueryArc = new PatternArc(queryArc.Start * _factor, queryArc.End * _factor);
    // At most 32 inner events fit in the scratch buffer, and any beyond that are not returned. The
    // buffer is per instance, so only one query may run on it at a time.
    var innerCount = _inner.Query(mappedQueryArc, _scratchBuffer);

    var emittedCount = 0;
    for (var i = 0; i < innerCount && emittedCount < destination.Length; i++)
    {
      var ev = _scratchBuffer[i];
      // Scale back event timing to outer timeline
      destination[emittedCount++] = ev with { Arc = new PatternArc(ev.Arc.Start / _factor, ev.Arc.End / _factor) };
    }

    return emittedCount;
  }
}
