using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat.Death;

/// <summary>
/// Outlines the structural lifecycle phases of a catastrophic ship loss sequence.
/// </summary>
public enum DeathSequencePhase : ushort
{
    Inactive,
    HitstopFreeze,
    CatastrophicTumble,
    Detonation,
    DebrisDrift,
    Completed
}

/// <summary>
/// Captures the full deterministic state of a ship death effect, representable as a Data Transfer Object.
/// </summary>
public readonly record struct DeathSequenceState(
    DeathSequencePhase Phase,
    DeathEffectKind EffectKind,
    float ElapsedSeconds,
    float TotalDurationSeconds,
    float TumbleDurationSeconds,
    Vector3 TumbleAngularVelocityRadPerSec,
    Vector3 LinearDriftVelocity,
    bool DidTriggerDetonation)
{
    public static readonly DeathSequenceState Inactive = new(
        Phase: DeathSequencePhase.Inactive,
        EffectKind: DeathEffectKind.StandardExplosion,
        ElapsedSeconds: 0.0f,
        TotalDurationSeconds: 0.0f,
        TumbleDurationSeconds: 0.0f,
        TumbleAngularVelocityRadPerSec: Vector3.Zero,
        LinearDriftVelocity: Vector3.Zero,
        DidTriggerDetonation: false);

    /// <summary>
    /// Only tumble and detonation count as active. Inactive, freeze, drift and completed states are
    /// returned unchanged by the stepper.
    /// </summary>
    public bool IsActive => Phase is DeathSequencePhase.CatastrophicTumble or DeathSequencePhase.Detonation;
    public bool IsCompleted => Phase == DeathSequencePhase.Completed;

    /// <summary>
    /// A duration at or near zero reports full progress, avoiding a division by zero.
    /// </summary>
    public float NormalizedProgress => TotalDurationSeconds > 0.0001f
        ? Math.Clamp(ElapsedSeconds / TotalDurationSeconds, 0.0f, 1.0f)
        : 1.0f;

    /// <summary>
    /// Tumble progress uses total elapsed time against the tumble length, so it reaches 1 at the
    /// detonation point and stays clamped afterwards.
    /// </summary>
    public float TumbleProgress => TumbleDurationSeconds > 0.0001f
        ? Math.Clamp(ElapsedSeconds / TumbleDurationSeconds, 0.0f, 1.0f)
        : 1.0f;
}
