namespace BeltaZa.PeldaTor.Client.Nodes.Hubs.Prefabs;

using System;
using Godot;

/// <summary>Inclined stairwell ramp composed of 10 distinct stepping level elements rising 3m over 5.2m run.</summary>
public partial class ConcourseStairwellRampNode : Node3D
{
    /// <summary>Width of the stairwell ramp (matching 1 grid unit).</summary>
    public const float StairWidthMeters = 4.0f;

    /// <summary>Longitudinal horizontal footprint length of the ramp base.</summary>
    public const float StairRunMeters = 5.2f;

    /// <summary>Vertical level altitude height step on top deck.</summary>
    public const float StairRiseMeters = 3.0f;

    /// <summary>Ramp pitch angle (30.0 degrees).</summary>
    public const float InclinationAngleDeg = 30.0f;

    /// <summary>Constructs an inclined stairwell ramp with 10 stepping sub-meshes and side guard rails.</summary>
    public static ConcourseStairwellRampNode CreateStairwell(
        Vector3 position,
        float facingYawRad,
        Color stairColor,
        Color railingColor)
    {
        var stairwell = new ConcourseStairwellRampNode
        {
            Position = position,
            Rotation = new Vector3(0.0f, facingYawRad, 0.0f),
            Name = "StairwellRamp_30Deg"
        };

        // 1. Static body collider matching incline angle
        var staticBody = new StaticBody3D
        {
            CollisionLayer = 1,
            CollisionMask = 0
        };
        // The slope length is sqrt(5.2² + 3²) = sqrt(36.04), about 6.0m. The collider and the
        // rails both use this length.
        float lengthHypotenuse = MathF.Sqrt(StairRunMeters * StairRunMeters + StairRiseMeters * StairRiseMeters);
        // The collider is centred at half the run and 1.5m up, which is half the rise. A 30° tilt
        // about X matches atan(3 / 5.2), about 29.98°, so the box lies along the steps.
        var collider = new CollisionShape3D
        {
            Shape = new BoxShape3D
            {
                Size = new Vector3(StairWidthMeters, 0.3f, lengthHypotenuse)
            },
            Position = new Vector3(0.0f, 1.5f, StairRunMeters * 0.5f),
            Rotation = new Vector3(-Mathf.DegToRad(InclinationAngleDeg), 0.0f, 0.0f)
        };
        staticBody.AddChild(collider);
        stairwell.AddChild(staticBody);

        // 2. Stepping steps meshes (10 steps)
        var stepMat = new StandardMaterial3D
        {
            AlbedoColor = stairColor,
            Metallic = 0.8f,
            Roughness = 0.4f
        };
        // Each of the 10 steps is 0.3m high and 0.52m deep. Changing the count here without
        // changing the loop bound leaves a gap or overshoots the 3m rise.
        float stepHeight = StairRiseMeters / 10.0f;
        float stepDepth = StairRunMeters / 10.0f;
        for (int i = 0; i < 10; i++)
        {
            // Step i spans heights i*0.3 to (i+1)*0.3. For example, step 9 tops out at 3.0m, level
            // with the upper deck.
            var stepMesh = new MeshInstance3D
            {
                Mesh = new BoxMesh
                {
                    Size = new Vector3(StairWidthMeters, stepHeight, stepDepth),
                    Material = stepMat
                },
                Position = new Vector3(
                    0.0f,
                    i * stepHeight + stepHeight * 0.5f,
                    i * stepDepth + stepDepth * 0.5f)
            };
            stairwell.AddChild(stepMesh);
        }

        // 3. Safety guard rails
        var railMat = new StandardMaterial3D
        {
            AlbedoColor = railingColor,
            Metallic = 0.9f,
            Roughness = 0.2f
        };
        // side takes only the values -1 and +1, giving one rail on each side of the stair.
        for (int side = -1; side <= 1; side += 2)
        {
            // Rails sit at x = ±2, the outer edges of the 4m width. They use the same length and
            // tilt as the collider so they follow the slope.
            var rail = new MeshInstance3D
            {
                Mesh = new BoxMesh
                {
                    Size = new Vector3(0.08f, 0.9f, lengthHypotenuse),
                    Material = railMat
                },
                Position = new Vector3(side * 2.0f, 2.1f, StairRunMeters * 0.5f),
                Rotation = new Vector3(-Mathf.DegToRad(InclinationAngleDeg), 0.0f, 0.0f)
            };
            stairwell.AddChild(rail);
        }

        return stairwell;
    }
}
