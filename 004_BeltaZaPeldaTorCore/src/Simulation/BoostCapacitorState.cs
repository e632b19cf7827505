using System;

namespace BeltaZa.PeldaTor.Core.Simulation;

/// <summary>
/// Immutable snapshot of an airframe's active afterburner energy store and hysteresis lockouts.
/// </summary>
public readonly record struct BoostCapacitorState(
    float SpecificEnergy,
    bool IsDepletionLocked,
    float CooldownTimerSeconds)
{
    /// <summary>
    /// Delay after boosting or an external debit before normal regen resumes.
    /// </summary>
    public const float NormalRegenDelaySeconds = 0.75f;
    /// <summary>
    /// Longer delay applied once the store hits zero and locks out.
    /// </summary>
    public const float DepletionCooldownDelaySeconds = 3.00f;
    /// <summary>
    /// Lockout clears only once energy reaches this fraction, e.g. 25 of a max of 100.
    /// </summary>
    public const float MinReengageThresholdRatio = 0.25f; // 25% energy reserve required to re-engage

    /// <summary>
    /// Zero-allocation factory constructing a fully prepared capacitor buffer.
    /// </summary>
    public static BoostCapacitorState CreateFull(float maxEnergy) => new(
        MathF.Max(0f, maxEnergy),
        false,
        0f);
}
