/*
 * Lists six death effect kinds, numbered 0 to 5, with StandardExplosion as the zero default.
 */
namespace BeltaZa.PeldaTor.Core.Combat.Death;

public enum DeathEffectKind
{
    StandardExplosion = 0,
    GoldenNovaExplosion = 1,
    SpectralVioletImplosion = 2,
    CapitalMultiStageDetonation = 3,
    GroundTurretCraterCollapse = 4,
    PlayerFrameCriticalEjection = 5
}
