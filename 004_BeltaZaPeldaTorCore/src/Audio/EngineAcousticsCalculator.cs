using System;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Audio;

/// <summary>
/// High-performance, zero heap allocation immutable tuning constants for engine acoustics mapping.
/// </summary>
public readonly record struct EngineAcousticsTuning(
    float IdleFrequencyHz,
    float CruiseFrequencyHz,
    float MaxBoostFrequencyHz,
    float IdleVolumeDb,
    float CruiseVolumeDb,
    float BoostVolumeDb,
    float BaseSynthesizerFrequencyHz)
{
    /// <summary>
    /// Global catalog default acoustic tuning constants matching standard flight mechanics.
    /// </summary>
    public static EngineAcousticsTuning Default => new(
        IdleFrequencyHz: 90.0f,
        CruiseFrequencyHz: 240.0f,
        MaxBoostFrequencyHz: 320.0f,
        IdleVolumeDb: -16.0f,
        CruiseVolumeDb: -10.0f,
        BoostVolumeDb: -6.0f,
        BaseSynthesizerFrequencyHz: 100.0f
    );
}

/// <summary>
/// High-performance, zero heap allocation immutable value struct representing resolved frame metrics.
/// </summary>
public readonly record struct EngineAcousticsState(
    float PitchScale,
    float VolumeDb,
    float FrequencyHz,
    float AfterburnerVolumeDb,
    bool IsBoosting,
    bool TriggerDischarge);

/// <summary>
/// Centralized, pure math boundary for real-time engine pitch/volume telemetry mapping.
/// </summary>
public static class EngineAcousticsCalculator
{
    /// <summary>
    /// Computes unified, zero-allocation immutable acoustic metrics based on real-time flight telemetry data.
    /// </summary>
    /// <param name="speedMetersPerSec">Absolute 3D velocity magnitude in meters per second.</param>
    /// <param name="cruiseSpeedMetersPerSec">Reference base cruise velocity boundary in meters per second.</param>
    /// <param name="throttleRatio">Throttle percentage ratio (0.0 to 1.0).</param>
    /// <param name="isBoosting">True if engine afterburner is actively engaged by the pilot.</param>
    /// <param name="wasBoosting">True if engine was boosting during the previous simulation frame.</param>
    /// <param name="tuning">Optional engine tuning constants catalog overrides.</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static EngineAcousticsState Calculate(
        float speedMetersPerSec,
        float cruiseSpeedMetersPerSec,
        float throttleRatio,
        bool isBoosting,
        bool wasBoosting,
        in EngineAcousticsTuning tuning = default)
    {
        // Resolve default active tuning buffer if none supplied
        var catalog = tuning.BaseSynthesizerFrequencyHz > 1.0f ? tuning : EngineAcousticsTuning.Default;

        // A cruise speed of 1 m/s or less falls back to 120 m/s, which keeps the divisions below
        // from using zero or a tiny divisor.
        float safeCruiseSpeed = cruiseSpeedMetersPerSec > 1.0f ? cruiseSpeedMetersPerSec : 120.0f;
        // A negative speed is treated as standing still.
        float safeSpeed = MathF.Max(0.0f, speedMetersPerSec);
        // The ratio is clamped to 1, so volume reaches its cruise value at cruise speed and stays
        // there at higher speeds.
        float speedRatio = Math.Clamp(safeSpeed / safeCruiseSpeed, 0.0f, 1.0f);

        // The fallback tuning is used only when BaseSynthesizerFrequencyHz is 1 or less. Such a
        // base would make pitchScale a division by near zero.
        float targetFrequency;
        // At exactly cruise speed, both branches give CruiseFrequencyHz, so the curve is
        // continuous.
        if (safeSpeed <= safeCruiseSpeed)
        {
            // Linear pitch interpolation between Idle and Cruise limits up to cruise threshold
            targetFrequency = catalog.IdleFrequencyHz + (speedRatio * (catalog.CruiseFrequencyHz - catalog.IdleFrequencyHz));
        }
        else
        {
            // Scale linearly between Cruise and Max Boost limits above cruise threshold
            float overSpeedRatio = Math.Clamp((safeSpeed - safeCruiseSpeed) / MathF.Max(1.0f, safeCruiseSpeed * 0.75f), 0.0f, 1.0f);
            // Full boost pitch is reached at 1.75 × cruise speed. With the defaults at 120 m/s,
            // speed 165 gives 240 + 0.5 × 80 = 280 Hz.
            targetFrequency = catalog.CruiseFrequencyHz + (overSpeedRatio * (catalog.MaxBoostFrequencyHz - catalog.CruiseFrequencyHz));
        }

        // Throttle boost increment factor (up to +8.0Hz added by throttle percentage)
        float safeThrottle = Math.Clamp(throttleRatio, 0.0f, 1.0f);
        // Throttle adds at most 8 Hz on top of the speed curve. For example, idle at full throttle
        // gives 98 Hz, which is a pitch of 0.98 against the 100 Hz base.
        targetFrequency += (safeThrottle * 8.0f);

        // Mathematically convert absolute frequency Hz to FMOD playback pitch scalar multiplier
        float pitchScale = targetFrequency / catalog.BaseSynthesizerFrequencyHz;

        // Resolve smooth volume envelope in Decibels (dB)
        float targetVolumeDb = isBoosting
            ? catalog.BoostVolumeDb
            : (catalog.IdleVolumeDb + (speedRatio * (catalog.CruiseVolumeDb - catalog.IdleVolumeDb)));

        // Resolve active afterburner synthesis volume fallback (-80dB when dormant)
        float abVolumeDb = isBoosting ? catalog.BoostVolumeDb : -80.0f;

        // Trigger synthesizer resonance Q-factor surge pulse ONLY on rising edge boosting flank
        bool triggerDischarge = isBoosting && !wasBoosting;

        // TriggerDischarge is true only on the first boosting frame. The caller must pass the
        // previous frame's boost flag as wasBoosting.
        return new EngineAcousticsState(
            PitchScale: pitchScale,
            VolumeDb: targetVolumeDb,
            FrequencyHz: targetFrequency,
            AfterburnerVolumeDb: abVolumeDb,
            IsBoosting: isBoosting,
            TriggerDischarge: triggerDischarge
        );
    }
}
