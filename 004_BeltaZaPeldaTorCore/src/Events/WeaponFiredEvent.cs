using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Events;

/// <summary>
/// Published when an entity fires a primary or secondary weapon.
/// </summary>
public readonly record struct WeaponFiredEvent(
    ulong Tick,
    uint ShooterEntityId,
    uint WeaponId,
    bool IsSecondary,
    Vector3 FiringOrigin,
    Vector3 FiringDirection);
