/*
 * Immutable settings for one strategic point core: its zone, world position, shield and hull
 * capacities, battle length, shield regeneration rates and emitter health, plus one preset
 * default.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Warfare;

public readonly record struct StrategicPointCoreConfig(
    uint ZoneId,
    Vector3 CoreWorldPosition,
    float MaxShield,
    float MaxHull,
    uint SkirmishDurationTicks,
    float BaseShieldRegenPerSec,
    float EmitterShieldRegenBonusPerSec,
    float EmitterMaxHealth
)
{
    /// <summary>
    /// Regeneration rates are per second while the skirmish duration is counted in ticks, so the
    /// two use different time units.
    /// </summary>
    public static readonly StrategicPointCoreConfig Sector42Default = new(
        ZoneId: 50u,
        CoreWorldPosition: new Vector3(0f, 150f, 0f),
        MaxShield: 40_000f,
        MaxHull: 30_000f,
        SkirmishDurationTicks: 54_000u,
        BaseShieldRegenPerSec: 150f,
        EmitterShieldRegenBonusPerSec: 200f,
        EmitterMaxHealth: 6_000f
    );
}
