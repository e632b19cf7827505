namespace BeltaZa.PeldaTor.Client.Nodes.Hubs.Prefabs;

using Godot;

/// <summary>Thin <c>Node3D</c> floor deck segment (4×4m dimensions).</summary>
public partial class ConcourseFloorDeckNode : Node3D
{
    /// <summary>World grid unit step mapping (4.0 meters per coordinate step).</summary>
    public const float GridUnitMeters = 4.0f;

    /// <summary>Constructs a parameterized unit Node3D floor deck tile with collision and guide strips.</summary>
    public static ConcourseFloorDeckNode CreateTile(Vector3 position, Color deckColor, Color guideStripColor)
    {
        // The tile's world X and Z, rounded to whole numbers, become its node name, so two tiles
        // whose positions round to the same values get the same requested name.
        var tile = new ConcourseFloorDeckNode
        {
            Position = position,
            Name = $"FloorDeck_{position.X:F0}_{position.Z:F0}"
        };

        // 1. Static body with collider
        var staticBody = new StaticBody3D
        {
            CollisionLayer = 1,
            CollisionMask = 0
        };
        // The collider is 0.4m thick and centred 0.2m down, so its top face sits exactly at the
        // tile origin's height (y = 0).
        var collision = new CollisionShape3D
        {
            Shape = new BoxShape3D
            {
                Size = new Vector3(GridUnitMeters, 0.4f, GridUnitMeters)
            },
            Position = new Vector3(0.0f, -0.2f, 0.0f)
        };
        staticBody.AddChild(collision);

        // 2. Mesh deck
        var deckMat = new StandardMaterial3D
        {
            AlbedoColor = deckColor,
            Metallic = 0.85f,
            Roughness = 0.35f
        };
        // The visible deck uses the same size and offset as the collider, so what players see
        // matches where they stand.
        var deckMesh = new MeshInstance3D
        {
            Mesh = new BoxMesh
            {
                Size = new Vector3(GridUnitMeters, 0.4f, GridUnitMeters),
                Material = deckMat
            },
            Position = new Vector3(0.0f, -0.2f, 0.0f)
        };
        staticBody.AddChild(deckMesh);

        // 3. Neon strip guide running down the longitudinal center axis
        var stripMat = new StandardMaterial3D
        {
            AlbedoColor = guideStripColor,
            EmissionEnabled = true,
            Emission = guideStripColor,
            EmissionEnergyMultiplier = 1.2f
        };
        // The strip is 0.02m tall and centred at 0.01m, so it rests on the deck top. It runs the
        // full 4m along local X.
        var stripMesh = new MeshInstance3D
        {
            Mesh = new BoxMesh
            {
                Size = new Vector3(GridUnitMeters, 0.02f, 0.15f),
                Material = stripMat
            },
            Position = new Vector3(0.0f, 0.01f, 0.0f)
        };

        // The strip is added to the tile, not the static body, so it has no collision of its own.
        tile.AddChild(staticBody);
        tile.AddChild(stripMesh);

        return tile;
    }
}
