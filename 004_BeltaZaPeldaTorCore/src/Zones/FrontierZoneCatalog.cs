/*
 * Defines the one contested zone that joins the other two catalogs. Its gate 5010 pairs with gate
 * 1250 in zone 12, and its gate 5020 pairs with gate 2250 in zone 22.
 */
using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Zones;

public static class FrontierZoneCatalog
{
    /// <summary>
    /// Each call builds a new one-element array that holds the shared static zone.
    /// </summary>
    public static ZoneDefinition[] GetAllZones() =>
    [
        Sector42FrontierReactor
    ];

    public static readonly ZoneDefinition Sector42FrontierReactor = new ZoneDefinition(
        50,
        "Sector 42 Frontier Reactor",
        new AirspaceBounds(new Vector3(-5000f, -100f, -6000f), new Vector3(5000f, 2800f, 6000f), 350.0f),
        ZoneFaction.Contested,
        ZoneBiome.BedrockCanyon,
        new WarpGateDefinition[]
        {
            new WarpGateDefinition(5010, "Directorate Corridor Citadel", 50, 12, 1250, new Vector3(0f, 300f, -4500f), Quaternion.Identity, 50f, 1.047f, 50f, 1.5f, 5f, 120f, 0.35f),
            new WarpGateDefinition(5020, "Syndicate Corridor Scrapbelt", 50, 22, 2250, new Vector3(0f, 300f, 4500f), Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathF.PI), 50f, 1.047f, 50f, 1.5f, 5f, 120f, 0.35f)
        }
    );
}
