namespace BeltaZa.PeldaTor.Core.Buffs;

/// <summary>
/// Describes the characteristic impact category of an applied buff.
/// </summary>
public enum BuffEffectKind
{
    DamageMultiplier,
    PierceFlat,
    DefenseMultiplier,
    EvasionMultiplier,
    ThrustSpeedMultiplier,
    AfterburnerSpeedMultiplier,
    ShieldRechargeRateMultiplier,
    ShieldImmunity,
    OverheatDot,
    EmpRadarBlind,
    ChaffMissileDeflection,
    EnergyRegenMultiplier
}

/// <summary>
/// Represents a tracked, time-bound buff status effect on an entity.
/// </summary>
public readonly record struct ActiveBuff(
    uint BuffId,
    BuffEffectKind EffectKind,
    float Magnitude,
    uint ExpirationTick,
    uint SourceEntityId,
    int StackCount = 1)
{
    /// <summary>
    /// Determines whether the buff has expired at the provided simulation tick.
    /// </summary>
    public bool IsExpired(uint currentTick) => currentTick >= ExpirationTick;

    /// <summary>
    /// Computes remaining seconds before the buff expires.
    /// </summary>
    public float GetRemainingSeconds(uint currentTick, float fixedDeltaTimeSeconds = 1.0f / 60.0f)
    {
        // Ticks are unsigned, so this guard prevents the subtraction below from wrapping to a huge
        // value.
        if (currentTick >= ExpirationTick)
        {
            return 0.0f;
        }

        // Example: 90 ticks remaining at 1/60 s per tick gives 1.5 seconds. The tick length must
        // match the simulation step.
        return (ExpirationTick - currentTick) * fixedDeltaTimeSeconds;
    }
}
