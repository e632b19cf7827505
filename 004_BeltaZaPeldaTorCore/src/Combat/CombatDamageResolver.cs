using System.Numerics;
using System.Runtime.CompilerServices;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Events;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Immutable output struct representing the outcome of a damage event resolution.
/// </summary>
public readonly record struct DamageResolutionResult(
    FrameVitalsState UpdatedVitals,
    float TotalDamageDealt,
    float ShieldAbsorbed,
    float HullDamage,
    bool IsHit,
    bool IsGlancing,
    bool IsCritical,
    bool IsDestroyed);

/// <summary>
/// Static utility class resolving weapons impacts against frame vitals.
/// Damage is mitigated first, then absorbed by shields, with any overflow applied to the hull.
/// </summary>
public static class CombatDamageResolver
{
    /// <summary>Default damage multiplier applied when critical strike RNG roll succeeds.</summary>
    public const float CriticalDamageMultiplier = 1.5f;

    /// <summary>Reduced multiplier applied when the hit roll fails and the attack only glances.</summary>
    public const float GlancingDamageMultiplier = 0.25f;

    /// <summary>Default critical strike probability.</summary>
    public const float BaseCriticalProbability = 0.05f;

    /// <summary>Largest damage-kind resistance; at least 10% of that kind always gets through.</summary>
    public const float MaxDamageKindResistance = 0.9f;

    /// <summary>
    /// Cosine of the 45 degree half-angle of the front and rear aspects; between them lies the flank.
    /// </summary>
    private const float AspectConeCosine = 0.70710677f;

    /// <summary>
    /// Resolves damage dealt to a target frame authority under deterministic combat rules.
    /// </summary>
    /// <param name="targetVitals">The current vitals state of the target node.</param>
    /// <param name="rawDamage">The raw damage magnitude of the weapon shot.</param>
    /// <param name="attackPierce">The penetration rating of the projectile/beam.</param>
    /// <param name="attackerAccuracy">The tracking/targeting score of the attacking node.</param>
    /// <param name="prng">The deterministic random generator instance queried in strict call order.</param>
    /// <param name="isTargetInvulnerable">True if the target is currently invulnerable.</param>
    /// <param name="criticalProbability">Roll chance of a critical strike.</param>
    /// <param name="variancePercentage">Uniform spread of the damage roll, e.g. 0.05 for ±5%; zero rolls nothing.</param>
    /// <param name="damageType">Kind of damage, matched against the target's resistance to it (True is not resisted).</param>
    /// <param name="targetForward">Target nose direction; with <paramref name="incomingDirection"/> it gives the hit aspect.</param>
    /// <param name="incomingDirection">Travel direction of the ordnance; a zero vector on either side counts as a front hit.</param>
    /// <param name="isShieldPenetrating">True sends all damage to the hull, bypassing the shield.</param>
    /// <returns>Deterministic damage resolution result struct.</returns>
    public static DamageResolutionResult ResolveDamage(
        in FrameVitalsState targetVitals,
        float rawDamage,
        float attackPierce,
        float attackerAccuracy,
        ref Xoroshiro128StarStar prng,
        bool isTargetInvulnerable = false,
        float criticalProbability = BaseCriticalProbability,
        ulong tick = 0UL,
        uint attackerEntityId = 0U,
        uint targetEntityId = 0U,
        ISimulationEventPublisher? eventBus = null,
        float variancePercentage = 0.0f,
        DamageKind damageType = DamageKind.Kinetic,
        Vector3 targetForward = default,
        Vector3 incomingDirection = default,
        bool isShieldPenetrating = false)
    {
        // If target is dead or invulnerable, resist damage completely
        if (isTargetInvulnerable || !targetVitals.IsAlive || rawDamage <= 0.0f)
        {
            // An early exit rolls no random numbers, so the PRNG sequence for later calls is
            // unchanged by invulnerable, dead or zero-damage targets.
            return new DamageResolutionResult(
                UpdatedVitals: targetVitals,
                TotalDamageDealt: 0.0f,
                ShieldAbsorbed: 0.0f,
                HullDamage: 0.0f,
                IsHit: false,
                IsGlancing: false,
                IsCritical: false,
                IsDestroyed: !targetVitals.IsAlive);
        }

        // Step 1: Calculate hit probability from attacker accuracy vs target evasion
        float hitProbability = CombatMath.CalculateHitProbability(attackerAccuracy, targetVitals.EvasionRating);
        // The hit roll always comes first and the crit roll follows only on a hit; changing this
        // order changes every later deterministic outcome.
        bool isHit = prng.RollProbability(hitProbability);

        // Step 2: Check for Critical Strike roll only if hit is secure
        bool isCritical = false;
        bool isGlancing = false;

        // Pierce is computed once before the branch because hits and glancing misses both pay it
        // against the same defense.
        float effectivePierce = CombatMath.CalculateEffectivePierce(attackPierce, targetVitals.DefenseRating);

        float calculatedHullDamage;
        FrameVitalsState finalVitals;
        bool isDestroyed;
        float shieldAbsorbed;
        float hullDamage;

        if (isHit)
        {
            // The crit chance is rolled only after a hit, so the overall crit rate per shot is the
            // hit chance times criticalProbability.
            isCritical = prng.RollProbability(criticalProbability);
            float scaledDamage = isCritical ? rawDamage * CriticalDamageMultiplier : rawDamage;

            // Scaling comes before mitigation; e.g. 100 raw with a crit becomes 150 before defense
            // is applied.
            calculatedHullDamage = CombatMath.CalculateMitigatedDamage(scaledDamage, targetVitals.DefenseRating, effectivePierce);
        }
        else
        {
            // A missed roll still deals damage as a glancing shot, so IsHit false does not mean
            // zero damage.
            isGlancing = true;
            // A glancing shot uses a quarter of raw damage before mitigation, e.g. 100 raw becomes
            // 25.
            float scaledDamage = rawDamage * GlancingDamageMultiplier;

            calculatedHullDamage = CombatMath.CalculateMitigatedDamage(scaledDamage, targetVitals.DefenseRating, effectivePierce);
        }

        // The variance roll comes after the hit and crit rolls and only when a spread is given,
        // so a zero spread leaves the PRNG sequence as it was.
        if (variancePercentage > 0.0f)
        {
            calculatedHullDamage *= 1.0f + prng.NextSingle(-variancePercentage, variancePercentage);
        }

        float aspectBonus = ResolveHitAspect(targetForward, incomingDirection) switch
        {
            HitAspect.Flank => targetVitals.FlankDamageBonus,
            HitAspect.Rear => targetVitals.RearDamageBonus,
            _ => 0.0f
        };
        calculatedHullDamage *= MathF.Max(0.0f, 1.0f + aspectBonus);

        float kindResistance = damageType switch
        {
            DamageKind.Kinetic => targetVitals.KineticResistance,
            DamageKind.Thermal => targetVitals.ThermalResistance,
            DamageKind.Explosive => targetVitals.ExplosiveResistance,
            _ => 0.0f
        };
        calculatedHullDamage *= 1.0f - System.Math.Clamp(kindResistance, 0.0f, MaxDamageKindResistance);

        // Step 3: Split and distribute damage — Shield deducts first, excess impacts hull; shield
        // penetrating ordnance goes straight to the hull

        (float sAbsorbed, float hDamage) = isShieldPenetrating
            ? (0.0f, calculatedHullDamage)
            : DistributeDamage(targetVitals.ShieldPoints, calculatedHullDamage);
        shieldAbsorbed = sAbsorbed;
        hullDamage = hDamage;
        // The vitals change by exactly the shield and hull split, so both parts together equal
        // calculatedHullDamage.
        finalVitals = targetVitals.ApplyDamage(shieldAbsorbed, hullDamage);
        isDestroyed = !finalVitals.IsAlive;

        // Step 4: Publish simulation telemetry events to event bus if subscribed

        if (eventBus is not null)
        {
            // Events are published only after the vitals are computed, so the destroyed flag in
            // the events matches the returned state.
            eventBus.Publish(new DamageDealtEvent(
                Tick: tick,
                AttackerEntityId: attackerEntityId,
                TargetEntityId: targetEntityId,
                DamageAmount: calculatedHullDamage, // Pass the post-reduction damage as the raw combat amount
                ShieldAbsorbed: shieldAbsorbed,
                HullDamage: hullDamage,
                IsCritical: isCritical,
                IsGlancing: isGlancing));

            if (isDestroyed)
            {
                // The destroyed event is raised only on the resolution where this hit left the
                // target not alive, since dead targets return early above.
                eventBus.Publish(new EntityDestroyedEvent(
                    Tick: tick,
                    EntityId: targetEntityId,
                    KillerEntityId: attackerEntityId));
            }
        }

        return new DamageResolutionResult(
            UpdatedVitals: finalVitals,
            TotalDamageDealt: calculatedHullDamage,
            ShieldAbsorbed: shieldAbsorbed,
            HullDamage: hullDamage,
            IsHit: isHit,
            IsGlancing: isGlancing,
            IsCritical: isCritical,
            IsDestroyed: isDestroyed);
    }

