/*
 * Holds fixed floorplan data for three spaceport concourses, keyed by SpaceportHubId: one bounds
 * record, one walkway-surface array and one vendor-anchor array per hub, all built once in static
 * readonly fields. The three getters use the same guarded switch, so any id other than
 * RustworksFoundry or FreeportCitadel gets the AeroBase data instead of throwing. Surfaces and
 * stalls come back as ReadOnlySpan views over the shared arrays, so callers cannot replace
 * elements through them. Contains lets callers test whether a world point lies inside a hub's
 * concourse.
 */
namespace BeltaZa.PeldaTor.Core.World.Spaceports;

using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Defines the physical map dimensions of a hub concourse.
/// </summary>
public readonly record struct SpaceportConcourseBounds(
    SpaceportHubId HubId,
    Vector3 Center,
    Vector3 HalfExtents,
    float MinWalkableY,
    float MaxWalkableY
)
{
    /// <summary>
    /// Checks whether the specified world-space coordinates reside within this concourse section.
    /// </summary>
    public bool Contains(in Vector3 point)
    {
        // X and Z are checked against Center plus or minus HalfExtents, but Y is checked against
        // the absolute MinWalkableY and MaxWalkableY, so Center.Y and HalfExtents.Y play no part.
        // Every edge is inclusive. For the AeroBase bounds, (60, 10, -60) is inside, while (60.1,
        // 5, 0) and (0, 10.5, 0) are outside, even though HalfExtents.Y is 16.
        return MathF.Abs(point.X - Center.X) <= HalfExtents.X &&
               point.Y >= MinWalkableY && point.Y <= MaxWalkableY &&
               MathF.Abs(point.Z - Center.Z) <= HalfExtents.Z;
    }
}

/// <summary>
/// Specialized structural surface descriptor for walkable platforms and stairways.
/// </summary>
public readonly record struct StaticWalkwaySurface(
    string SurfaceId,
    WalkwaySurfaceType SurfaceType,
    Vector3 Position,
    Vector3 HalfExtents,
    float InclinationDegrees = 0f,
    float SurfaceFriction = 0.85f
);

/// <summary>
/// Geometric catalog describing the floorplans and structural nav surfaces for the 3 named spaceport concourses.
/// </summary>
public static class SpaceportFloorplanCatalog
{
    /// <summary>
    /// Covers X and Z from -60 to 60 with walkable height 0 to 10. The getters also return this
    /// record for any hub id they do not match.
    /// </summary>
    private static readonly SpaceportConcourseBounds AeroBaseBounds = new SpaceportConcourseBounds(
        HubId: SpaceportHubId.AeroBaseApex,
        Center: Vector3.Zero,
        HalfExtents: new Vector3(60f, 16f, 60f),
        MinWalkableY: 0f,
        MaxWalkableY: 10f
    );

    /// <summary>
    /// Covers X and Z from -70 to 70 with walkable height 0 to 12. The floor layout below it stays
    /// within these limits.
    /// </summary>
    private static readonly SpaceportConcourseBounds RustworksBounds = new SpaceportConcourseBounds(
        HubId: SpaceportHubId.RustworksFoundry,
        Center: Vector3.Zero,
        HalfExtents: new Vector3(70f, 20f, 70f),
        MinWalkableY: 0f,
        MaxWalkableY: 12f
    );

    /// <summary>
    /// Covers X and Z from -80 to 80 with walkable height 0 to 15. The plaza catwalk at height 8
    /// falls inside that range.
    /// </summary>
    private static readonly SpaceportConcourseBounds FreeportBounds = new SpaceportConcourseBounds(
        HubId: SpaceportHubId.FreeportCitadel,
        Center: Vector3.Zero,
        HalfExtents: new Vector3(80f, 25f, 80f),
        MinWalkableY: 0f,
        MaxWalkableY: 15f
    );

    /// <summary>
    /// Position is each box's center and HalfExtents is its half size. The main deck therefore
    /// spans -60 to 60 in X and Z, matching the concourse bounds. The landing pad spans Y 0 to 1 on
    /// top of it, and the catwalks span Y 5.5 to 6.5. Each stairwell, centered at Y 3 with half
    /// height 3, runs from 0 to 6 and so reaches the catwalk level. No entry overrides
    /// SurfaceFriction, so all use 0.85.
    /// </summary>
    private static readonly StaticWalkwaySurface[] AeroBaseSurfaces = new[]
    {
        new StaticWalkwaySurface("AeroBase_MainHangarDeck", WalkwaySurfaceType.FlatDeck, new Vector3(0, 0, 0), new Vector3(60f, 0.5f, 60f)),
        new StaticWalkwaySurface("AeroBase_LandingPad", WalkwaySurfaceType.LandingPad, new Vector3(0, 0.5f, 0), new Vector3(12f, 0.5f, 12f)),
        new StaticWalkwaySurface("AeroBase_CatwalkWest", WalkwaySurfaceType.ElevatedCatwalk, new Vector3(-24f, 6f, 0), new Vector3(6f, 0.5f, 40f)),
        new StaticWalkwaySurface("AeroBase_CatwalkEast", WalkwaySurfaceType.ElevatedCatwalk, new Vector3(24f, 6f, 0), new Vector3(6f, 0.5f, 40f)),
        new StaticWalkwaySurface("AeroBase_StairwellWest", WalkwaySurfaceType.StairwellRamp, new Vector3(-18f, 3f, -10f), new Vector3(4f, 3f, 6f), InclinationDegrees: 30f),
        new StaticWalkwaySurface("AeroBase_StairwellEast", WalkwaySurfaceType.StairwellRamp, new Vector3(18f, 3f, -10f), new Vector3(4f, 3f, 6f), InclinationDegrees: 30f),
        new StaticWalkwaySurface("AeroBase_AdmiraltyBridge", WalkwaySurfaceType.ElevatedCatwalk, new Vector3(0, 6f, -30f), new Vector3(16f, 0.5f, 8f))
    };

