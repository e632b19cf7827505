using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Audio;

/// <summary>
/// High-performance, heap-allocation-free value struct encoding real-time missile threat telemetry.
/// </summary>
public readonly record struct MissileThreatState(
    bool HasThreat,
    MissileThreatUrgency Urgency,
    float ClosestDistanceMeters,
    Vector3 RelativeDirectionToClosest,
    float PulseIntervalSeconds,
    float PitchScale,
    float VolumeDb,
    uint ThreatMissileId);

/// <summary>
/// Pure stateless mathematical domain engine mapping local telemetry feeds into acoustic metrics.
/// </summary>
public static class MissileThreatKlaxonCalculator
{
    /// <summary>Enter APPROACHING tracking klaxon pulse threshold (150 meters).</summary>
    public const float ApproachingDistanceMeters = 150.0f;

    /// <summary>Enter CRITICAL cockpit intercept warning threshold (75 meters).</summary>
    public const float CriticalDistanceMeters = 75.0f;

    /// <summary>Enter IMMINENT emergency rapid-fire beep threshold (30 meters).</summary>
    public const float ImminentDistanceMeters = 30.0f;

    /// <summary>Baseline synthesis center frequency (880 Hz).</summary>
    public const float BaseToneFrequencyHz = 880.0f;

    /// <summary>Dropped frequency for safe distance fading (approaching = 660 Hz).</summary>
    public const float ApproachingToneHz = 660.0f;

    /// <summary>Shifted peak frequency for alert state (critical = 880 Hz).</summary>
    public const float CriticalToneHz = 880.0f;

    /// <summary>Peak elevated frequency for life-threatening states (imminent = 1040 Hz).</summary>
    public const float ImminentToneHz = 1040.0f;

    /// <summary>Tracking pulse repetition interval in seconds (approaching = 350 ms).</summary>
    public const float ApproachingIntervalSec = 0.35f;

    /// <summary>Alert warning pulse repetition interval in seconds (critical = 180 ms).</summary>
    public const float CriticalIntervalSec = 0.18f;

    /// <summary>Rapid-fire emergency pulse repetition interval in seconds (imminent = 80 ms).</summary>
    public const float ImminentIntervalSec = 0.08f;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static MissileThreatUrgency ResolveUrgency(float distanceMeters)
    {
        // The distance comparisons are strict, so exactly 30 m resolves to Critical and exactly 75
        // m resolves to Approaching.
        if (distanceMeters < ImminentDistanceMeters)
        {
            return MissileThreatUrgency.Imminent;
        }
        if (distanceMeters < CriticalDistanceMeters)
        {
            return MissileThreatUrgency.Critical;
        }
        // Anything at 75 m or more, including beyond 150 m, resolves to Approaching. Callers must
        // gate on ApproachingDistanceMeters themselves.
        return MissileThreatUrgency.Approaching;
    }

    /// <summary>
    /// Each urgency level halves the beep interval, steps the pitch up and adds 4 dB.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void ResolveAcoustics(MissileThreatUrgency urgency, out float interval, out float pitch, out float volumeDb)
    {
        switch (urgency)
        {
            case MissileThreatUrgency.Imminent:
                interval = ImminentIntervalSec;
                // The pitch is 1040 / 880, about 1.18.
                pitch = ImminentToneHz / BaseToneFrequencyHz;
                volumeDb = -4.0f;
                break;
            case MissileThreatUrgency.Critical:
                interval = CriticalIntervalSec;
                // This equals the base tone, so the pitch is exactly 1.0.
                pitch = CriticalToneHz / BaseToneFrequencyHz;
                volumeDb = -8.0f;
                break;
            case MissileThreatUrgency.Approaching:
            // Unknown urgency values fall back to the quietest, slowest approaching beep.
            default:
                interval = ApproachingIntervalSec;
                // The pitch is 660 / 880, which is 0.75.
                pitch = ApproachingToneHz / BaseToneFrequencyHz;
                volumeDb = -12.0f;
                break;
        }
    }
}
