/*
 * Immutable value snapshot of one decoy cloud's motion, lifetime, seduction radius, faction and
 * active flag.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

public readonly record struct ActiveDecoyCloud(
    uint DecoyId,
    Vector3 Position,
    Vector3 Velocity,
    float RemainingDurationSeconds,
    float SeductionRadiusMeters,
    byte FactionId,
    bool IsActive);
