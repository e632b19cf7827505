using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Identity-memoized seeded hostile roster for one encounter.
/// Repeated requests for the <b>identical</b>
/// <c>(EncounterSeed, Archetype, Tier, Doctrine)</c> tuple return the same
/// <see cref="SeededMobLoadoutCohort"/> instead of building it again, so the second encounter's
/// roster is an O(1) lookup.
/// Thread-safe under a single lock.
/// </summary>
public sealed class MobCohortRegistry
{
    /// <summary>
    /// Entries are never evicted except by Clear, so the cache grows by one cohort per distinct
    /// seed, archetype, tier and doctrine tuple.
    /// </summary>
    private readonly Dictionary<CohortKey, SeededMobLoadoutCohort> _cache = new Dictionary<CohortKey, SeededMobLoadoutCohort>();
    private readonly object _sync = new object();

    /// <summary>
    /// Returns the cached cohort for <c>(EncounterSeed, Archetype, Tier, Doctrine)</c>, or
    /// constructs and caches it on first access. Construction takes the lock; subsequent hits
    /// for the same key take the lock too but exit in O(1).
    /// </summary>
    public SeededMobLoadoutCohort GetOrAddCohort(
        uint encounterSeed,
        MobArchetype archetype,
        uint tier,
        FactionDoctrine doctrine,
        int variantCount = 16)
    {
        // variantCount is not part of the key, so a later call with a different count still gets
        // the cohort built with the first count.
        var key = new CohortKey(encounterSeed, archetype, tier, doctrine);
        lock (_sync)
        {
            if (_cache.TryGetValue(key, out var existing))
            {
                return existing;
            }
            // Building inside the lock means two threads racing on the same key construct the
            // cohort once, and both receive the same instance.
            var built = new SeededMobLoadoutCohort(encounterSeed, archetype, tier, doctrine, variantCount);
            _cache[key] = built;
            return built;
        }
    }

    /// <summary>Discards every cached cohort.</summary>
    public void Clear()
    {
        lock (_sync)
        {
            _cache.Clear();
        }
    }

    /// <summary>
    /// Number of distinct cohorts currently cached. A second request for the identical tuple
    /// does not increment this count.
    /// </summary>
    public int CachedCohortCount
    {
        get
        {
            lock (_sync)
            {
                return _cache.Count;
            }
        }
    }

    /// <summary>
    /// Record struct equality compares all four fields by value, which is what lets a rebuilt key
    /// find the cached cohort.
    /// </summary>
    private readonly record struct CohortKey(uint EncounterSeed, MobArchetype Archetype, uint Tier, FactionDoctrine Doctrine);
}

/// <summary>
/// One hostile entry in a seeded cohort — loadout identity folded with the archetype-specific
/// flight profile, the vitals block and the elite spawn modifier for this cohort variant.
/// </summary>
public readonly record struct CohortVariantEntry(
    byte VariantIndex,
    BeltaZa.PeldaTor.Core.Items.FrameLoadout Loadout,
    MobFlightProfile FlightProfile,
    BeltaZa.PeldaTor.Core.Combat.FrameVitalsState Vitals,
    EliteSpawnModifier EliteModifier);