    /// <summary>
    /// The gantries sit at Y 7. The stairwells, centered at 3.5 with half height 3.5, span 0 to 7,
    /// which joins the smelting floor to gantry height. GantryNorth covers Z -38 to -26 and X -30
    /// to 30.
    /// </summary>
    private static readonly StaticWalkwaySurface[] RustworksSurfaces = new[]
    {
        new StaticWalkwaySurface("Rustworks_SmeltingFloor", WalkwaySurfaceType.FlatDeck, new Vector3(0, 0, 0), new Vector3(70f, 0.5f, 70f)),
        new StaticWalkwaySurface("Rustworks_LandingPad", WalkwaySurfaceType.LandingPad, new Vector3(0, 0.5f, 0), new Vector3(14f, 0.5f, 14f)),
        new StaticWalkwaySurface("Rustworks_GantryNorth", WalkwaySurfaceType.ElevatedCatwalk, new Vector3(0, 7f, -32f), new Vector3(30f, 0.5f, 6f)),
        new StaticWalkwaySurface("Rustworks_GantrySouth", WalkwaySurfaceType.ElevatedCatwalk, new Vector3(0, 7f, 32f), new Vector3(30f, 0.5f, 6f)),
        new StaticWalkwaySurface("Rustworks_StairwellNorth", WalkwaySurfaceType.StairwellRamp, new Vector3(-12f, 3.5f, -22f), new Vector3(4f, 3.5f, 7f), InclinationDegrees: 30f),
        new StaticWalkwaySurface("Rustworks_StairwellSouth", WalkwaySurfaceType.StairwellRamp, new Vector3(12f, 3.5f, 22f), new Vector3(4f, 3.5f, 7f), InclinationDegrees: 30f)
    };

    /// <summary>
    /// The plaza catwalk at Y 8 spans -45 to 45 in X and Z. Both stairwells run from Y 0 to 8 and
    /// lie at Z -24 and 24 along the central X axis.
    /// </summary>
    private static readonly StaticWalkwaySurface[] FreeportSurfaces = new[]
    {
        new StaticWalkwaySurface("Freeport_PromenadeFloor", WalkwaySurfaceType.FlatDeck, new Vector3(0, 0, 0), new Vector3(80f, 0.5f, 80f)),
        new StaticWalkwaySurface("Freeport_LandingPad", WalkwaySurfaceType.LandingPad, new Vector3(0, 0.5f, 0), new Vector3(16f, 0.5f, 16f)),
        new StaticWalkwaySurface("Freeport_CircularPlazaCatwalk", WalkwaySurfaceType.ElevatedCatwalk, new Vector3(0, 8f, 0), new Vector3(45f, 0.5f, 45f)),
        new StaticWalkwaySurface("Freeport_StairwellNorth", WalkwaySurfaceType.StairwellRamp, new Vector3(0, 4f, -24f), new Vector3(6f, 4f, 8f), InclinationDegrees: 30f),
        new StaticWalkwaySurface("Freeport_StairwellSouth", WalkwaySurfaceType.StairwellRamp, new Vector3(0, 4f, 24f), new Vector3(6f, 4f, 8f), InclinationDegrees: 30f)
    };

    /// <summary>
    /// Stalls on the +X side use yaw -π/2 and stalls on the -X side use +π/2, so the two rows are
    /// mirror images. The liaison at (0, 6, -32) sits within the AdmiraltyBridge box, which spans X
    /// -16 to 16 and Z -38 to -22 at height 6. Every anchor in these tables uses a 3.5 m
    /// interaction radius.
    /// </summary>
    private static readonly VendorStallAnchor[] AeroBaseStalls = new[]
    {
        new VendorStallAnchor("Apex_Quartermaster_Armorer", VendorStallRole.StandardArmorer, new Vector3(16f, 0f, -12f), FacingYawRad: -MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Apex_Quartermaster_Missiles", VendorStallRole.AdvancedMissileDealer, new Vector3(16f, 0f, -4f), FacingYawRad: -MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Apex_Quartermaster_Chassis", VendorStallRole.FrameChassisEngineer, new Vector3(16f, 0f, 4f), FacingYawRad: -MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Apex_Quartermaster_Cards", VendorStallRole.CardFusionLab, new Vector3(16f, 0f, 12f), FacingYawRad: -MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Apex_Quartermaster_Refinery", VendorStallRole.OreRefinery, new Vector3(-24f, 0f, -6f), FacingYawRad: MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Apex_Quartermaster_Supply", VendorStallRole.SupplyDepot, new Vector3(-24f, 0f, 6f), FacingYawRad: MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Apex_Admiralty_Liaison", VendorStallRole.FactionWarLiaison, new Vector3(0f, 6f, -32f), FacingYawRad: 0f, InteractionRadiusMeters: 3.5f)
    };

