namespace BeltaZa.PeldaTor.Client.Nodes.Hubs.Prefabs;

using System;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Core.World.Spaceports;
using Godot;

/// <summary>Vendor stall counter node with buy/sell tabs and holographic signpost nameplate.</summary>
public partial class ConcourseTraderStallNode : Node3D
{
    /// <summary>Width of stall counter.</summary>
    public const float CounterWidthMeters = 3.2f;

    /// <summary>Depth of stall counter footprint.</summary>
    public const float CounterDepthMeters = 1.0f;

    /// <summary>Height of stall counter (1.1m level occupying level 0).</summary>
    public const float CounterHeightMeters = 1.1f;

    /// <summary>Spawns a stall counter node at anchor position with floating holographic Label3D role sign.</summary>
    public static ConcourseTraderStallNode CreateStall(
        in VendorStallAnchor anchor,
        Color counterColor,
        Color signColor)
    {
        // The stall takes the anchor's position and yaw directly, so the counter faces along the
        // anchor's facing.
        var stall = new ConcourseTraderStallNode
        {
            Position = new Vector3(anchor.Position.X, anchor.Position.Y, anchor.Position.Z),
            Rotation = new Vector3(0.0f, anchor.FacingYawRad, 0.0f),
            Name = "Stall_" + anchor.StallId
        };

        // 1. Counter block with physical collider
        var staticBody = new StaticBody3D
        {
            CollisionLayer = 1,
            CollisionMask = 0
        };
        // The counter is centred at half its height, so its base sits on the anchor point and its
        // top is at 1.1m.
        var collision = new CollisionShape3D
        {
            Shape = new BoxShape3D
            {
                Size = new Vector3(CounterWidthMeters, CounterHeightMeters, CounterDepthMeters)
            },
            Position = new Vector3(0.0f, CounterHeightMeters * 0.5f, 0.0f)
        };
        staticBody.AddChild(collision);

        var boxMat = new StandardMaterial3D
        {
            AlbedoColor = counterColor,
            Metallic = 0.85f,
            Roughness = 0.35f
        };
        // The mesh repeats the collider's size and offset so the visible counter and the blocking
        // volume stay aligned.
        var boxMesh = new MeshInstance3D
        {
            Mesh = new BoxMesh
            {
                Size = new Vector3(CounterWidthMeters, CounterHeightMeters, CounterDepthMeters),
                Material = boxMat
            },
            Position = new Vector3(0.0f, CounterHeightMeters * 0.5f, 0.0f)
        };
        staticBody.AddChild(boxMesh);
        stall.AddChild(staticBody);

        // 2. Floating Holographic role Label3D
        string titleText = "// " + anchor.Role.ToString().ToUpperInvariant() + " //";
        // At 2.7m the sign floats well above the 1.1m counter top. The text and the node name both
        // come from the anchor's role.
        var roleSign = new Label3D
        {
            Name = $"Signpost_{anchor.Role}",
            Text = titleText,
            Position = new Vector3(0.0f, 2.7f, 0.0f)
        };
        // The shared nameplate style sets size 16 and outline 4, keeping stall signs consistent
        // with other nameplates.
        TacticalNameplateStyle.ApplyStyle(roleSign, 16, signColor, outlineSize: 4);

        stall.AddChild(roleSign);

        return stall;
    }
}
