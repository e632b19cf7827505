using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Макроскопічне поточне Hot-Path значення фізичних ресурсів корабля.
/// Стежить виключно за рухливими станами Щитів (з плином обертів) та Корпусу.
/// </summary>
public readonly record struct FrameVitalsState(
    float ShieldPoints,                   // Поточні очки щита
    float MaxShieldPoints,                // Макс внутрішнє значення
    float HullIntegrity,                 // Поточна міцність корпусу (HP)
    float MaxHullIntegrity,               // Макс внутрішнє значення
    float DefenseRating,                  // Рейтинг броні від білд-компонента
    float EvasionRating,                  // Рейтинг ухилення від білд-компонента
    float ShieldRechargeRatePerSecond,    // Швидкість регенерації
    uint ShieldRechargeDelayTicks,       // Тіки, що залишились до відновлення регену
    uint ShieldRechargeDelayBaseTicks,     // Базова затримка в тіках після удару
    float KineticResistance = 0f,         // Частка кінетичної шкоди, що поглинається (0.10 = 10%)
    float ThermalResistance = 0f,         // Частка термічної шкоди, що поглинається
    float ExplosiveResistance = 0f,       // Частка вибухової шкоди, що поглинається
    float FlankDamageBonus = 0f,          // Додаткова частка шкоди при влученні у борт
    float RearDamageBonus = 0f,           // Додаткова частка шкоди при влученні в корму
    bool HasShieldGateActive = true)      // Щитовий шлюз взведений
{
    /// <summary>Корабель ще живий (міцність корпусу більша за нуль)?</summary>
    public bool IsAlive => HullIntegrity > 0f;

    /// <summary>Поточний коефіцієнт заповнення щита (від 0.0 до 1.0).</summary>
    public float ShieldRatio => MaxShieldPoints > 0f
        ? System.Math.Clamp(ShieldPoints / MaxShieldPoints, 0f, 1f)
        : 0f;

    /// <summary>Коефіцієнт міцності корпусу (від 0.0 до 1.0).</summary>
    public float HullRatio => MaxHullIntegrity > 0f
        ? System.Math.Clamp(HullIntegrity / MaxHullIntegrity, 0f, 1f)
        : 0f;

    public static FrameVitalsState CreateDefault(
        float maxShield = 4500f,
        float maxHull = 2200f,
        float defense = 300f,
        float evasion = 350f,
        float rechargeRate = 150f,
        uint delayTicks = 180u,
        float kineticResistance = 0f,
        float thermalResistance = 0f,
        float explosiveResistance = 0f,
        float flankDamageBonus = 0f,
        float rearDamageBonus = 0f,
        bool hasShieldGateActive = true)
    {
        // The ship starts at full shield and hull, with no pending recharge delay.
        return new FrameVitalsState(
            ShieldPoints: maxShield,
            MaxShieldPoints: maxShield,
            HullIntegrity: maxHull,
            MaxHullIntegrity: maxHull,
            DefenseRating: defense,
            EvasionRating: evasion,
            ShieldRechargeRatePerSecond: rechargeRate,
            ShieldRechargeDelayTicks: 0,
            ShieldRechargeDelayBaseTicks: delayTicks,
            KineticResistance: kineticResistance,
            ThermalResistance: thermalResistance,
            ExplosiveResistance: explosiveResistance,
            FlankDamageBonus: flankDamageBonus,
            RearDamageBonus: rearDamageBonus,
            HasShieldGateActive: hasShieldGateActive);
    }

    /// <summary>
    /// Симулює один фізичний тік тривалістю <paramref name="fixedDeltaTimeSeconds"/>.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public FrameVitalsState StepTick(float fixedDeltaTimeSeconds)
    {
        // A destroyed ship is frozen: neither the delay countdown nor regeneration advances.
        if (!IsAlive) return this;

        // Якщо ще триває затримка перед регенерацією щита
        if (ShieldRechargeDelayTicks > 0)
        {
            // The delay tick is consumed instead of regenerating, so no shield comes back on the
            // same tick the countdown reaches zero; regeneration starts on the following tick.
            return this with { ShieldRechargeDelayTicks = ShieldRechargeDelayTicks - 1u };
        }

        // Also covers a shield above its maximum, which is left as is rather than clamped down.
        if (ShieldPoints >= MaxShieldPoints)
        {
            return this;
        }

        // Capped at the maximum, e.g. 4400 shield + 150/s * 0.5 s = 4475; from 4480 the result is
        // 4500, not 4555.
        float recoveredShield = System.Math.Min(
            MaxShieldPoints,
            ShieldPoints + (ShieldRechargeRatePerSecond * fixedDeltaTimeSeconds));

        return this with
        {
            ShieldPoints = recoveredShield
        };
    }

    /// <summary>
    /// Обробляє прямий прорив шкоди. Повертає перерахований стан вітальностей корабля.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public FrameVitalsState ApplyDamage(float shieldDamage, float hullDamage)
    {
        // Each pool is floored at zero separately, so shield damage beyond the remaining shield is
        // lost and does not spill into the hull; hull damage is applied even while shield remains.
        float currentShield = System.Math.Max(0f, ShieldPoints - shieldDamage);
        float currentHull = System.Math.Max(0f, HullIntegrity - hullDamage);

        // The delay resets even when both damage values are zero, so any call postpones
        // regeneration by the full base delay.
        return this with
        {
            ShieldPoints = currentShield,
            HullIntegrity = currentHull,

            // Кожен удар скидає затримку регенерації щита до базового значення
            ShieldRechargeDelayTicks = ShieldRechargeDelayBaseTicks
        };
    }
}
