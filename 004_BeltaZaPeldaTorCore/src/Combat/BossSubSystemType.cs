/*
 * Numbers the boss subsystems from 0 to 15: two main thrusters, a shield projector, a missile
 * battery, eight flak turrets, three exhaust vents and the reactor core.
 */
namespace BeltaZa.PeldaTor.Core.Combat;

public enum BossSubSystemType
{
    PortMainThruster = 0,
    StarboardMainThruster = 1,
    DorsalShieldProjector = 2,
    VentralMissileBattery = 3,
    /// <summary>
    /// Turrets 1 to 8 take consecutive values, so turret n has value 3 + n; for example, turret 1
    /// is 4.
    /// </summary>
    BroadsideFlakTurret1 = 4,
    BroadsideFlakTurret2 = 5,
    BroadsideFlakTurret3 = 6,
    BroadsideFlakTurret4 = 7,
    BroadsideFlakTurret5 = 8,
    BroadsideFlakTurret6 = 9,
    BroadsideFlakTurret7 = 10,
    BroadsideFlakTurret8 = 11,
    ThermalExhaustVent1 = 12,
    ThermalExhaustVent2 = 13,
    ThermalExhaustVent3 = 14,
    CentralReactorCore = 15
}
