/*
 * Defines three zones chained from 20 to 21 to 22, with zone 22 also leading to frontier zone 50.
 * Each gate link points both ways: 2001 with 2101, 2102 with 2201, and 2250 with 5020 in
 * FrontierZoneCatalog.
 */
using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Zones;

public static class SyndicateZoneCatalog
{
    /// <summary>
    /// Each call builds a new array; the zones in it are the shared static definitions.
    /// </summary>
    public static ZoneDefinition[] GetAllZones() =>
    [
        RustworksFoundry,
        CrimsonGulch,
        ScrapbeltZero
    ];

    /// <summary>
    /// Gate 2001 sits at a height of 180, inside the 250 m margin above the floor at 0, so a craft
    /// waiting at the gate evaluates as Warning with normal +Y.
    /// </summary>
    public static readonly ZoneDefinition RustworksFoundry = new ZoneDefinition(
        20,
        "Rustworks Foundry",
        new AirspaceBounds(new Vector3(-3500f, 0f, -5000f), new Vector3(3500f, 2200f, 5000f), 250.0f),
        ZoneFaction.SovereignSyndicate,
        ZoneBiome.VolcanicFoundry,
        new WarpGateDefinition[]
        {
            new WarpGateDefinition(2001, "Warp Corridor Gulch", 20, 21, 2101, new Vector3(0f, 180f, 4200f), Quaternion.Identity, 40f, 1.047f, 45f, 1.5f, 5f, 120f, 0.35f)
        }
    );

    /// <summary>
    /// The floor is at -100. A craft at x 0, y -110, z 0 is 10 m below it, so Evaluate returns
    /// Violation with damping 0.95 and normal +Y.
    /// </summary>
    public static readonly ZoneDefinition CrimsonGulch = new ZoneDefinition(
        21,
        "Crimson Gulch",
        new AirspaceBounds(new Vector3(-4000f, -100f, -6000f), new Vector3(4000f, 2400f, 6000f), 300.0f),
        ZoneFaction.SovereignSyndicate,
        ZoneBiome.BedrockCanyon,
        new WarpGateDefinition[]
        {
            new WarpGateDefinition(2101, "Warp Corridor Foundry", 21, 20, 2001, new Vector3(0f, 200f, -5200f), Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathF.PI), 40f, 1.047f, 45f, 1.5f, 5f, 120f, 0.35f),
            new WarpGateDefinition(2102, "Warp Corridor Scrapbelt", 21, 22, 2201, new Vector3(0f, 200f, 5200f), Quaternion.Identity, 40f, 1.047f, 45f, 1.5f, 5f, 120f, 0.35f)
        }
    );

    /// <summary>
    /// The Y range runs from -2500 to 2500, so both gates at height 0 sit 2500 m from the floor and
    /// the ceiling. Their distance to the nearest Z face, 800 m, is well past the 400 m margin.
    /// </summary>
    public static readonly ZoneDefinition ScrapbeltZero = new ZoneDefinition(
        22,
        "Scrapbelt Zero",
        new AirspaceBounds(new Vector3(-5000f, -2500f, -5000f), new Vector3(5000f, 2500f, 5000f), 400.0f),
        ZoneFaction.SovereignSyndicate,
        ZoneBiome.AsteroidBelt,
        new WarpGateDefinition[]
        {
            new WarpGateDefinition(2201, "Warp Corridor Gulch", 22, 21, 2102, new Vector3(0f, 0f, -4200f), Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathF.PI), 45f, 1.047f, 45f, 1.5f, 5f, 120f, 0.35f),
            new WarpGateDefinition(2250, "Warp Corridor Frontier (Sector 42)", 22, 50, 5020, new Vector3(0f, 0f, 4200f), Quaternion.Identity, 50f, 1.047f, 50f, 1.5f, 5f, 120f, 0.35f)
        }
    );
}
