/*
 * Builds a hub concourse's geometry under a root node from a layout blueprint. The steps are a
 * floor slab, four walls, rows of modular prefab pieces, glowing guide strips, one labelled prop
 * cluster per district and a landmark chosen per hub. BuildConcourse converts the blueprint's
 * packed RGB colors once and passes them to four stages that run in a fixed order and only add
 * children to the root. Floor and wall sizes scale with the blueprint's half extents, but the
 * prefab, strip and landmark coordinates are fixed numbers. Only the floor and walls get collision
 * shapes, and pieces with unresolvable keys are skipped.
 */
using System;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Client.Nodes;
using BeltaZa.PeldaTor.Core.Hubs;
using BeltaZa.PeldaTor.Core.Zones;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

/// <summary>
/// Composes expansive modular spaceport concourses using real 3D architectural pieces
/// (bulkheads, support columns, grid floors, walkways, catwalks, doors, industrial bunker trim).
/// </summary>
public static class HubConcourseArchitectureBuilder
{
    /// <summary>
    /// Spawns industrial deck floor, perimeter bulkheads, walkway spine, district ensembles and the faction landmark.
    /// </summary>
    public static void BuildConcourse(Node3D concourseRoot, HubConcourseLayoutBlueprint blueprint)
    {
        // Both checks run before anything is added, so a null argument leaves the root untouched.
        ArgumentNullException.ThrowIfNull(concourseRoot);
        ArgumentNullException.ThrowIfNull(blueprint);

        var primaryColor = ColorFromRgbHex(blueprint.PrimaryHexColor);
        var accentColor = ColorFromRgbHex(blueprint.AccentHexColor);
        // The blueprint's extents are copied component by component into a Godot Vector3 for the
        // sizing math below.
        var halfExtents = new Vector3(
            blueprint.ConcourseHalfExtents.X,
            blueprint.ConcourseHalfExtents.Y,
            blueprint.ConcourseHalfExtents.Z);

        // The stages run in this order, which is the order their nodes appear among the root's
        // children. The deck comes first.
        BuildBaseDeckAndPerimeterShell(concourseRoot, halfExtents, primaryColor, accentColor, blueprint.Faction);
        BuildModularWalkwaySpine(concourseRoot, blueprint.Faction, accentColor);
        BuildDistrictEnsemblesAndSignposts(concourseRoot, blueprint, accentColor);
        BuildFactionConceptLandmark(concourseRoot, blueprint, primaryColor, accentColor);
    }

    /// <summary>
    /// Reads the low 24 bits as 0xRRGGBB, ignores the top byte and returns an opaque color. For
    /// example, 0xFF8800 gives r = 1.0, g = 136/255 ≈ 0.533 and b = 0.
    /// </summary>
    public static Color ColorFromRgbHex(uint hex)
    {
        var r = ((hex >> 16) & 0xFF) / 255.0f;
        var g = ((hex >> 8) & 0xFF) / 255.0f;
        var b = (hex & 0xFF) / 255.0f;
        return new Color(r, g, b, 1.0f);
    }

    // --- 1. Modular Deck & Bulkheads ---

