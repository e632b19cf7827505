/*
 * Builds one static wall segment in code. The returned root node carries the yaw, and under it a
 * static body holds a box collision shape and a matching box mesh. Both boxes are raised by half
 * the wall height so the wall's base sits at the root's origin. An optional glass strip is added
 * beside the body and has no collision shape of its own.
 */
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs.Prefabs;

/// <summary>
/// Reinforced ship-hull main concourse bulkhead wall segment:
/// armored steel finish with an optional embedded glass observation window strip.
/// </summary>
public partial class ConcourseBulkheadWallNode : Node3D
{
    public const float WallHeightMeters = 4.0f;
    public const float WallThicknessMeters = 0.6f;

    /// <summary>
    /// Width runs along the local X axis and thickness along Z, and the yaw then turns the whole
    /// segment about Y.
    /// </summary>
    public static ConcourseBulkheadWallNode CreateWall(Godot.Vector3 position, float widthMeters, float facingYawRad, Godot.Color wallColor, bool hasObservationWindow = false)
    {
        var wallRoot = new ConcourseBulkheadWallNode
        {
            Position = position,
            Rotation = new Godot.Vector3(0.0f, facingYawRad, 0.0f),
            Name = "BulkheadWall"
        };

        // Solid collision body (static body collision layer 1)
        var staticBody = new StaticBody3D
        {
            CollisionLayer = 1,
            CollisionMask = 0
        };
        var collisionShape = new CollisionShape3D
        {
            Shape = new BoxShape3D { Size = new Godot.Vector3(widthMeters, WallHeightMeters, WallThicknessMeters) },
            Position = new Godot.Vector3(0, WallHeightMeters / 2.0f, 0)
        };
        staticBody.AddChild(collisionShape);

        var materialHullSteel = new StandardMaterial3D
        {
            AlbedoColor = wallColor,
            Metallic = 0.85f,
            Roughness = 0.35f
        };

        // Same size and offset as the collision box, so what is drawn matches what blocks
        // movement.
        var solidSpine = new MeshInstance3D
        {
            Mesh = new BoxMesh { Size = new Godot.Vector3(widthMeters, WallHeightMeters, WallThicknessMeters), Material = materialHullSteel },
            Position = new Godot.Vector3(0, WallHeightMeters / 2.0f, 0)
        };
        staticBody.AddChild(solidSpine);
        wallRoot.AddChild(staticBody);

        if (hasObservationWindow)
        {
            var materialTransparentGlass = new StandardMaterial3D
            {
                AlbedoColor = new Godot.Color(0.0f, 0.941f, 1.0f, 0.35f),
                Transparency = BaseMaterial3D.TransparencyEnum.Alpha,
                Metallic = 0.95f,
                Roughness = 0.1f
            };

            // The strip spans 70% of the width and is 2 m tall, centred at 2.2 m, so it covers 1.2
            // m to 3.2 m. The extra 0.05 m of depth keeps its faces from being coplanar with the
            // wall faces.
            var glassWindowVista = new MeshInstance3D
            {
                Mesh = new BoxMesh { Size = new Godot.Vector3(widthMeters * 0.7f, 2.0f, WallThicknessMeters + 0.05f), Material = materialTransparentGlass },
                Position = new Godot.Vector3(0, WallHeightMeters / 2.0f + 0.2f, 0)
            };
            // Parented to the root rather than the static body, so it adds no collision. The
            // wall's own box still blocks that area.
            wallRoot.AddChild(glassWindowVista);
        }

        return wallRoot;
    }
}