    /// <summary>
    /// Classifies a hit by the angle between the target's nose and the ordnance's travel: head-on
    /// within 45 degrees is Front, from behind within 45 degrees is Rear, anything else Flank.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static HitAspect ResolveHitAspect(Vector3 targetForward, Vector3 incomingDirection)
    {
        if (targetForward.LengthSquared() <= 0.001f || incomingDirection.LengthSquared() <= 0.001f)
        {
            return HitAspect.Front;
        }

        // Ordnance flying along the target's nose direction arrives from behind.
        float alignment = Vector3.Dot(Vector3.Normalize(targetForward), Vector3.Normalize(incomingDirection));
        if (alignment >= AspectConeCosine)
        {
            return HitAspect.Rear;
        }

        return alignment <= -AspectConeCosine ? HitAspect.Front : HitAspect.Flank;
    }

    /// <summary>
    /// Helper distributing damage - first applying to shields, then overflow to hull.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static (float shieldAbsorbed, float hullDamage) DistributeDamage(float currentShield, float incomingDamage)
    {
        // Equality goes to shields, leaving zero hull damage when shields exactly match the
        // damage.
        if (currentShield >= incomingDamage)
        {
            // Shields cover the full damage value
            return (incomingDamage, 0.0f);
        }
        else
        {
            // Shields fully depleted, overflow goes to hull
            float absorbed = currentShield;
            // E.g. 30 shield against 50 damage gives 30 absorbed and 20 to the hull.
            float hullOverflow = incomingDamage - currentShield;
            return (absorbed, hullOverflow);
        }
    }
}
