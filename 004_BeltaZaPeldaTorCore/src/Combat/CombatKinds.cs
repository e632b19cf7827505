/*
 * Declares six small combat enums for boss attacks, damage, entity dispositions, hit aspects,
 * repairs and world boss phases.
 */
namespace BeltaZa.PeldaTor.Core.Combat;

public enum BossAttackKind
{
    /// <summary>
    /// None is zero, so a default BossAttackKind means no attack.
    /// </summary>
    None = 0,
    BroadsideFlakBarrage = 1,
    SweepingPlasmaBeam = 2,
    DeployDroneWing = 3,
    ThermalVentCycleToggle = 4,
    RadialBulletHellWave = 5,
    MultiLockMissileSwarm = 6,
    CoreDetonation = 7
}

public enum DamageKind
{
    Kinetic = 0,
    Thermal = 1,
    Explosive = 2,
    True = 3
}

public enum EntityDisposition
{
    HostileMob = 0,
    GoldieMob = 1,
    FriendlyWingman = 2,
    NeutralCivilian = 3,
    EnemyPilot = 4
}

public enum HitAspect
{
    Front = 0,
    Flank = 1,
    Rear = 2
}

public enum RepairKind
{
    HealOverTime = 0,
    InstantBurst = 1
}

public enum WorldBossPhase
{
    /// <summary>
    /// None is the zero default, and Defeated has the highest value, 4.
    /// </summary>
    None = 0,
    OuterDefenseScreen = 1,
    ThermalRadiatorVulnerability = 2,
    CoreOverload = 3,
    Defeated = 4
}
