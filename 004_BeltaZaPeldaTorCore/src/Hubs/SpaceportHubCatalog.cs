/*
 * Defines the three spaceport hubs as fixed definitions and keeps them in one array. That array
 * backs a read-only span view and three lookups: by hub id, by flight zone id and by hub zone id.
 * Each lookup scans the array in order and returns the first match, or false with a null out
 * value. TryGetHubByZone chains the flight-zone and hub-zone lookups, so one id can be resolved
 * from either numbering.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Authoritative catalog defining all playable spaceport hubs and their coordinates.
/// </summary>
public static class SpaceportHubCatalog
{
    /// <summary>AeroBase Apex Naval Station — BeltaZa Directorate Capital Carrier (Zone 10).</summary>
    public static readonly SpaceportHubDefinition AeroBaseApex = new(
        HubId: SpaceportHubId.AeroBaseApex,
        HubName: "AeroBase Apex Naval Station",
        Faction: ZoneFaction.BeltaZaDirectorate,
        FlightZoneId: 10,
        HubZoneId: 100,
        ApproachPoint: new Vector3(0, 60, -600),
        LandingPadPoint: new Vector3(0, 1, 0),
        PilotDisembarkPoint: new Vector3(6.0f, 0.5f, 0.0f),
        LaunchExitPoint: new Vector3(0, 80, 0),
        CaptureRadiusMeters: 75f,
        LaunchSpeedMps: 160f,
        TacticalDescription: "Primary naval carrier station and headquarters of the BeltaZa Directorate 1st Fleet.");

    /// <summary>Rustworks Foundry Frontier Outpost — Frontier Syndicate Fortified Base (Zone 20).</summary>
    public static readonly SpaceportHubDefinition RustworksFoundry = new(
        HubId: SpaceportHubId.RustworksFoundry,
        HubName: "Rustworks Foundry Frontier Outpost",
        Faction: ZoneFaction.SovereignSyndicate,
        FlightZoneId: 20,
        HubZoneId: 200,
        ApproachPoint: new Vector3(0, 70, -600),
        LandingPadPoint: new Vector3(0, 1, 0),
        PilotDisembarkPoint: new Vector3(6.0f, 0.5f, 0.0f),
        LaunchExitPoint: new Vector3(0, 90, 0),
        CaptureRadiusMeters: 75f,
        LaunchSpeedMps: 150f,
        TacticalDescription: "Fortified smelting station and insurgent black-market trading post of the Frontier Syndicate.");

    /// <summary>Freeport Citadel Neutral Sanctuary — Neutral Trade Hub (Zone 30).</summary>
    public static readonly SpaceportHubDefinition FreeportCitadel = new(
        HubId: SpaceportHubId.FreeportCitadel,
        HubName: "Freeport Citadel Neutral Sanctuary",
        Faction: ZoneFaction.Neutral,
        FlightZoneId: 30,
        HubZoneId: 300,
        ApproachPoint: new Vector3(0, 80, -600),
        LandingPadPoint: new Vector3(0, 1, 0),
        PilotDisembarkPoint: new Vector3(6.0f, 0.5f, 0.0f),
        LaunchExitPoint: new Vector3(0, 100, 0),
        CaptureRadiusMeters: 85f,
        LaunchSpeedMps: 170f,
        TacticalDescription: "Demilitarized orbital citadel governed under planetary peace accords; sanctuary for all pilots.");

    /// <summary>
    /// Static initializers run in textual order, so this array must stay declared after the three
    /// hub fields or it would capture nulls. Its element order is also the search order, so the
    /// earliest entry wins when a key is duplicated.
    /// </summary>
    private static readonly SpaceportHubDefinition[] AllHubs =
    [
        AeroBaseApex,
        RustworksFoundry,
        FreeportCitadel
    ];

    /// <summary>
    /// Wraps the array without copying it; callers can read and index entries but cannot replace
    /// them through the span.
    /// </summary>
    public static ReadOnlySpan<SpaceportHubDefinition> Hubs => AllHubs;

    /// <summary>
    /// Compares SpaceportHubId values with record-struct equality, which here means equal Value.
    /// </summary>
    public static bool TryGetHub(SpaceportHubId hubId, out SpaceportHubDefinition hub)
    {
        for (var i = 0; i < AllHubs.Length; i++)
        {
            if (AllHubs[i].HubId == hubId)
            {
                hub = AllHubs[i];
                return true;
            }
        }

        // On a miss the out value is null despite the non-nullable type, so callers must test the
        // return value before using hub.
        hub = null!;
        return false;
    }

    public static bool TryGetHubByFlightZone(uint flightZoneId, out SpaceportHubDefinition hub)
    {
        for (var i = 0; i < AllHubs.Length; i++)
        {
            if (AllHubs[i].FlightZoneId == flightZoneId)
            {
                hub = AllHubs[i];
                return true;
            }
        }

        hub = null!;
        return false;
    }

    /// <summary>
    /// Matches the disembark zone numbering; for example, 300 finds Freeport Citadel, whereas
    /// TryGetHubByFlightZone would need 30.
    /// </summary>
    public static bool TryGetHubByHubZone(uint hubZoneId, out SpaceportHubDefinition hub)
    {
        for (var i = 0; i < AllHubs.Length; i++)
        {
            if (AllHubs[i].HubZoneId == hubZoneId)
            {
                hub = AllHubs[i];
                return true;
            }
        }

        hub = null!;
        return false;
    }

    /// <summary>
    /// The flight zone is tried first, and the hub zone only if that fails. For example, 20
    /// resolves to Rustworks Foundry through its flight zone, 200 resolves to it through its hub
    /// zone, and 0 matches neither, so the method returns false.
    /// </summary>
    public static bool TryGetHubByZone(uint zoneId, out SpaceportHubDefinition hub)
    {
        return TryGetHubByFlightZone(zoneId, out hub) || TryGetHubByHubZone(zoneId, out hub);
    }
}
