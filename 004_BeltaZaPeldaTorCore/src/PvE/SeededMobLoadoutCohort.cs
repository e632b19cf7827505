using System;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Immutable encounter-bound cohort storing deterministic procedural equipment loadout vitals and flight profiles
/// for a fixed, pre-calculated number of unit variants.
/// Avoids per-spawn loadout generation during combat by precalculating stats in a closed seed-space.
/// </summary>
public sealed class SeededMobLoadoutCohort
{
    /// <summary>
    /// The variant count is clamped to 2..64, so this default of 16 yields one gold variant, one
    /// violet variant and 14 standard ones.
    /// </summary>
    public const int DefaultVariantCount = 16;

    private readonly CohortVariantEntry[] _entries;

    public uint EncounterSeed { get; }
    public MobArchetype Archetype { get; }
    public uint Tier { get; }
    public FactionDoctrine Doctrine { get; }
    public int VariantCount => _entries.Length;

    public ReadOnlySpan<CohortVariantEntry> AllVariants => _entries;

    /// <summary>
    /// Initializes and generates the entire precalculated deterministic variant pool.
    /// </summary>
    public SeededMobLoadoutCohort(
        uint encounterSeed,
        MobArchetype archetype,
        uint tier,
        FactionDoctrine doctrine,
        int variantCount = DefaultVariantCount)
    {
        EncounterSeed = encounterSeed;
        Archetype = archetype;
        // The tier is clamped to 1..5 before being stored and used, so the Tier property can
        // differ from the argument passed in.
        Tier = Math.Clamp(tier, 1u, 5u);
        Doctrine = doctrine;

        // At least 2 entries are kept so a standard variant always exists alongside the gold one.
        // The cap of 64 keeps the index within the byte variantIndex cast.
        int safeCount = Math.Clamp(variantCount, 2, 64);
        _entries = new CohortVariantEntry[safeCount];

        // A single generator is shared through ref across all variants, in index order. The same
        // seed therefore gives the same cohort, but reordering or adding a draw shifts every later
        // variant.
        var gen = Xoroshiro128StarStar.Create(encounterSeed);

        for (int i = 0; i < safeCount; i++)
        {
            // The elite modifier depends only on the index and count, not on randomness, so the
            // elite slots are fixed at the end of the pool.
            var modifier = ResolveVariantEliteModifier(i, safeCount);

            // 1. Generate procedural equipment loadout
            var loadout = ProceduralLoadoutGenerator.GenerateLoadout(
                archetype,
                Tier,
                modifier,
                doctrine,
                ref gen);

            // 2. Pipe loadout through stateless applier to compute tuned profile and bounded vitals
            var (profile, vitals) = MobLoadoutApplier.Apply(archetype, modifier, loadout);

            // 3. Bake standalone entry copy-by-value
            _entries[i] = new CohortVariantEntry(
                VariantIndex: (byte)i,
                Loadout: loadout,
                FlightProfile: profile,
                Vitals: vitals,
                EliteModifier: modifier);
        }
    }

    /// <summary>
    /// Resolves elite modifier for a given variant index in closed cohort:
    /// - Final index (variantCount - 1) -> ShinyGold
    /// - Penultimate index (variantCount - 2, only in cohorts ≥ 8) -> SpectralViolet
    /// - All other standard indices -> Standard
    /// </summary>
    private static EliteSpawnModifier ResolveVariantEliteModifier(int index, int totalCount)
    {
        // The last index is always ShinyGold, even in the smallest cohort of 2.
        if (index == totalCount - 1)
        {
            return EliteSpawnModifier.CreateShinyGold();
        }

        // Cohorts under 8 have no violet slot. For example, a count of 8 gives gold at 7, violet
        // at 6 and standard at 0–5.
        if (totalCount >= 8 && index == totalCount - 2)
        {
            return EliteSpawnModifier.CreateSpectralViolet();
        }

        return EliteSpawnModifier.CreateStandard();
    }
}
