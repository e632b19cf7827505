/*
 * Builds a bomber body from box and cylinder meshes when the node enters the tree, and animates
 * two underbelly bomb bay doors toward a requested open fraction. A caller sets the goal with
 * SetBombBayOpenTarget and then calls UpdateAnimation with the elapsed time each frame, because
 * the node has no _Process of its own. UpdateAnimation moves the current ratio toward the goal at
 * a fixed rate and rotates each door's hinge parent about Z, in mirrored directions, by up to 80
 * degrees. The door fields stay null until _Ready runs, so an earlier UpdateAnimation only
 * advances the ratio.
 */
using Godot;
using BeltaZa.PeldaTor.Client.Visuals;

namespace BeltaZa.PeldaTor.Client.Nodes;

public partial class BomberChassisVisualNode : Node3D
{
    private Node3D? _bombBayDoorLeft;
    private Node3D? _bombBayDoorRight;

    /// <summary>
    /// Both ratios run from 0 (closed) to 1 (fully open), and the current one trails the target.
    /// </summary>
    private float _currentOpenRatio = 0.0f;
    private float _targetOpenRatio = 0.0f;

    public float CurrentOpenRatio => _currentOpenRatio;

    public override void _Ready()
    {
        BuildChassisHierarchy();
    }

    public void SetBombBayOpenTarget(float targetRatio)
    {
        // Clamping keeps the hinges between 0 and 80 degrees, so a request of 1.7 opens the doors
        // fully and a request of -0.3 closes them.
        _targetOpenRatio = Mathf.Clamp(targetRatio, 0.0f, 1.0f);
    }

    public void UpdateAnimation(float dt)
    {
        // The ratio moves at most dt*3.5 per call and never overshoots the target, so a full
        // stroke takes about 0.29 s. With dt = 0.1 it goes 0, 0.35, 0.7, 1.0.
        _currentOpenRatio = Mathf.MoveToward(_currentOpenRatio, _targetOpenRatio, dt * 3.5f);

        float doorAngleRad = Mathf.DegToRad(80.0f);

        if (_bombBayDoorLeft is not null)
        {
            // The hinge rotation is set outright rather than added to, and its sign is the reverse
            // of the right door's, so the doors mirror each other. At a ratio of 0.5 the hinges
            // sit at -40 and +40 degrees.
            _bombBayDoorLeft.GetParent<Node3D>().Rotation = new Vector3(0.0f, 0.0f, -_currentOpenRatio * doorAngleRad);
        }

        if (_bombBayDoorRight is not null)
        {
            _bombBayDoorRight.GetParent<Node3D>().Rotation = new Vector3(0.0f, 0.0f, _currentOpenRatio * doorAngleRad);
        }
    }

    /// <summary>
    /// This runs once from _Ready. A second call would add a second set of meshes and point the
    /// door fields at the new doors.
    /// </summary>
    private void BuildChassisHierarchy()
    {
        // --- 1. CENTRAL SPINE & CARGO HULL ---
        var spineBox = new MeshInstance3D
        {
            Mesh = new BoxMesh { Size = new Vector3(4.2f, 1.8f, 6.5f) },
            MaterialOverride = TacticalMaterialCatalog.NavyArmorMaterial,
            Position = new Vector3(0, 0, 0)
        };
        AddChild(spineBox);

        var spineSpine = new MeshInstance3D
        {
            Mesh = new BoxMesh { Size = new Vector3(14.0f, 0.35f, 3.4f) },
            MaterialOverride = TacticalMaterialCatalog.TitaniumHullMaterial,
            Position = new Vector3(0.0f, 0.1f, 0.6f)
        };
        AddChild(spineSpine);

        var engineNacelleLeft = new MeshInstance3D
        {
            Mesh = new CylinderMesh { TopRadius = 0.9f, BottomRadius = 1.1f, Height = 4.2f },
            MaterialOverride = TacticalMaterialCatalog.ArmorChassisMaterial,
            Position = new Vector3(-3.2f, -0.2f, 1.0f),
            RotationDegrees = new Vector3(-90.0f, 0.0f, 0.0f)
        };
        var engineNacelleRight = new MeshInstance3D
        {
            Mesh = new CylinderMesh { TopRadius = 0.9f, BottomRadius = 1.1f, Height = 4.2f },
            MaterialOverride = TacticalMaterialCatalog.ArmorChassisMaterial,
            Position = new Vector3(3.2f, -0.2f, 1.0f),
            RotationDegrees = new Vector3(-90.0f, 0.0f, 0.0f)
        };
        AddChild(engineNacelleLeft);
        AddChild(engineNacelleRight);

        // --- 2. UNDERBELLY BOMB BAY ---
        // Offset for the hinge at underbelly
        var bombBayHingeLeft = new Node3D { Name = "BombBayHingeLeft", Position = new Vector3(-0.85f, -0.9f, -0.5f) };
        // The 0.425 offset is half the door's 0.85 width, so the door's edge rather than its
        // centre lies on the hinge at x = -0.85, and the door swings from that edge.
        _bombBayDoorLeft = new MeshInstance3D
        {
            Name = "BombBayDoorLeft",
            Mesh = new BoxMesh { Size = new Vector3(0.85f, 0.12f, 3.2f) },
            MaterialOverride = TacticalMaterialCatalog.ArmorChassisMaterial,
            Position = new Vector3(0.425f, 0.0f, 0.0f)
        };
        // Only the door is kept in a field; the animation rotates the door's parent hinge, so the
        // door swings about the hinge.
        bombBayHingeLeft.AddChild(_bombBayDoorLeft);
        AddChild(bombBayHingeLeft);

        var bombBayHingeRight = new Node3D { Name = "BombBayHingeRight", Position = new Vector3(0.85f, -0.9f, -0.5f) };
        // The offset here is negative, which mirrors the left door and puts this door's edge on
        // its hinge at x = +0.85.
        _bombBayDoorRight = new MeshInstance3D
        {
            Name = "BombBayDoorRight",
            Mesh = new BoxMesh { Size = new Vector3(0.85f, 0.12f, 3.2f) },
            MaterialOverride = TacticalMaterialCatalog.ArmorChassisMaterial,
            Position = new Vector3(-0.425f, 0.0f, 0.0f)
        };
        bombBayHingeRight.AddChild(_bombBayDoorRight);
        AddChild(bombBayHingeRight);

        // --- 3. GLOWING TARGETING TELEMETRY PROBE ---
        var targetingProbeLens = new MeshInstance3D
        {
            Mesh = new BoxMesh { Size = new Vector3(2.6f, 0.5f, 0.4f) },
            MaterialOverride = TacticalMaterialCatalog.EmissiveAmberMaterial,
            Position = new Vector3(0.0f, 0.0f, 3.25f)
        };
        AddChild(targetingProbeLens);
    }
}
