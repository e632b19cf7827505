/*
 * Defines the value types the skirmish code passes around: an emitter record whose online flag
 * follows its health, and a read-only snapshot of a skirmish with derived ratios, seconds and
 * resolution status.
 */
using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare;

/// <summary>
/// Represents a Tesla emitter attached to a Strategic Point shield array.
/// </summary>
public readonly record struct StrategicPointShieldEmitter(
    uint EmitterId,
    Vector3 RelativeOffset,
    float CurrentHealth,
    float MaxHealth,
    bool IsOnline)
{
    public float HealthRatio => MaxHealth > 0f ? Math.Clamp(CurrentHealth / MaxHealth, 0f, 1f) : 0f;

    /// <summary>
    /// Returns a new copy, so callers must store the result. Health is clamped to [0, MaxHealth]
    /// and IsOnline is true only above 0.001, so an emitter with 100 max health taking 150 damage
    /// ends at 0 and offline.
    /// </summary>
    public StrategicPointShieldEmitter WithHealth(float newHealth)
    {
        float clamped = Math.Clamp(newHealth, 0f, MaxHealth);
        return this with
        {
            CurrentHealth = clamped,
            IsOnline = clamped > 0.001f
        };
    }
}

/// <summary>
/// Snapshot of an active Strategic Point Skirmish state.
/// </summary>
public readonly record struct StrategicPointSkirmishState(
    StrategicPointStateKind State,
    ZoneFaction ControllingFaction,
    float CurrentShield,
    float MaxShield,
    float CurrentHull,
    float MaxHull,
    uint RemainingTicks,
    int ActiveEmittersCount,
    float DirectorateDamageTotal,
    float SyndicateDamageTotal,
    ZoneFaction VictoriousFaction)
{
    public float ShieldRatio => MaxShield > 0f ? Math.Clamp(CurrentShield / MaxShield, 0f, 1f) : 0f;
    public float HullRatio => MaxHull > 0f ? Math.Clamp(CurrentHull / MaxHull, 0f, 1f) : 0f;
    /// <summary>
    /// Integer division at 60 ticks per second drops partial seconds: 119 ticks gives 1 and 59
    /// gives 0.
    /// </summary>
    public int RemainingSeconds => (int)(RemainingTicks / 60u);

    public bool IsSkirmishResolved => State == StrategicPointStateKind.Captured || State == StrategicPointStateKind.Defended;
}
