/*
 * Holds fixed, read-only lookup tables for three spaceport hubs, with one atmosphere record and
 * one concourse layout per hub. The atmosphere record carries light colours, particle theme and
 * rate, drone frequency, ventilation gain and chime interval. The layout carries a zone id,
 * colours, overall half extents and a list of district placements, each with a centre, extents,
 * yaw and two piece keys. Each table is built from three public static instances and exposed as a
 * read-only span. Lookups scan the table in order and report a hit through a bool, with the value
 * in an out parameter. ComputeActiveBeaconIndex is a stateless helper that turns elapsed time into
 * a stepping strip index, meant to be used with a profile's RunwayStripBeaconCount.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Declarative volumetric atmosphere lighting, hush tension, and audio matrix profile structs.
/// </summary>
public readonly record struct HubAtmosphereProfile(
    SpaceportHubId HubId,
    ZoneFaction Faction,
    uint PrimaryLightColorHex,
    uint SecondaryLightColorHex,
    float OmniLightEnergy,
    float OmniLightRangeMeters,
    byte RunwayStripBeaconCount,
    HubParticleThemeKind ParticleTheme,
    float ParticleEmissionRatePerSec,
    float ReactorDroneBaseFreqHz,
    float VentilationNoiseGain,
    float PaChimeIntervalSeconds)
{
    /// <summary>Oryx-Anchored Aerobase Apex — Teal-cyan reactor core and ambient power floor parameters.</summary>
    public static readonly HubAtmosphereProfile AeroBaseApex = new(
        SpaceportHubId.AeroBaseApex,
        ZoneFaction.BeltaZaDirectorate,
        PrimaryLightColorHex: 0x00_F0FF,   // Beacon teal-cyan core
        SecondaryLightColorHex: 0x0A_1424,
        OmniLightEnergy: 1.85f,
        OmniLightRangeMeters: 24.0f,
        RunwayStripBeaconCount: 8,
        ParticleTheme: HubParticleThemeKind.CryoCoolantAndDust,
        ParticleEmissionRatePerSec: 36.0f,
        ReactorDroneBaseFreqHz: 60.0f,       // Grid-hum reactor power drone
        VentilationNoiseGain: 0.22f,         // Soft neon moon grid ambient fan hum
        PaChimeIntervalSeconds: 18.0f);      // Minimalist planetside PA chime service window

    /// <summary>Oryx-Anchored Rustworks Foundry — Industrial smelting ember red-orange lighting rig settings.</summary>
    public static readonly HubAtmosphereProfile RustworksFoundry = new(
        SpaceportHubId.RustworksFoundry,
        ZoneFaction.SovereignSyndicate,
        PrimaryLightColorHex: 0xFF_3B30,
        SecondaryLightColorHex: 0xFF_B82E,
        OmniLightEnergy: 2.15f,
        OmniLightRangeMeters: 22.0f,
        RunwayStripBeaconCount: 8,
        ParticleTheme: HubParticleThemeKind.SmeltingEmbersAndSteam,
        ParticleEmissionRatePerSec: 48.0f,
        ReactorDroneBaseFreqHz: 48.0f,       // Heavy forge resonance hum
        VentilationNoiseGain: 0.35f,         // Sub-bunker reactor ventilation roar
        PaChimeIntervalSeconds: 15.0f);      // Heavy foundry shift whistle alarm window

    /// <summary>Oryx-Anchored Freeport Citadel — Calm premium emerald reception sanctuary atmosphere profile.</summary>
    public static readonly HubAtmosphereProfile FreeportCitadel = new(
        SpaceportHubId.FreeportCitadel,
        ZoneFaction.Neutral,
        PrimaryLightColorHex: 0x00_E676,
        SecondaryLightColorHex: 0x10_B981,
        OmniLightEnergy: 1.95f,
        OmniLightRangeMeters: 26.0f,
        RunwayStripBeaconCount: 8,
        ParticleTheme: HubParticleThemeKind.HolographicDataMotes,
        ParticleEmissionRatePerSec: 32.0f,
        ReactorDroneBaseFreqHz: 72.0f,       // Sterile tether cabling hum
        VentilationNoiseGain: 0.16f,         // Calm sanctuary cabin ventilation quiet
        PaChimeIntervalSeconds: 22.0f);      // Calm concordance tuning sequence window

    /// <summary>
    /// Static field initializers run in textual order, so this array must stay below the three
    /// profile fields. Moved above them, it would copy their still-default values, because a record
    /// struct is a value type and each element is a copy taken when this line runs. The element
    /// order here is also the search order that TryGetProfile uses.
    /// </summary>
    private static readonly HubAtmosphereProfile[] ProfileTable = { AeroBaseApex, RustworksFoundry, FreeportCitadel };

    /// <summary>Global read-only deterministic table lookup registry covering all three pillars.</summary>
    public static ReadOnlySpan<HubAtmosphereProfile> AllProfiles => ProfileTable;

    /// <summary>Safely retrieves the matching atmosphere profile for a spec-anchored hub identity.</summary>
    public static bool TryGetProfile(SpaceportHubId hubId, out HubAtmosphereProfile profile)
    {
        // The scan is linear over the fixed table, so its cost is trivial for three entries. It
        // stops at the first match, so if two entries ever shared a HubId, only the earlier one
        // could be returned.
        for (int i = 0; i < ProfileTable.Length; i++)
        {
            // HubId is compared by enum value. The three entries use three different ids, so each
            // id present in the table matches exactly one profile.
            if (ProfileTable[i].HubId == hubId)
            {
                // Copies the matching struct out; changes the caller makes to its copy do not
                // reach the table.
                profile = ProfileTable[i];
                // Returning inside the loop skips the rest of the table once a match is found.
                return true;
            }
        }

        // Every out parameter must be assigned before the method returns, so a miss yields the
        // default struct. That default has every numeric field at zero and ParticleTheme and
        // Faction at their zero values. Callers must act on the returned bool, not on the contents
        // of profile.
        profile = default;
        // Reached for any SpaceportHubId that none of the three entries carries, including
        // unlisted or cast integer values.
        return false;
    }

    /// <summary>Computes the deterministic active rotating gate marker beacon strip index for a given timeline origin.</summary>
    public static byte ComputeActiveBeaconIndex(float elapsedSeconds, byte beaconCount, float sweepSpeedHz = 3.0f)
    {
        // A beaconCount of 0 would make the modulo below throw DivideByZeroException. A count of 1
        // could only ever give index 0, so it is answered early. A time or sweep rate that is zero
        // or negative would make the product below zero or negative, and it is pinned to index 0
        // here instead.
        if (beaconCount <= 1 || elapsedSeconds <= 0.0f || sweepSpeedHz <= 0.0f)
        {
            // Index 0 is the fallback for every rejected input, so the first beacon is the one lit
            // before the timeline starts.
            return 0;
        }

        // Rapid alternating beacon sweep
        float cyclePosition = MathF.Floor(elapsedSeconds * sweepSpeedHz);
        // With both factors positive, the floored product is a whole number at or above zero, so
        // the cast to uint keeps its value. It counts the whole sweep steps since time zero. For
        // example, 2.5 s at the default 3 Hz gives Floor(7.5) = 7.
        uint stepIndex = (uint)cyclePosition;
        // The modulo wraps the step count onto the strip. It always yields a value below
        // beaconCount, which is at most 255, so the byte cast loses nothing. For example, step 7
        // with 8 beacons gives index 7, and 3.0 s at 3 Hz gives step 9, so 9 % 8 = 1, back near
        // the start of the strip.
        return (byte)(stepIndex % beaconCount);
    }
}

/// <summary>
/// Authored core concourse blueprint definition tying structural shell topologies directly
/// back to Oryx-Anchored identities including AerobaseApex_TopologyConcept and WarfareTemplates.
/// </summary>
public sealed class HubConcourseLayoutBlueprint
{
    /// <summary>
    /// Holds the exact array passed to the constructor. Districts reads from it directly, so
    /// whoever keeps a reference to that array can still change what this blueprint reports.
    /// </summary>
    private readonly HubDistrictPlacement[] _districts;

    /// <summary>
    /// Takes every value up front and sets each property once; there are no setters, so a blueprint
    /// cannot be changed after construction except through the shared districts array.
    /// </summary>
    public HubConcourseLayoutBlueprint(
        SpaceportHubId hubId,
        uint hubZoneId,
        string concourseTitle,
        string conceptArtReferences,
        ZoneFaction faction,
        uint primaryHexColor,
        uint accentHexColor,
        Vector3 concourseHalfExtents,
        HubDistrictPlacement[] districts)
    {
        // Rejects a null title with ArgumentNullException before any property is assigned, so a
        // half-built instance is never observed. An empty string is accepted.
        ArgumentNullException.ThrowIfNull(concourseTitle);
        // The same null-only check applies to the concept reference string; the text is not parsed
        // or validated.
        ArgumentNullException.ThrowIfNull(conceptArtReferences);
        // Only the array reference is checked. An empty array is accepted and gives an empty
        // Districts span; the elements themselves are not inspected.
        ArgumentNullException.ThrowIfNull(districts);

        // HubId is not checked against the hub ids used elsewhere; TryGetBlueprint relies on it to
        // find this instance.
        HubId = hubId;
        // HubZoneId is the key TryGetBlueprintByHubZone searches on. It is stored as given, and
        // uniqueness across blueprints is not enforced. The three built-in blueprints use 100, 200
        // and 300.
        HubZoneId = hubZoneId;
        ConcourseTitle = concourseTitle;
        ConceptArtReferences = conceptArtReferences;
        Faction = faction;
        // Colours are stored as raw uint values with no range check. Each built-in literal is
        // written as a 0xRRGGBB-style value, and its top byte is zero.
        PrimaryHexColor = primaryHexColor;
        AccentHexColor = accentHexColor;
        // Stored as given; the values are not checked for sign or size, and the constructor does
        // not compare them with any district extents.
        ConcourseHalfExtents = concourseHalfExtents;
        // The array is stored by reference, not copied. The static instances below pass freshly
        // created inline arrays, so no other code holds those arrays.
        _districts = districts;
    }

    public SpaceportHubId HubId { get; }
    public uint HubZoneId { get; }
    public string ConcourseTitle { get; }
    public string ConceptArtReferences { get; }
    public ZoneFaction Faction { get; }
    public uint PrimaryHexColor { get; }
    public uint AccentHexColor { get; }
    public Vector3 ConcourseHalfExtents { get; }
    /// <summary>
    /// Returned as a ReadOnlySpan, so callers can index and iterate the districts but cannot write
    /// elements back through this property.
    /// </summary>
    public ReadOnlySpan<HubDistrictPlacement> Districts => _districts;

    /// <summary>AeroBase Apex Directorate Command Deck Concourse (Spec lookup: AerobaseApex_TopologyConcept).</summary>
    public static readonly HubConcourseLayoutBlueprint AeroBaseApex = new(
        SpaceportHubId.AeroBaseApex,
        hubZoneId: 100,
        concourseTitle: "AeroBase Apex — Carrier Flight Deck & Command Concourse",
        conceptArtReferences: "AerobaseApex_Concept, AerobaseApex_TopologyConcept",
        faction: ZoneFaction.BeltaZaDirectorate,
        primaryHexColor: 0x0A_1424,
        accentHexColor: 0x00_F0FF, // Beacon teal-cyan core
        concourseHalfExtents: new Vector3(60.0f, 16.0f, 60.0f),
        districts: new[]
        {
            new HubDistrictPlacement(
                HubConcourseDistrictKind.DrydockLandingBay,
                "Catapult Drydock & Clamp Bay 01",
                CenterPosition: new Vector3(0.0f, 1.0f, 0.0f),
                HalfExtents: new Vector3(10.0f, 3.0f, 10.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Platform_Metal",
                AccentPieceKey: "Prop_Light_Floor"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.CommandDeckPromenade,
                "Naval Command Deck Promenade",
                CenterPosition: new Vector3(0.0f, 6.0f, -18.0f),
                HalfExtents: new Vector3(10.0f, 1.5f, 4.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Platform_Stairs_4",
                AccentPieceKey: "Platform_Rails_4"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.MerchantRow,
                "Directorate Quartermaster & Ordnance Row",
                CenterPosition: new Vector3(16.0f, 0.0f, 0.0f),
                HalfExtents: new Vector3(4.0f, 3.0f, 14.0f),
                FacingYawRad: -MathF.PI / 2.0f,
                PrimaryPieceKey: "Prop_Desk_L",
                AccentPieceKey: "Prop_Computer"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.WarRoomRotunda,
                "1st Fleet Tactical War Room Rotunda",
                CenterPosition: new Vector3(0.0f, 0.0f, -28.0f),
                HalfExtents: new Vector3(8.0f, 3.0f, 5.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Column_Astra",
                AccentPieceKey: "Prop_AccessPoint"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.FiringRangeGallery,
                "Ballistics & Lock-On Calibration Gallery",
                CenterPosition: new Vector3(38.0f, 0.0f, 0.0f),
                HalfExtents: new Vector3(8.0f, 3.0f, 12.0f),
                FacingYawRad: MathF.PI / 2.0f,
                PrimaryPieceKey: "WallAstra_Straight",
                AccentPieceKey: "Enemy_EyeDrone"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.RefineryEnchantQuarter,
                "AeroFrame Telemetry & Firmware Lab",
                CenterPosition: new Vector3(-38.0f, 0.0f, 0.0f),
                HalfExtents: new Vector3(8.0f, 3.0f, 12.0f),
                FacingYawRad: -MathF.PI / 2.0f,
                PrimaryPieceKey: "Column_MetalSupport",
                AccentPieceKey: "Prop_AccessPoint"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.SquadronHall,
                "Directorate Squadron Ready Room",
                CenterPosition: new Vector3(0.0f, 0.0f, 28.0f),
                HalfExtents: new Vector3(10.0f, 3.0f, 6.0f),
                FacingYawRad: MathF.PI,
                PrimaryPieceKey: "Prop_Locker",
                AccentPieceKey: "Prop_Chair"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.AirspaceObservationDeck,
                "Forward Carrier Airspace Observation Bridge",
                CenterPosition: new Vector3(0.0f, 4.0f, -48.0f),
                HalfExtents: new Vector3(14.0f, 3.0f, 6.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Platform_Window_Wide",
                AccentPieceKey: "WallWindow_Straight")
        });

    /// <summary>Rustworks Foundry Outlaw Salvage Workshop Rig Bay (Spec lookup: Trench09_Environment).</summary>
    public static readonly HubConcourseLayoutBlueprint RustworksFoundry = new(
        SpaceportHubId.RustworksFoundry,
        hubZoneId: 200,
        concourseTitle: "Rustworks Foundry — Subterranean Smelting Bunker & Rig Bay",
        conceptArtReferences: "Trench09_Environment, Trench09_Bunker",
        faction: ZoneFaction.SovereignSyndicate,
        primaryHexColor: 0xFF_3B30,
        accentHexColor: 0xFF_B82E,
        concourseHalfExtents: new Vector3(60.0f, 16.0f, 60.0f),
        districts: new[]
        {
            new HubDistrictPlacement(
                HubConcourseDistrictKind.DrydockLandingBay,
                "Foundry Slag-Pit Rig Cradle",
                CenterPosition: new Vector3(0.0f, 1.0f, 0.0f),
                HalfExtents: new Vector3(10.0f, 3.0f, 10.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Platform_DarkPlates",
                AccentPieceKey: "Prop_Vent_Big"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.CommandDeckPromenade,
                "Overwatch Smelting Gantry",
                CenterPosition: new Vector3(0.0f, 6.0f, -18.0f),
                HalfExtents: new Vector3(10.0f, 1.5f, 4.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Platform_Ramp_4",
                AccentPieceKey: "Column_Pipes"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.MerchantRow,
                "Black-Market Arms & Salvage Bazaar",
                CenterPosition: new Vector3(16.0f, 0.0f, 0.0f),
                HalfExtents: new Vector3(4.0f, 3.0f, 14.0f),
                FacingYawRad: -MathF.PI / 2.0f,
                PrimaryPieceKey: "Prop_Crate_Large",
                AccentPieceKey: "Prop_Barrel_Large"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.WarRoomRotunda,
                "Insurgency Operations Bunker",
                CenterPosition: new Vector3(0.0f, 0.0f, -28.0f),
                HalfExtents: new Vector3(8.0f, 3.0f, 5.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Column_Large_Straight",
                AccentPieceKey: "Prop_SatelliteDish"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.FiringRangeGallery,
                "Live-Ordnance Blast Tunnel",
                CenterPosition: new Vector3(38.0f, 0.0f, 0.0f),
                HalfExtents: new Vector3(8.0f, 3.0f, 12.0f),
                FacingYawRad: MathF.PI / 2.0f,
                PrimaryPieceKey: "WallBand_Straight",
                AccentPieceKey: "Enemy_EyeDrone"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.RefineryEnchantQuarter,
                "Heavy Ore Smelter & Rig Overclock Forge",
                CenterPosition: new Vector3(-38.0f, 0.0f, 0.0f),
                HalfExtents: new Vector3(8.0f, 3.0f, 12.0f),
                FacingYawRad: -MathF.PI / 2.0f,
                PrimaryPieceKey: "Column_Pipes",
                AccentPieceKey: "Prop_Vent_Big"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.SquadronHall,
                "Raider Clan Assembly Barracks",
                CenterPosition: new Vector3(0.0f, 0.0f, 28.0f),
                HalfExtents: new Vector3(10.0f, 3.0f, 6.0f),
                FacingYawRad: MathF.PI,
                PrimaryPieceKey: "Prop_Shelves_WideTall",
                AccentPieceKey: "Prop_Barrel1"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.AirspaceObservationDeck,
                "Canyon Rim Armored Blast Slit",
                CenterPosition: new Vector3(0.0f, 4.0f, -48.0f),
                HalfExtents: new Vector3(14.0f, 3.0f, 6.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Door_Frame_SquareTall",
                AccentPieceKey: "Prop_Light_Wide")
        });

    /// <summary>Freeport Citadel Merchant/Hangar Hoverway Hub (Spec lookup: Citadel_Environment, Citadel_NeonArch, Citadel_Elevator).</summary>
    public static readonly HubConcourseLayoutBlueprint FreeportCitadel = new(
        SpaceportHubId.FreeportCitadel,
        hubZoneId: 300,
        concourseTitle: "Freeport Citadel — Orbital Tether Sanctuary & Grand Promenade",
        conceptArtReferences: "Citadel_Environment, Citadel_NeonArch, Citadel_Elevator, Citadel_TetherCable",
        faction: ZoneFaction.Neutral,
        primaryHexColor: 0x00_E676,
        accentHexColor: 0x10_B981,
        concourseHalfExtents: new Vector3(60.0f, 18.0f, 60.0f),
        districts: new[]
        {
            new HubDistrictPlacement(
                HubConcourseDistrictKind.DrydockLandingBay,
                "Sanctuary Sovereign Berthing Ring",
                CenterPosition: new Vector3(0.0f, 1.0f, 0.0f),
                HalfExtents: new Vector3(10.0f, 3.0f, 10.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Platform_Window_Wide",
                AccentPieceKey: "Prop_Light_Corner"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.CommandDeckPromenade,
                "Emerald Neon Arch Upper Promenade",
                CenterPosition: new Vector3(0.0f, 6.0f, -18.0f),
                HalfExtents: new Vector3(10.0f, 1.5f, 4.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Platform_Stairs_4",
                AccentPieceKey: "ShortWall_AccentStrip_Straight"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.MerchantRow,
                "Freeport Inter-Faction Exchange Concourse",
                CenterPosition: new Vector3(16.0f, 0.0f, 0.0f),
                HalfExtents: new Vector3(4.0f, 3.0f, 14.0f),
                FacingYawRad: -MathF.PI / 2.0f,
                PrimaryPieceKey: "Prop_Desk_Medium",
                AccentPieceKey: "Prop_Computer"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.WarRoomRotunda,
                "Treaty Concordat Diplomatic Rotunda",
                CenterPosition: new Vector3(0.0f, 0.0f, -28.0f),
                HalfExtents: new Vector3(8.0f, 3.0f, 5.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Column_Round",
                AccentPieceKey: "Prop_AccessPoint"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.FiringRangeGallery,
                "Holo-Simulation Target Pavilion",
                CenterPosition: new Vector3(38.0f, 0.0f, 0.0f),
                HalfExtents: new Vector3(8.0f, 3.0f, 12.0f),
                FacingYawRad: MathF.PI / 2.0f,
                PrimaryPieceKey: "WallWindow_Straight",
                AccentPieceKey: "Enemy_EyeDrone"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.RefineryEnchantQuarter,
                "Precision Synthesis & Calibration Atrium",
                CenterPosition: new Vector3(-38.0f, 0.0f, 0.0f),
                HalfExtents: new Vector3(8.0f, 3.0f, 12.0f),
                FacingYawRad: -MathF.PI / 2.0f,
                PrimaryPieceKey: "Column_Astra",
                AccentPieceKey: "Prop_Desk_L"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.SquadronHall,
                "Freeport Mercenary & Guild Lounge",
                CenterPosition: new Vector3(0.0f, 0.0f, 28.0f),
                HalfExtents: new Vector3(10.0f, 3.0f, 6.0f),
                FacingYawRad: MathF.PI,
                PrimaryPieceKey: "Prop_Chair",
                AccentPieceKey: "Prop_Desk_Medium"),
            new HubDistrictPlacement(
                HubConcourseDistrictKind.AirspaceObservationDeck,
                "Orbital Elevator Tether Vista Deck",
                CenterPosition: new Vector3(0.0f, 4.0f, -48.0f),
                HalfExtents: new Vector3(14.0f, 3.0f, 6.0f),
                FacingYawRad: 0.0f,
                PrimaryPieceKey: "Platform_Window_Wide",
                AccentPieceKey: "Column_Large_Straight")
        });

    /// <summary>
    /// Like the profile table, this relies on textual initializer order. Placed above the three
    /// blueprint fields, it would capture three null references, because those reference-type
    /// fields would not yet be assigned. Here the array holds the same instances as the public
    /// fields, not copies.
    /// </summary>
    private static readonly HubConcourseLayoutBlueprint[] BlueprintTable = { AeroBaseApex, RustworksFoundry, FreeportCitadel };

    /// <summary>Global cross-hub read-only concourse registry lookup baseline.</summary>
    public static ReadOnlySpan<HubConcourseLayoutBlueprint> AllBlueprints => BlueprintTable;

    /// <summary>Safely retrieves the deterministic concourse blueprint matching a spec-anchored hub identity.</summary>
    public static bool TryGetBlueprint(SpaceportHubId hubId, out HubConcourseLayoutBlueprint blueprint)
    {
        // The search is linear and first match wins, in the order AeroBaseApex, RustworksFoundry,
        // FreeportCitadel.
        for (int i = 0; i < BlueprintTable.Length; i++)
        {
            // Matches on the HubId stored by the constructor; the blueprint's other fields play no
            // part in the match.
            if (BlueprintTable[i].HubId == hubId)
            {
                // Hands out the shared instance itself, so every caller that looks up the same hub
                // receives the same object.
                blueprint = BlueprintTable[i];
                return true;
            }
        }

        // The null-forgiving operator only silences the nullable warning; on a miss, blueprint
        // really is null. Callers must test the return value before dereferencing it, or they will
        // hit a NullReferenceException.
        blueprint = null!;
        return false;
    }

    /// <summary>Safely retrieves the matching concourse blueprint by zone id.</summary>
    public static bool TryGetBlueprintByHubZone(uint hubZoneId, out HubConcourseLayoutBlueprint blueprint)
    {
        // Same ordered, first-match scan as TryGetBlueprint, keyed on the numeric zone id instead
        // of the hub enum.
        for (int i = 0; i < BlueprintTable.Length; i++)
        {
            // Equality on the uint zone id only. For example, 200 finds RustworksFoundry, while 0,
            // 150 or 301 finds nothing, because there is no range or nearest-match logic.
            if (BlueprintTable[i].HubZoneId == hubZoneId)
            {
                // Returns the same shared instance that TryGetBlueprint would return for that hub,
                // so both lookups agree whenever the ids line up.
                blueprint = BlueprintTable[i];
                return true;
            }
        }

        // A miss again leaves the out value null despite the non-nullable type, so the bool result
        // is the only reliable signal.
        blueprint = null!;
        return false;
    }
}
