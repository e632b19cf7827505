using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Radar;

/// <summary>
/// Represents a branchless target candidate targeting metadata for threat assessment.
/// Immutable target detection candidate profile.
/// </summary>
public readonly record struct TargetCandidate(
    uint EntityId,
    Vector3 Position,
    Vector3 Velocity,
    byte FactionId,
    bool IsActive,
    bool IsGrounded,
    bool HasActiveFlares,
    bool IsInInvulnerabilityFrames);
