using BeltaZa.PeldaTor.Core.Radar;
using System;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Audio;

/// <summary>
/// Represents the immutable audio state requirements for the radar lock tone feedback.
/// </summary>
/// <param name="IsToneActive">Whether the continuous beeping/hum tone should be played.</param>
/// <param name="IsSolidLock">Whether the radar is in the solid locked state (playing a solid sine tone instead of beeping).</param>
/// <param name="FrequencyHz">The base audio frequency in Hertz.</param>
/// <param name="PitchScale">The pitch multiplier scale factor.</param>
/// <param name="BeepIntervalSeconds">The duration between beeps in seconds (converted to rhythmic bursts).</param>
/// <param name="VolumeDb">The suggested audio volume in decibels.</param>
public readonly record struct RadarLockToneState(
  bool IsToneActive,
  bool IsSolidLock,
  float FrequencyHz,
  float PitchScale,
  float BeepIntervalSeconds,
  float VolumeDb
);

/// <summary>
/// High-performance, allocation-free calculator mapping radar lock states and progress to audio tone feedback.
/// </summary>
public static class RadarLockToneCalculator
{
  // Target-lock audio frequencies (Hz)
  private const float MinLockingFrequencyHz = 520.0f;
  private const float MaxLockingFrequencyHz = 960.0f;

  // Intervals between beeps (seconds)
  private const float SlowestBeepIntervalSec = 0.25f; // Slow patterns when first detected
  private const float FastestBeepIntervalSec = 0.09f; // Fast rhythmic locking beeps just before solid lock

  // Audio volume scaling in decibels
  private const float DefaultLockingVolumeDb = -16.0f;
  private const float DefaultSolidLockVolumeDb = -18.0f;

  /// <summary>
  /// Calculates the suggested audio tone state based on the current radar lock state and progress.
  /// </summary>
  /// <param name="lockState">The current pure-logic radar lock state.</param>
  /// <param name="lockProgress">The accumulated lock progress in range [0, 1].</param>
  /// <param name="baseToneFrequencyHz">The radar display equation's base tone freq (Hz).</param>
  /// <returns>A fully calculated <see cref="RadarLockToneState"/>.</returns>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public static RadarLockToneState Calculate(RadarLockState lockState, float lockProgress, float baseToneFrequencyHz = 880.0f)
  {
    // A base of 1 Hz or less falls back to 880 Hz, so the pitch-scale division below never divides
    // by zero or by a negative number.
    var baseFreq = baseToneFrequencyHz > 1.0f ? baseToneFrequencyHz : 880.0f;

    switch (lockState)
    {
      case RadarLockState.Locking:
        // Progress outside [0, 1] is clamped, so the frequency stays within 520..960 Hz and the
        // beep interval within 0.09..0.25 s.
        var progress = Math.Clamp(lockProgress, 0.0f, 1.0f);

        // Linearly interpolate frequency and speed of beeping pulses as progress climbs from 0.0 to 1.0
        var frequencyHz = MinLockingFrequencyHz + (progress * (MaxLockingFrequencyHz - MinLockingFrequencyHz));
        // The interval shrinks as progress grows. For example, progress 0.5 gives 520 + 0.5 * 440
        // = 740 Hz and 0.25 - 0.5 * 0.16 = 0.17 s.
        var intervalSec = SlowestBeepIntervalSec - (progress * (SlowestBeepIntervalSec - FastestBeepIntervalSec));
        // Pitch scale is relative to the base tone. With the default 880 Hz base, 740 Hz gives a
        // scale of about 0.841.
        var pitchScale = frequencyHz / baseFreq;

        return new RadarLockToneState(
            IsToneActive: true,
            IsSolidLock: false,
            FrequencyHz: frequencyHz,
            PitchScale: pitchScale,
            BeepIntervalSeconds: intervalSec,
            VolumeDb: DefaultLockingVolumeDb);

      case RadarLockState.Locked:
        // Solid lock holds the top locking frequency, so the pitch does not jump when Locking at
        // progress 1 becomes Locked. With an 880 Hz base the scale is about 1.091.
        var solidFrequencyHz = MaxLockingFrequencyHz;
        var solidPitchScale = solidFrequencyHz / baseFreq;

        return new RadarLockToneState(
            IsToneActive: true,
            IsSolidLock: true,
            FrequencyHz: solidFrequencyHz,
            PitchScale: solidPitchScale,
            BeepIntervalSeconds: 0.0f, // Constant hum, not rhythmic beeps
            VolumeDb: DefaultSolidLockVolumeDb);

      // Every other state, including values outside the enum, mutes the tone. A pitch scale of 1
      // leaves the state neutral.
      default:
        // Mute tone state
        return new RadarLockToneState(
            IsToneActive: false,
            IsSolidLock: false,
            FrequencyHz: 0.0f,
            PitchScale: 1.0f,
            BeepIntervalSeconds: 0.0f,
            VolumeDb: -80.0f); // Silent muting threshold
    }
  }
}
