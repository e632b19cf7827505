namespace BeltaZa.PeldaTor.Core.Zones;

using System;
using System.Numerics;

/// <summary>
/// Static catalog defining the Friendly Frontier Zone (Freeport), its bounding airspace, and its sector gates.
/// </summary>
public static class FreeportZoneCatalog
{
    /// <summary>
    /// Index 30: Freeport Citadel.
    /// </summary>
    public static readonly ZoneDefinition FreeportCitadel = new ZoneDefinition(
        ZoneId: 30u,
        ZoneName: "Freeport Citadel",
        Bounds: new AirspaceBounds(
            Min: new Vector3(-4500f, 0f, -4500f), // Y starts at the ground surface
            Max: new Vector3(4500f, 3000f, 4500f),
            WarningMarginMeters: 300f
        ),
        FactionTerritory: ZoneFaction.Neutral,
        Biome: ZoneBiome.OrbitalStation,
        WarpGates: new WarpGateDefinition[]
        {
            // Sector 12.
            new WarpGateDefinition(3010u, "Warp Corridor Citadel Spires", 30u, 12u, 1230u, new Vector3(-3500f, 250f, 0f), Quaternion.Identity, 65f, 1.047f, 45f, 1.5f, 5f, 120f, 0.35f),
            // Sector 22.
            new WarpGateDefinition(3020u, "Warp Corridor Scrapbelt", 30u, 22u, 2230u, new Vector3(3500f, 250f, 0f), Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathF.PI), 65f, 1.047f, 45f, 1.5f, 5f, 120f, 0.35f),
            // Sector 50.
            new WarpGateDefinition(3050u, "Warp Corridor Frontier (Sector 42)", 30u, 50u, 5030u, new Vector3(0f, 400f, 3800f), Quaternion.Identity, 65f, 1.047f, 50f, 1.5f, 5f, 120f, 0.35f)
        },
        "[8] FREEPORT",
        PrototypeOwnerIndex: 8
    );

    /// <summary>
    /// Retrieves all defined zones intrinsic to Freeport.
    /// </summary>
    public static ZoneDefinition[] GetAllZones() => new ZoneDefinition[] { FreeportCitadel };
}