    /// <summary>
    /// The stall rows mirror each other at X ±20 with Z at -8, 0 and 8, using the same yaw rule as
    /// AeroBase. The stall named Smuggler has the ConsignmentBroker role. The liaison at (0, 7,
    /// -32) lies at the center of GantryNorth, at gantry height.
    /// </summary>
    private static readonly VendorStallAnchor[] RustworksStalls = new[]
    {
        new VendorStallAnchor("Rustworks_Bazaar_Armorer", VendorStallRole.StandardArmorer, new Vector3(20f, 0f, -8f), FacingYawRad: -MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Rustworks_Bazaar_Missiles", VendorStallRole.AdvancedMissileDealer, new Vector3(20f, 0f, 0f), FacingYawRad: -MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Rustworks_Bazaar_Chassis", VendorStallRole.FrameChassisEngineer, new Vector3(20f, 0f, 8f), FacingYawRad: -MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Rustworks_Bazaar_Smuggler", VendorStallRole.ConsignmentBroker, new Vector3(-20f, 0f, -8f), FacingYawRad: MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Rustworks_Bazaar_Refinery", VendorStallRole.OreRefinery, new Vector3(-20f, 0f, 0f), FacingYawRad: MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Rustworks_Bazaar_Cards", VendorStallRole.CardFusionLab, new Vector3(-20f, 0f, 8f), FacingYawRad: MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Rustworks_Overlook_Liaison", VendorStallRole.FactionWarLiaison, new Vector3(0f, 7f, -32f), FacingYawRad: 0f, InteractionRadiusMeters: 3.5f)
    };

    /// <summary>
    /// The stall rows sit at X ±28 with Z at -10, 0 and 10. The BankVaultKeeper role appears only
    /// in this table. The liaison at (0, 8, -20) lies inside the plaza catwalk box at its height of
    /// 8.
    /// </summary>
    private static readonly VendorStallAnchor[] FreeportStalls = new[]
    {
        new VendorStallAnchor("Freeport_Exchange_Armorer", VendorStallRole.StandardArmorer, new Vector3(28f, 0f, -10f), FacingYawRad: -MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Freeport_Exchange_Missiles", VendorStallRole.AdvancedMissileDealer, new Vector3(28f, 0f, 0f), FacingYawRad: -MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Freeport_Exchange_Chassis", VendorStallRole.FrameChassisEngineer, new Vector3(28f, 0f, 10f), FacingYawRad: -MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Freeport_Exchange_Broker", VendorStallRole.ConsignmentBroker, new Vector3(-28f, 0f, -10f), FacingYawRad: MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Freeport_Exchange_BankVault", VendorStallRole.BankVaultKeeper, new Vector3(-28f, 0f, 0f), FacingYawRad: MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Freeport_Exchange_Cards", VendorStallRole.CardFusionLab, new Vector3(-28f, 0f, 10f), FacingYawRad: MathF.PI / 2, InteractionRadiusMeters: 3.5f),
        new VendorStallAnchor("Freeport_Citadel_Liaison", VendorStallRole.FactionWarLiaison, new Vector3(0f, 8f, -20f), FacingYawRad: 0f, InteractionRadiusMeters: 3.5f)
    };

    /// <summary>
    /// Retrieves physical dimension bounds for the specified spaceport hub.
    /// </summary>
    public static SpaceportConcourseBounds GetBounds(SpaceportHubId hubId) => hubId switch
    {
        _ when hubId == SpaceportHubId.RustworksFoundry => RustworksBounds,
        _ when hubId == SpaceportHubId.FreeportCitadel => FreeportBounds,
        _ => AeroBaseBounds
    };

    /// <summary>
    /// Retrieves walkway nav surfaces for the specified spaceport hub.
    /// </summary>
    public static ReadOnlySpan<StaticWalkwaySurface> GetWalkwaySurfaces(SpaceportHubId hubId) => hubId switch
    {
        _ when hubId == SpaceportHubId.RustworksFoundry => RustworksSurfaces,
        _ when hubId == SpaceportHubId.FreeportCitadel => FreeportSurfaces,
        _ => AeroBaseSurfaces
    };

    /// <summary>
    /// Retrieves deterministic vendor anchors for the specified spaceport hub.
    /// </summary>
    public static ReadOnlySpan<VendorStallAnchor> GetVendorStalls(SpaceportHubId hubId) => hubId switch
    {
        _ when hubId == SpaceportHubId.RustworksFoundry => RustworksStalls,
        _ when hubId == SpaceportHubId.FreeportCitadel => FreeportStalls,
        _ => AeroBaseStalls
    };
}
