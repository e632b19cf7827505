/*
 * Builds a VTOL body out of primitive meshes when the node becomes ready: a hull, a wing box, a
 * top disc and two nacelles, each nacelle parented to its own pivot node. The caller drives
 * UpdateNacelleTilt with forward speed, a hover flag and the frame delta. It maps these to a
 * target tilt angle, moves the current angle toward that target at a capped rate and applies the
 * angle to both pivots. The pivots are the only parts kept in fields, because they are the only
 * parts that move.
 */
using Godot;
using BeltaZa.PeldaTor.Client.Visuals;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Native C# geometric modules of the VTOL Support Chassis.
/// Constructs heavy armored hull, box wings, and dual tilting nacelle pivots.
/// </summary>
public partial class SupportVtolChassisVisualNode : Node3D
{
    private Node3D _nacelleLeftPivot = null!;
    private Node3D _nacelleRightPivot = null!;

    /// <summary>
    /// Degrees, starting at 0 (forward) until the first update eases toward the target.
    /// </summary>
    private float _currentTiltDeg;
    private float _targetTiltDeg;

    public float CurrentTiltDegrees => _currentTiltDeg;

    public override void _Ready()
    {
        BuildChassisHierarchy();
    }

    /// <summary>
    /// Updates target rotation based on forward airspeed. 
    /// 85 degrees Up (Hover) -> 0 degrees Forward (Jet Speed).
    /// </summary>
    public void UpdateNacelleTilt(float forwardSpeedMps, bool isHovering, float dt)
    {
        // Hovering, or any speed under 20 m/s, points the nacelles up at 85 degrees.
        if (isHovering || forwardSpeedMps < 20f)
        {
            _targetTiltDeg = 85f;
        }
        else if (forwardSpeedMps > 100f)
        {
            _targetTiltDeg = 0f;
        }
        else
        {
            // Linear between 20 and 100 m/s. For example, 60 m/s gives a ratio of 0.5 and a target
            // of 42.5 degrees.
            float ratio = (forwardSpeedMps - 20f) / (100f - 20f);
            _targetTiltDeg = Mathf.Lerp(85f, 0f, Mathf.Clamp(ratio, 0f, 1f));
        }

        // The angle moves at most 120 degrees per second. At dt 0.016 that is about 1.92 degrees
        // per call, so a full 85 degree sweep takes about 0.71 s.
        _currentTiltDeg = Mathf.MoveToward(_currentTiltDeg, _targetTiltDeg, dt * 120f);
        float tiltRad = Mathf.DegToRad(_currentTiltDeg);

        // If this is called before _Ready, the pivots are still null and only the stored angles
        // change.
        if (_nacelleLeftPivot != null)
        {
            // Each nacelle mesh already lies along Z, so a pivot tilt of 85 degrees swings its
            // axis almost vertical, while 0 degrees leaves it pointing along Z.
            _nacelleLeftPivot.Rotation = new Vector3(-tiltRad, 0f, 0f);
        }

        if (_nacelleRightPivot != null)
        {
            _nacelleRightPivot.Rotation = new Vector3(-tiltRad, 0f, 0f);
        }
    }

    private void BuildChassisHierarchy()
    {
        // 1. Heavy Armored Hull Body
        var hull = new MeshInstance3D
        {
            Mesh = new CylinderMesh
            {
                TopRadius = 1.2f,
                BottomRadius = 1.5f,
                Height = 5.2f
            },
            Position = Vector3.Zero,
            RotationDegrees = new Vector3(-90f, 0f, 0f)
        };
        hull.MaterialOverride = TacticalMaterialCatalog.TitaniumHullMaterial;
        // The hull cylinder is turned -90 degrees about X so its 5.2 length runs along Z, tapering
        // from a radius of 1.5 to 1.2.
        AddChild(hull);

        // 2. Heavy Control Ailerons (Wings)
        var wings = new MeshInstance3D
        {
            Mesh = new BoxMesh
            {
                Size = new Vector3(8.0f, 0.25f, 1.8f)
            },
            Position = new Vector3(0f, 0.1f, 0.2f)
        };
        wings.MaterialOverride = TacticalMaterialCatalog.NavyArmorMaterial;
        AddChild(wings);

        // 3. Left Nacelle Tilt Pivot Hierarchy
        _nacelleLeftPivot = new Node3D
        {
            Name = "NacelleLeftPivot",
            Position = new Vector3(-4.2f, 0.1f, 0.2f)
        };
        // This mesh has no offset, so it is centred on the pivot origin and turns about it.
        var leftNacelle = new MeshInstance3D
        {
            Mesh = new CylinderMesh
            {
                TopRadius = 0.7f,
                BottomRadius = 0.85f,
                Height = 2.4f
            },
            RotationDegrees = new Vector3(-90f, 0f, 0f)
        };
        leftNacelle.MaterialOverride = TacticalMaterialCatalog.ArmorChassisMaterial;
        _nacelleLeftPivot.AddChild(leftNacelle);
        // The pivots sit at x ±4.2, just past the wing tips at ±4.0 for the 8.0 wide wing box, so
        // tilting a pivot swings its nacelle about a point outboard of each tip.
        AddChild(_nacelleLeftPivot);

        // 4. Right Nacelle Tilt Pivot Hierarchy
        _nacelleRightPivot = new Node3D
        {
            Name = "NacelleRightPivot",
            Position = new Vector3(4.2f, 0.1f, 0.2f)
        };
        var rightNacelle = new MeshInstance3D
        {
            Mesh = new CylinderMesh
            {
                TopRadius = 0.7f,
                BottomRadius = 0.85f,
                Height = 2.4f
            },
            RotationDegrees = new Vector3(-90f, 0f, 0f)
        };
        rightNacelle.MaterialOverride = TacticalMaterialCatalog.ArmorChassisMaterial;
        _nacelleRightPivot.AddChild(rightNacelle);
        AddChild(_nacelleRightPivot);

        // 5. Top Center Emissive Disc
        var stab = new MeshInstance3D
        {
            Mesh = new CylinderMesh
            {
                TopRadius = 1.4f,
                BottomRadius = 1.4f,
                Height = 0.4f
            },
            Position = new Vector3(0f, 1.1f, 0.2f)
        };
        // The disc is centred 1.1 above the hull axis and offset 0.2 along Z like the wings and
        // nacelles.
        stab.MaterialOverride = TacticalMaterialCatalog.EmissiveCyanMaterial;
        AddChild(stab);
    }
}
