using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Zones;

public static class UniverseZoneCatalog
{
    /// <summary>
    /// Builds the registry with the sandbox zone at index 0, followed by the Directorate, Syndicate
    /// and frontier zones in that order.
    /// </summary>
    public static ZoneRegistry CreateUniverseRegistry() => new ZoneRegistry(BuildUniverseZones());

    private static ZoneDefinition[] BuildUniverseZones()
    {
        ZoneDefinition[] directorateZones = DirectorateZoneCatalog.GetAllZones();
        ZoneDefinition[] syndicateZones = SyndicateZoneCatalog.GetAllZones();
        ZoneDefinition[] frontierZones = FrontierZoneCatalog.GetAllZones();

        ZoneDefinition[] allZones = new ZoneDefinition[1 + directorateZones.Length + syndicateZones.Length + frontierZones.Length];
        
        allZones[0] = OryxCradleCombatSandbox;

        directorateZones.CopyTo(allZones, 1);
        syndicateZones.CopyTo(allZones, 1 + directorateZones.Length);
        frontierZones.CopyTo(allZones, 1 + directorateZones.Length + syndicateZones.Length);

        return allZones;
    }

    /// <summary>
    /// Gate 1 leads one way into gate 1001 in AeroBase Apex, but gate 1001 targets zone 11 rather
    /// than returning here.
    /// </summary>
    public static readonly ZoneDefinition OryxCradleCombatSandbox = new ZoneDefinition(
        0,
        "Oryx Cradle Proving Grounds",
        new AirspaceBounds(new Vector3(-3000f, -50f, -6000f), new Vector3(3000f, 2000f, 6000f), 250.0f),
        ZoneFaction.BeltaZaDirectorate,
        ZoneBiome.TemperateRunway,
        new WarpGateDefinition[]
        {
            new WarpGateDefinition(1, "Warp Corridor Apex", 0, 10, 1001, new Vector3(0f, 150f, 3500f), Quaternion.Identity, 40f, 1.047f, 45f, 1.5f, 5f, 120f, 0.35f)
        }
    );

    /// <summary>
    /// The zones of the universe registry in registry order, sandbox first, as offered by the
    /// quick-warp menus. Declared after OryxCradleCombatSandbox because static fields initialise in
    /// declaration order and the list includes the sandbox.
    /// </summary>
    public static readonly IReadOnlyList<ZoneDefinition> QuickWarpZones = Array.AsReadOnly(BuildUniverseZones());
}
