/*
 * Defines three zones as static data and lists them in order. The gate entries pair up in both
 * directions: gate 1001 in zone 10 points to 1101 in zone 11, and 1101 points back. Gates 1102 and
 * 1201 pair in the same way. Gate 1250 leads out to zone 50, gate 5010, which is defined in
 * FrontierZoneCatalog.
 */
using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Zones;

public static class DirectorateZoneCatalog
{
    /// <summary>
    /// Each call builds a new array, so a caller can change it without touching the catalog. The
    /// entries are still the shared static definitions.
    /// </summary>
    public static ZoneDefinition[] GetAllZones() =>
    [
        AeroBaseApex,
        AzureMeridian,
        CitadelSpires
    ];

    /// <summary>
    /// The single gate sits 800 m inside the +Z face but only 150 m above the floor, which is
    /// inside the 250 m margin, so a craft at the gate evaluates as Warning with normal +Y.
    /// </summary>
    public static readonly ZoneDefinition AeroBaseApex = new ZoneDefinition(
        10,
        "AeroBase Apex",
        new AirspaceBounds(new Vector3(-3000f, 0f, -5000f), new Vector3(3000f, 2000f, 5000f), 250.0f),
        ZoneFaction.BeltaZaDirectorate,
        ZoneBiome.TemperateRunway,
        new WarpGateDefinition[]
        {
            new WarpGateDefinition(1001, "Warp Corridor Meridian", 10, 11, 1101, new Vector3(0f, 150f, 4200f), Quaternion.Identity, 40f, 1.047f, 45f, 1.5f, 5f, 120f, 0.35f)
        }
    );

    /// <summary>
    /// The -Z gate is rotated half a turn about Y, so it faces the opposite way from the +Z gate.
    /// </summary>
    public static readonly ZoneDefinition AzureMeridian = new ZoneDefinition(
        11,
        "Azure Meridian",
        new AirspaceBounds(new Vector3(-4000f, -50f, -6000f), new Vector3(4000f, 2500f, 6000f), 300.0f),
        ZoneFaction.BeltaZaDirectorate,
        ZoneBiome.BedrockCanyon,
        new WarpGateDefinition[]
        {
            new WarpGateDefinition(1101, "Warp Corridor Apex", 11, 10, 1001, new Vector3(0f, 200f, -5200f), Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathF.PI), 40f, 1.047f, 45f, 1.5f, 5f, 120f, 0.35f),
            new WarpGateDefinition(1102, "Warp Corridor Citadel", 11, 12, 1201, new Vector3(0f, 200f, 5200f), Quaternion.Identity, 40f, 1.047f, 45f, 1.5f, 5f, 120f, 0.35f)
        }
    );

    /// <summary>
    /// Gate 1250 links to zone 50, which is outside this catalog, and gate 5010 there points back
    /// to it.
    /// </summary>
    public static readonly ZoneDefinition CitadelSpires = new ZoneDefinition(
        12,
        "Citadel Spires",
        new AirspaceBounds(new Vector3(-4500f, 0f, -4500f), new Vector3(4500f, 3500f, 4500f), 350.0f),
        ZoneFaction.BeltaZaDirectorate,
        ZoneBiome.OrbitalStation,
        new WarpGateDefinition[]
        {
            new WarpGateDefinition(1201, "Warp Corridor Meridian", 12, 11, 1102, new Vector3(0f, 500f, -3800f), Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathF.PI), 45f, 1.047f, 45f, 1.5f, 5f, 120f, 0.35f),
            new WarpGateDefinition(1250, "Warp Corridor Frontier (Sector 42)", 12, 50, 5010, new Vector3(0f, 800f, 3800f), Quaternion.Identity, 50f, 1.047f, 50f, 1.5f, 5f, 120f, 0.35f)
        }
    );
}
