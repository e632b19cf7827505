using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Radar;

/// <summary>
/// Represents a branchless target candidate targeting metadata for threat assessment.
/// Immutable target detection candidate profile. RadarCrossSectionFactor scales the range at which
/// radar detects the candidate; 1 is a standard return.
/// </summary>
public readonly record struct TargetCandidate(
    uint EntityId,
    Vector3 Position,
    Vector3 Velocity,
    byte FactionId,
    bool IsActive,
    bool IsGrounded,
    bool HasActiveFlares,
    bool IsInInvulnerabilityFrames,
    float RadarCrossSectionFactor = 1.0f);
