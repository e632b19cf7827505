using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>Lightweight body snapshot used by aircraft fire resolution.</summary>
public readonly record struct CombatTargetBody(
    uint EntityId,
    Vector3 Position,
    float HitRadiusMeters,
    FrameVitalsState Vitals,
    bool IsActive,
    bool IsInvulnerable = false,
    Vector3 Forward = default);