    private static void BuildBaseDeckAndPerimeterShell(
        Node3D root,
        Vector3 halfExtents,
        Color primaryColor,
        Color accentColor,
        ZoneFaction faction)
    {
        // Full floor width and depth are twice the half extents, with a fixed thickness of 2. Half
        // extents of 40 on X give a floor 80 wide.
        var floorSize = new Vector3(halfExtents.X * 2.0f, 2.0f, halfExtents.Z * 2.0f);
        var floor = new StaticBody3D { Name = "ConcourseFloor" };
        // The box is centered 1 unit down, so its 2-unit thickness puts the top face at y = 0.
        floor.AddChild(new CollisionShape3D
        {
            Shape = new BoxShape3D { Size = floorSize },
            Position = new Vector3(0.0f, -1.0f, 0.0f)
        });

        // The floor albedo is the primary color darkened by 25%, with a faint accent glow at
        // quarter strength.
        var floorMaterial = new StandardMaterial3D
        {
            AlbedoColor = primaryColor.Darkened(0.25f),
            Metallic = 0.8f,
            Roughness = 0.38f,
            EmissionEnabled = true,
            Emission = accentColor * 0.25f,
            EmissionEnergyMultiplier = 0.35f
        };
        // The mesh uses the same size and offset as the collision box, so the visible floor
        // matches the solid one.
        floor.AddChild(new MeshInstance3D
        {
            Mesh = new BoxMesh { Size = floorSize, Material = floorMaterial },
            Position = new Vector3(0.0f, -1.0f, 0.0f)
        });
        root.AddChild(floor);

        // Hard perimeter wall panels (prevents runaway flight)
        var wallHeight = halfExtents.Y * 1.5f;
        // Each wall is 1.5 times the Y half extent tall and is centered at half that height, so it
        // stands on y = 0. Walls are 4 thick and centered on the boundary line, half inside and
        // half outside. With a Y half extent of 10, walls are 15 tall and centered at y 7.5. North
        // and south walls span the floor width, and east and west walls span the depth.
        BuildPerimeterWall(root, new Vector3(0.0f, wallHeight * 0.5f, -halfExtents.Z), new Vector3(floorSize.X, wallHeight, 4.0f), primaryColor, accentColor);
        BuildPerimeterWall(root, new Vector3(0.0f, wallHeight * 0.5f, halfExtents.Z), new Vector3(floorSize.X, wallHeight, 4.0f), primaryColor, accentColor);
        BuildPerimeterWall(root, new Vector3(-halfExtents.X, wallHeight * 0.5f, 0.0f), new Vector3(4.0f, wallHeight, floorSize.Z), primaryColor, accentColor);
        BuildPerimeterWall(root, new Vector3(halfExtents.X, wallHeight * 0.5f, 0.0f), new Vector3(4.0f, wallHeight, floorSize.Z), primaryColor, accentColor);

        // Layer 3 Real architectural peripheries (bunker trim & window bands)
        string topPanelKey = faction switch
        {
            ZoneFaction.Astra => "WallAstra_Straight",
            ZoneFaction.Zaibatsu => "WallBand_Straight",
            _ => "WallWindow_Straight",
        };
        // Only Zaibatsu hubs get piped columns; all other factions share the same column piece.
        string columnKey = faction == ZoneFaction.Zaibatsu ? "Column_Pipes" : "Column_Astra";

        // i runs from -2 to 2, giving x = -32, -16, 0, 16 and 32. Each row gets five pieces at
        // fixed z values that do not follow the half extents.
        for (var i = -2; i <= 2; i++)
        {
            var offsetX = i * 16.0f;
            // North perimeter band & column row
            AttachPiece(root, topPanelKey, new Vector3(offsetX, 0.0f, -56.0f), 0.0f, faction);
            AttachPiece(root, columnKey, new Vector3(offsetX, 0.0f, -24.0f), 0.0f, faction);
            
            // South column row
            AttachPiece(root, columnKey, new Vector3(offsetX, 0.0f, 24.0f), 0.0f, faction);
        }

        // Real industrial airlock port framing at the south, east and west entries
        AttachPiece(root, "Door_Frame_SquareTall", new Vector3(0.0f, 0.0f, 56.0f), 0.0f, faction);
        // Door frames sit at ±56 on the east and west sides, turned a quarter turn so they line up
        // with those walls. The north side gets only the panel band.
        AttachPiece(root, "Door_Frame_SquareTall", new Vector3(56.0f, 0.0f, 0.0f), (float)Math.PI / 2.0f, faction);
        AttachPiece(root, "Door_Frame_SquareTall", new Vector3(-56.0f, 0.0f, 0.0f), -(float)Math.PI / 2.0f, faction);
    }

