namespace BeltaZa.PeldaTor.Core.Zones;

using System;
using System.Numerics;

/// <summary>
/// Static catalog for the three structural Central Space Hubs.
/// </summary>
public static class SpaceportHubZoneCatalog {
    /// <summary>
    /// One instance is shared by all three hub zones, so changing it resizes every hub at once. Y
    /// runs from -10 to 100, and the 20-unit transition band is a tenth of the 200-unit half-width.
    /// </summary>
    private static readonly AirspaceBounds ConcourseBounds = new AirspaceBounds(
        Min: new Vector3(-200f, -10f, -200f), // Anchored below ground plane
        Max: new Vector3(200f, 100f, 200f),
        WarningMarginMeters: 20f
    );

    /// <summary>
    /// Fixed hub-shell zone for AeroBase Apex Citadel.
    /// </summary>
    public static readonly ZoneDefinition AeroBaseApexHub = new ZoneDefinition(
        ZoneId: 100u,
        ZoneName: "AeroBase Apex City Hub",
        Bounds: ConcourseBounds,
        FactionTerritory: ZoneFaction.BeltaZaDirectorate,
        Biome: ZoneBiome.SpaceportHub,
        WarpGates: Array.Empty<WarpGateDefinition>(),
        PvpCorporationName: "[HUB] APEX",
        PrototypeOwnerIndex: -1 // Hubs are unowned (-1)
    );

    /// <summary>
    /// Fixed hub-shell zone for Rustworks Foundry Scrap-Belt.
    /// </summary>
    public static readonly ZoneDefinition RustworksFoundryHub = new ZoneDefinition(
        ZoneId: 200u,
        ZoneName: "Rustworks Foundry City Hub",
        Bounds: ConcourseBounds,
        FactionTerritory: ZoneFaction.SovereignSyndicate,
        Biome: ZoneBiome.SpaceportHub,
        WarpGates: Array.Empty<WarpGateDefinition>(),
        PvpCorporationName: "[HUB] RUST",
        PrototypeOwnerIndex: -1
    );

    /// <summary>
    /// Fixed hub-shell zone for Freeport Citadel neutral exchange hub.
    /// </summary>
    public static readonly ZoneDefinition FreeportCitadelHub = new ZoneDefinition(
        ZoneId: 300u,
        ZoneName: "Freeport Citadel City Hub",
        Bounds: ConcourseBounds,
        FactionTerritory: ZoneFaction.Neutral,
        Biome: ZoneBiome.SpaceportHub,
        WarpGates: Array.Empty<WarpGateDefinition>(),
        PvpCorporationName: "[HUB] FREE",
        PrototypeOwnerIndex: -1
    );

    /// <summary>
    /// Built once and returned as is by GetAllZones, so every caller gets the same array and a
    /// write through it changes what later callers see.
    /// </summary>
    private static readonly ZoneDefinition[] AllHubZones = new[]
    {
        AeroBaseApexHub,
        RustworksFoundryHub,
        FreeportCitadelHub
    };

    /// <summary>
    /// Retrieves all fixed structural hub zones.
    /// </summary>
    public static ZoneDefinition[] GetAllZones() => AllHubZones;
}
