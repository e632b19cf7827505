namespace BeltaZa.PeldaTor.Core.Audio.Patterns;

/// <summary>
/// Represents a single musical event emitted by a pattern query, containing time-span intervals, sample references, and mixing settings (gain, pan, speed).
/// Zero allocation struct.
/// </summary>
/// <param name="Arc">Pattern time-span interval [Start, End).</param>
/// <param name="SampleName">Name of the audio sample or generator to play (e.g. "amen", "bd", "hh").</param>
/// <param name="SampleIndex">Numeric index or variation of the sample to select.</param>
/// <param name="Gain">Volume gain multiplier [0.0, 1.0].</param>
/// <param name="Pan">Stereo panning [-1.0 (left) to 1.0 (right)].</param>
/// <param name="Speed">Playback speed multiplier (e.g. 1.0 = normal, 2.0 = double speed / chopped).</param>
public readonly record struct PatternEvent(
    PatternArc Arc,
    string SampleName,
    int SampleIndex,
    float Gain,
    float Pan,
    float Speed)
{
  /// <summary>
  /// Creates a default pattern event sample trigger.
  /// </summary>
  public static PatternEvent CreateDefault(PatternArc arc, string sampleName, int sampleIndex = 0) =>
      new(arc, sampleName, sampleIndex, 1.0f, 0.0f, 1.0f);
}