    private static void BuildModularWalkwaySpine(Node3D root, ZoneFaction faction, Color accentColor)
    {
        // Dual parallel walkway rows on either side of the central Common Square
        var walkwayKey = faction == ZoneFaction.Zaibatsu ? "Platform_DarkPlates" : "Platform_Metal";
        // i runs from -3 to 3, giving z from -24 to 24 in steps of 8. That is seven pieces on each
        // side, at x = ±12, for fourteen in total.
        for (var i = -3; i <= 3; i++)
        {
            var z = i * 8.0f;
            AttachPiece(root, walkwayKey, new Vector3(-12.0f, 0.0f, z), 0.0f, faction);
            AttachPiece(root, walkwayKey, new Vector3(12.0f, 0.0f, z), 0.0f, faction);
        }

        // Real stairs, elevated planar catwalks, and structural support column
        AttachPiece(root, "Platform_Stairs_4", new Vector3(-10.0f, 0.0f, -18.0f), 0.0f, faction);
        AttachPiece(root, "Platform_Stairs_4", new Vector3(10.0f, 0.0f, -18.0f), 0.0f, faction);
        AttachPiece(root, "Platform_Rails_4", new Vector3(0.0f, 6.0f, -15.0f), 0.0f, faction);
        // The support column is raised 3 units, unlike the other pieces, which sit at floor level.
        AttachPiece(root, "Column_MetalSupport", new Vector3(0.0f, 3.0f, -18.0f), 0.0f, faction);

        // One material is shared by all four strips, and its high emission makes them glow in the
        // accent color.
        var stripMaterial = new StandardMaterial3D
        {
            AlbedoColor = accentColor,
            EmissionEnabled = true,
            Emission = accentColor,
            EmissionEnergyMultiplier = 1.6f
        };

        // Glowing directional guide strips leading from Center Concourse to spokes
        root.AddChild(CreateStyledBox("SpokeGuideStrip_NorthWarRoom", new Vector3(0.0f, 0.03f, -16.0f), new Vector3(0.45f, 0.04f, 20.0f), stripMaterial));
        // Strips float 0.03 above the floor and are 0.04 thick, with no collision. The north and
        // south strips are 20 long and centered at ±16, covering z 6 to 26. The east and west
        // strips are 24 long and centered at ±22, covering x 10 to 34.
        root.AddChild(CreateStyledBox("SpokeGuideStrip_SouthSquadron", new Vector3(0.0f, 0.03f, 16.0f), new Vector3(0.45f, 0.04f, 20.0f), stripMaterial));
        root.AddChild(CreateStyledBox("SpokeGuideStrip_EastFiringRange", new Vector3(22.0f, 0.03f, 0.0f), new Vector3(24.0f, 0.04f, 0.45f), stripMaterial));
        root.AddChild(CreateStyledBox("SpokeGuideStrip_WestRefinery", new Vector3(-22.0f, 0.03f, 0.0f), new Vector3(24.0f, 0.04f, 0.45f), stripMaterial));
    }

    // --- 3. District Thematic Ensembles & Signposts ---

    private static void BuildDistrictEnsemblesAndSignposts(Node3D root, HubConcourseLayoutBlueprint blueprint, Color accentColor)
    {
        // Each district gets its own node at the district center. Its two pieces sit 2.5 either
        // side along the node's X axis, and each piece gets the district yaw. The node itself is
        // not rotated.
        foreach (var district in blueprint.Districts)
        {
            var pos = new Vector3(
                district.CenterPosition.X,
                district.CenterPosition.Y,
                district.CenterPosition.Z);

            var ensembleRoot = new Node3D
            {
                Name = $"District_{district.District}",
                Position = pos
            };

            // Place clusters of prefab meshes at this district
            AttachPiece(ensembleRoot, district.PrimaryPieceKey, new Vector3(-2.5f, 0.0f, 0.0f), district.FacingYawRad, blueprint.Faction);
            AttachPiece(ensembleRoot, district.AccentPieceKey, new Vector3(2.5f, 0.0f, 0.0f), district.FacingYawRad, blueprint.Faction);

            // Floating 3D holographic street signage above each cluster
            var signage = new Label3D
            {
                Name = $"Signpost_{district.District}",
                Text = $"[{district.District}] {district.DistrictTitle}",
                Position = new Vector3(0.0f, district.HalfExtents.Y + 2.2f, 0.0f)
            };
            // The sign floats 2.2 above the district's Y half extent and reads "[District] title"
            // in the accent color, at a slightly larger line height than the kiosk signs.
            TacticalNameplateStyle.ApplyStyle(signage, targetLineHeight: 16, textColor: accentColor, outlineSize: 4);
            ensembleRoot.AddChild(signage);

            // Each district node is added to the root only after its pieces and sign are attached.
            root.AddChild(ensembleRoot);
        }
    }

    // --- 4. Faction Concept Landmarks ---

