using System;
using Godot;
using BeltaZa.PeldaTor.Client.Nodes.Hubs.Prefabs;
using BeltaZa.PeldaTor.Core.Hubs;
using BeltaZa.PeldaTor.Core.World.Spaceports;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

public static class HubFloorplanArchitectureBuilder
{
    /// <summary>
    /// Builds the hub's raised walkways (catwalks and stairwells) and its two facing rows of
    /// vendor stalls from the spaceport floorplan catalog.
    /// </summary>
    public static void BuildFloorplanAndTraderRows(Node3D root, SpaceportHubId hubId, Color primaryColor, Color accentColor)
    {
        ArgumentNullException.ThrowIfNull(root);

        foreach (var surface in SpaceportFloorplanCatalog.GetWalkwaySurfaces(hubId))
        {
            switch (surface.SurfaceType)
            {
                case WalkwaySurfaceType.ElevatedCatwalk:
                    BuildCatwalkSection(root, in surface, primaryColor, accentColor);
                    break;
                case WalkwaySurfaceType.StairwellRamp:
                    BuildStairwellFlights(root, in surface, primaryColor, accentColor);
                    break;
                // The main deck and the landing pad are already laid by the concourse floor and
                // the drydock turntable.
            }
        }

        foreach (var anchor in SpaceportFloorplanCatalog.GetVendorStalls(hubId))
        {
            root.AddChild(ConcourseTraderStallNode.CreateStall(in anchor, primaryColor, accentColor));
        }
    }

    /// <summary>
    /// Stacks 3 m stairwell flights from the foot of the surface's box until they reach its top,
    /// climbing along +Z; a 6 m high surface gets two flights.
    /// </summary>
    private static void BuildStairwellFlights(Node3D root, in StaticWalkwaySurface surface, Color stairColor, Color railColor)
    {
        float height = surface.HalfExtents.Y * 2f;
        int flights = Math.Max(1, (int)MathF.Round(height / ConcourseStairwellRampNode.StairRiseMeters));
        var foot = new Vector3(surface.Position.X, surface.Position.Y - surface.HalfExtents.Y, surface.Position.Z - surface.HalfExtents.Z);

        for (int i = 0; i < flights; i++)
        {
            var flightPos = foot + new Vector3(0f, i * ConcourseStairwellRampNode.StairRiseMeters, i * ConcourseStairwellRampNode.StairRunMeters);
            var flight = ConcourseStairwellRampNode.CreateStairwell(flightPos, 0f, stairColor, railColor);
            flight.Name = $"Stairwell_{surface.SurfaceId}_{i}";
            root.AddChild(flight);
        }
    }

    private static void BuildCatwalkSection(Node3D root, in StaticWalkwaySurface surface, Color deckColor, Color railColor)
    {
        var pos = new Vector3(surface.Position.X, surface.Position.Y, surface.Position.Z);
        // HalfExtents are half sizes, so a half extent of 1.5 gives a 3 m box.
        var size = new Vector3(surface.HalfExtents.X * 2f, surface.HalfExtents.Y * 2f, surface.HalfExtents.Z * 2f);

        var holder = new Node3D { Position = pos, Name = "Catwalk_" + surface.SurfaceId };

        // 1. Metal deck surface collision & mesh
        var bodyDeck = new StaticBody3D { CollisionLayer = 1, CollisionMask = 0 };
        var shapeDeck = new CollisionShape3D { Shape = new BoxShape3D { Size = size }, Position = Vector3.Zero };
        bodyDeck.AddChild(shapeDeck);

        var matDeck = new StandardMaterial3D { AlbedoColor = deckColor.Darkened(0.2f), Metallic = 0.9f, Roughness = 0.3f };
        var meshDeck = new MeshInstance3D { Mesh = new BoxMesh { Size = size, Material = matDeck }, Position = Vector3.Zero };
        bodyDeck.AddChild(meshDeck);
        holder.AddChild(bodyDeck);

        // 2. Left & Right safety grip rails
        var matRail = new StandardMaterial3D { AlbedoColor = railColor, Metallic = 0.85f, Roughness = 0.25f };
        float halfLen = surface.HalfExtents.X;
        
        // Side takes only -1 and 1, placing one rail at each X edge of the deck.
        for (int side = -1; side <= 1; side += 2)
        {
            var rail = new MeshInstance3D
            {
                Mesh = new BoxMesh { Size = new Vector3(0.06f, 0.9f, size.Z), Material = matRail },
                Position = new Vector3(side * halfLen, surface.HalfExtents.Y + 0.45f, 0)
            };
            holder.AddChild(rail);
        }

        root.AddChild(holder);
    }
}
