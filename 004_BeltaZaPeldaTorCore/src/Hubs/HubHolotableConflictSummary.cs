/*
 * Builds a conflict snapshot by looking up a fixed list of zone ids in a ZoneRegistry and counting
 * each zone found by its faction. Ids the registry lacks are skipped. Any faction other than the
 * two named ones counts toward NeutralOrContestedZones. The last Contested zone found becomes the
 * strategic point, and the shield fraction is clamped to 0..1.
 */
using System;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Immutable snapshot of universe-wide conflict state for the Capital Tower holotable and HUD.
/// </summary>
public readonly record struct HubHolotableConflictSummary(
    byte DirectorateZonesControlled,
    byte SyndicateZonesControlled,
    byte NeutralOrContestedZones,
    uint ActiveStrategicPointZoneId,
    float StrategicPointShieldFraction,
    bool IsMothershipSiegeActive)
{
    /// <summary>
    /// Built once when the type initializes. ComputeDefaultUniverseSummary reuses it with the
    /// default 0.72 shield fraction and no siege.
    /// </summary>
    private static readonly ZoneRegistry DefaultRegistry = UniverseZoneCatalog.CreateUniverseRegistry();

    /// <summary>
    /// Only these ids are counted. A registry zone whose id is not listed here never appears in any
    /// tally.
    /// </summary>
    private static readonly uint[] KnownUniverseZoneIds =
    [
        0,
        10,
        11,
        12,
        20,
        21,
        22,
        30,
        50,
        100,
        200,
        300,
    ];

    public static HubHolotableConflictSummary ComputeDefaultUniverseSummary()
        => ComputeFromRegistry(DefaultRegistry);

    public static HubHolotableConflictSummary ComputeFromRegistry(
        ZoneRegistry registry,
        float strategicPointShieldFraction = 0.72f,
        bool isMothershipSiegeActive = false)
    {
        ArgumentNullException.ThrowIfNull(registry);

        // Byte counters are enough: with 12 ids, each raising at most one counter, no count can
        // exceed 12.
        byte directorate = 0;
        byte syndicate = 0;
        byte other = 0;
        // Kept as the strategic point when no Contested zone is found among the listed ids.
        uint strategicPointZoneId = FrontierZoneCatalog.Sector42FrontierReactor.ZoneId;

        for (var i = 0; i < KnownUniverseZoneIds.Length; i++)
        {
            if (!registry.TryGetZone(KnownUniverseZoneIds[i], out var zone))
            {
                continue;
            }

            switch (zone.FactionTerritory)
            {
                case ZoneFaction.BeltaZaDirectorate:
                    directorate++;
                    break;

                case ZoneFaction.SovereignSyndicate:
                    syndicate++;
                    break;

                // If several zones are Contested, the one latest in KnownUniverseZoneIds wins.
                default:
                    other++;
                    if (zone.FactionTerritory == ZoneFaction.Contested)
                    {
                        strategicPointZoneId = zone.ZoneId;
                    }

                    break;
            }
        }

        // A shield fraction of 1.3 is stored as 1, and -0.2 is stored as 0.
        return new HubHolotableConflictSummary(
            directorate,
            syndicate,
            other,
            strategicPointZoneId,
            Math.Clamp(strategicPointShieldFraction, 0f, 1f),
            isMothershipSiegeActive);
    }
}