    private static void BuildFactionConceptLandmark(
        Node3D root,
        HubConcourseLayoutBlueprint blueprint,
        Color primaryColor,
        Color accentColor)
    {
        // The hub id's numeric Value is part of the node name, so landmarks from different hubs
        // get distinct names.
        var landmark = new Node3D { Name = $"ConceptLandmark_Hub{blueprint.HubId.Value}" };
        // One emissive material is shared by every box and mesh in the landmark, whichever branch
        // runs.
        var landmarkMaterial = new StandardMaterial3D
        {
            AlbedoColor = primaryColor,
            Metallic = 0.88f,
            Roughness = 0.25f,
            EmissionEnabled = true,
            Emission = accentColor,
            EmissionEnergyMultiplier = 1.35f
        };

        // Two hub ids get their own shapes; every other hub id gets the tower-and-arches set in
        // the else branch.
        if (blueprint.HubId == SpaceportHubId.AeroBaseApex)
        {
            landmark.AddChild(CreateStyledBox(
                "CatapultTubePort",
                new Vector3(-6.0f, 2.5f, -38.0f),
                new Vector3(2.2f, 1.8f, 24.0f),
                landmarkMaterial));
            landmark.AddChild(CreateStyledBox(
                "CatapultTubeStarboard",
                new Vector3(6.0f, 2.5f, -38.0f),
                new Vector3(2.2f, 1.8f, 24.0f),
                landmarkMaterial));
            landmark.AddChild(CreateStyledBox(
                "CarrierBridgeDeckCanopy",
                new Vector3(0.0f, 9.0f, -48.0f),
                new Vector3(26.0f, 3.0f, 8.0f),
                landmarkMaterial));
        }
        else if (blueprint.HubId == SpaceportHubId.RustworksFoundry)
        {
            // i runs from -1 to 1, putting ribs at z = -22, 0 and 22. The names are numbered 1 to
            // 3 through i + 2. Each rib is 52 wide at a height of 11.
            for (var i = -1; i <= 1; i++)
            {
                landmark.AddChild(CreateStyledBox(
                    $"BunkerArchRib_{i + 2}",
                    new Vector3(0.0f, 11.0f, i * 22.0f),
                    new Vector3(52.0f, 2.5f, 3.0f),
                    landmarkMaterial));
            }
            // Real industrial airlock venting props
            AttachPiece(landmark, "Prop_Vent_Big", new Vector3(-22.0f, 8.0f, -20.0f), 0.0f, blueprint.Faction);
            AttachPiece(landmark, "Prop_Vent_Big", new Vector3(22.0f, 8.0f, -20.0f), 0.0f, blueprint.Faction);
        }
        else
        {
            // The cylinder is 32 tall and centered at y 16, so its base rests on the floor. It
            // narrows from a radius of 3.4 to 2.8.
            var towerMesh = new MeshInstance3D
            {
                Name = "Citadel_TetherCableColumn",
                Mesh = new CylinderMesh { TopRadius = 2.8f, BottomRadius = 3.4f, Height = 32.0f, Material = landmarkMaterial },
                Position = new Vector3(0.0f, 16.0f, -50.0f)
            };
            landmark.AddChild(towerMesh);
            landmark.AddChild(CreateStyledBox(
                "Citadel_NeonArchNorth",
                new Vector3(0.0f, 10.0f, -24.0f),
                new Vector3(28.0f, 1.2f, 1.2f),
                landmarkMaterial));
            landmark.AddChild(CreateStyledBox(
                "Citadel_NeonArchSouth",
                new Vector3(0.0f, 10.0f, 24.0f),
                new Vector3(28.0f, 1.2f, 1.2f),
                landmarkMaterial));
        }

        // The landmark node is added to the root only after its branch has filled it.
        root.AddChild(landmark);
    }

    // --- Helpers ---

    private static MeshInstance3D CreateStyledBox(string name, Vector3 position, Vector3 size, Material material)
    {
        // Returns a visual-only box with no collision. Each call makes its own BoxMesh, but the
        // material passed in can be shared.
        return new MeshInstance3D
        {
            Name = name,
            Mesh = new BoxMesh { Size = size, Material = material },
            Position = position
        };
    }

    /// <summary>
    /// Adds the prefab only if TryCreateByKey returns one, so an unknown key leaves a gap rather
    /// than raising an error.
    /// </summary>
    private static void AttachPiece(Node3D parent, string pieceKey, Vector3 position, float yawRad, ZoneFaction faction)
    {
        var piece = HubModularPrefabBuilder.TryCreateByKey(pieceKey, position, yawRad, faction);
        if (piece is not null)
        {
            parent.AddChild(piece);
        }
    }

    /// <summary>
    /// The collision shape and mesh share the body's origin and the same size, so pos is the wall's
    /// center and size is its full extent. Each call builds its own material from the colors passed
    /// in.
    /// </summary>
    private static void BuildPerimeterWall(Node3D root, Vector3 pos, Vector3 size, Color primary, Color accent)
    {
        // The wall bodies are not given names, so Godot assigns them one when they are added.
        var body = new StaticBody3D { Position = pos };
        body.AddChild(new CollisionShape3D { Shape = new BoxShape3D { Size = size } });

        var material = new StandardMaterial3D
        {
            AlbedoColor = primary.Darkened(0.35f),
            Metallic = 0.85f,
            Roughness = 0.45f,
            EmissionEnabled = true,
            Emission = accent,
            EmissionEnergyMultiplier = 0.45f
        };
        body.AddChild(new MeshInstance3D
        {
            Mesh = new BoxMesh { Size = size, Material = material }
        });

        root.AddChild(body);
    }
}
