using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Represents an individual pilot's threat profile compiled by a capital boss.
/// </summary>
public readonly record struct BossThreatRecord(
    uint PilotId,
    float ThreatScore,
    FrameRole Role,
    Vector3 LastPosition)
{
    /// <summary>
    /// Scores are clamped at 0, so decay or negative deltas can never drive threat below zero.
    /// </summary>
    public BossThreatRecord WithThreatDelta(float delta, Vector3 position) =>
        this with
        {
            ThreatScore = Math.Max(0f, ThreatScore + delta),
            LastPosition = position
        };
}
