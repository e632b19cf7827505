using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Immutable declaration of a high-speed horizontal land-bridge transit pad. 
/// Grants a temporary straight-line speed multiplier when the pilot 
/// enters its spherical activation radius, allowing rapid transverse 
/// navigation across the flat hub landing plate.
/// </summary>
public readonly record struct HubFastTransitPadSpec(
    uint PadId,
    HubConcourseDistrictKind SourceDistrict,
    HubConcourseDistrictKind DestinationDistrict,
    string Label,
    Vector3 PadPosition,
    Vector3 ArrivalPosition,
    float ActivationRadiusMeters,
    float SpeedBoostMultiplier);

/// <summary>
/// Immutable registry directory mapping each hub district 
/// to its respective fast transit pad token and destination coordinates.
/// </summary>
public static class HubFastTransitResolver
{
    // The official directory of authored flat-ground transit pads
    private static readonly HubFastTransitPadSpec[] PadCatalog =
    [
        // 1. Drydock (z=0) -> Merchant Row (NW)
        new HubFastTransitPadSpec(
            PadId: 1u,
            SourceDistrict: HubConcourseDistrictKind.DrydockLandingBay,
            DestinationDistrict: HubConcourseDistrictKind.MerchantRow,
            Label: "FAST TRANSIT // MERCHANT ROW",
            PadPosition: new Vector3(8f, 0f, -6f),
            ArrivalPosition: new Vector3(13f, 0.5f, -4f),
            ActivationRadiusMeters: 3.5f,
            SpeedBoostMultiplier: 1.5f),

        // 2. Merchant Row (NW) -> War Room (N)
        new HubFastTransitPadSpec(
            PadId: 2u,
            SourceDistrict: HubConcourseDistrictKind.MerchantRow,
            DestinationDistrict: HubConcourseDistrictKind.WarRoomRotunda,
            Label: "FAST TRANSIT // WAR ROOM ROTUNDA",
            PadPosition: new Vector3(13f, 0f, 0f),
            ArrivalPosition: new Vector3(0f, 0.5f, -23f),
            ActivationRadiusMeters: 3.5f,
            SpeedBoostMultiplier: 1.5f),

        // 3. War Room (N) -> Firing Range (E)
        new HubFastTransitPadSpec(
            PadId: 3u,
            SourceDistrict: HubConcourseDistrictKind.WarRoomRotunda,
            DestinationDistrict: HubConcourseDistrictKind.FiringRangeGallery,
            Label: "FAST TRANSIT // FIRING RANGE GALLERY",
            PadPosition: new Vector3(5f, 0f, -26f),
            ArrivalPosition: new Vector3(32f, 0.5f, 0f),
            ActivationRadiusMeters: 3.5f,
            SpeedBoostMultiplier: 1.5f),

        // 4. Firing Range (E) -> Refinery / Enchant Lab (W)
        new HubFastTransitPadSpec(
            PadId: 4u,
            SourceDistrict: HubConcourseDistrictKind.FiringRangeGallery,
            DestinationDistrict: HubConcourseDistrictKind.RefineryEnchantQuarter,
            Label: "FAST TRANSIT // REFINERY & ENCHANT LAB",
            PadPosition: new Vector3(33f, 0f, 4f),
            ArrivalPosition: new Vector3(-32f, 0.5f, 0f),
            ActivationRadiusMeters: 3.5f,
            SpeedBoostMultiplier: 1.5f),

        // 5. Refinery / Enchant Lab (W) -> Squadron Hall (S)
        new HubFastTransitPadSpec(
            PadId: 5u,
            SourceDistrict: HubConcourseDistrictKind.RefineryEnchantQuarter,
            DestinationDistrict: HubConcourseDistrictKind.SquadronHall,
            Label: "FAST TRANSIT // SQUADRON HALL",
            PadPosition: new Vector3(-33f, 0f, 4f),
            ArrivalPosition: new Vector3(0f, 0.5f, 24f),
            ActivationRadiusMeters: 3.5f,
            SpeedBoostMultiplier: 1.5f),

        // 6. Squadron Hall (S) -> Observation Bridge (UP to Z=-45 deck)
        new HubFastTransitPadSpec(
            PadId: 6u,
            SourceDistrict: HubConcourseDistrictKind.SquadronHall,
            DestinationDistrict: HubConcourseDistrictKind.AirspaceObservationDeck,
            Label: "FAST TRANSIT // OBSERVATION BRIDGE",
            PadPosition: new Vector3(0f, 0f, 23f),
            ArrivalPosition: new Vector3(0f, 4.5f, -45f),
            ActivationRadiusMeters: 3.5f,
            SpeedBoostMultiplier: 1.5f),

        // 7. Observation Bridge (UP at Z=-44) -> Drydock (DOWN to Z=0)
        new HubFastTransitPadSpec(
            PadId: 7u,
            SourceDistrict: HubConcourseDistrictKind.AirspaceObservationDeck,
            DestinationDistrict: HubConcourseDistrictKind.DrydockLandingBay,
            Label: "FAST TRANSIT // DRYDOCK CATAPULT BAY",
            PadPosition: new Vector3(0f, 4.0f, -44f),
            ArrivalPosition: new Vector3(6f, 0.5f, 0f),
            ActivationRadiusMeters: 3.5f,
            SpeedBoostMultiplier: 1.5f)
    ];

    /// <summary>
    /// Gets the read-only list of active fast-transit pads.
    /// </summary>
    public static ReadOnlySpan<HubFastTransitPadSpec> AllPads => PadCatalog;

    /// <summary>
    /// Evaluates the pilot's position and returns the matching transit pad token.
    /// </summary>
    public static bool TryResolveTransit(
        Vector3 pilotPosition,
        out HubFastTransitPadSpec matchedPad)
    {
        // Pads are tested in catalog order and the first one in range wins, so where two
        // activation spheres overlap the earlier entry takes the pilot. Reordering the catalog
        // changes which pad fires in such an overlap.
        for (int i = 0; i < PadCatalog.Length; i++)
        {
            var pad = PadCatalog[i];
            // The radius is read per pad rather than shared, so pads may carry different
            // activation sizes without changing this loop.
            float radius = pad.ActivationRadiusMeters;
            float radiusSquared = radius * radius;

            // Distance is compared squared to avoid a square root; with a 3.5 m radius the bound
            // is 12.25, so a pilot at (10, 0, -4) is about 2.83 m from pad 1 (squared 8) and
            // matches. The test is a full sphere, so height counts too.
            if (Vector3.DistanceSquared(pilotPosition, pad.PadPosition) <= radiusSquared)
            {
                matchedPad = pad;
                return true;
            }
        }

        // With no pad in range the out value is the default spec: PadId 0, a null Label and zero
        // vectors. Callers must check the return value before using it.
        matchedPad = default;
        return false;
    }

    /// <summary>
    /// Retrieves the fast transit metadata matching a specific spatial district segment.
    /// </summary>
    public static bool TryGetPadByDistrict(
        HubConcourseDistrictKind sourceDistrict,
        out HubFastTransitPadSpec matchedPad)
    {
        // Each district is the source of exactly one pad in the current catalog. If a second pad
        // were added for the same source, only the earlier one would ever be returned here.
        for (int i = 0; i < PadCatalog.Length; i++)
        {
            if (PadCatalog[i].SourceDistrict == sourceDistrict)
            {
                matchedPad = PadCatalog[i];
                return true;
            }
        }

        // A district with no outgoing pad returns false and the default spec, as in
        // TryResolveTransit.
        matchedPad = default;
        return false;
    }
}
