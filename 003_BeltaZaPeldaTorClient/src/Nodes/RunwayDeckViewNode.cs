/*
 * Sizes a runway's physics box and visual box to the exported length, width and thickness once the
 * node is ready, and because of [Tool] this also runs in the editor. It finds TarmacBody, then its
 * CollisionShape3D and TarmacMesh children; any missing node or non-box shape is skipped without
 * error.
 */
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

[Tool]
public partial class RunwayDeckViewNode : Node3D
{
    [Export] public float RunwayLengthMeters { get; set; } = 6000f;
    [Export] public float RunwayWidthMeters { get; set; } = 500f;
    [Export] public float RunwayThicknessMeters { get; set; } = 4f;

    private StaticBody3D? _tarmacBody;
    private CollisionShape3D? _collisionShape;
    private MeshInstance3D? _tarmacMesh;

    public override void _Ready()
    {
        _tarmacBody = GetNodeOrNull<StaticBody3D>("TarmacBody");
        _collisionShape = _tarmacBody?.GetNodeOrNull<CollisionShape3D>("CollisionShape3D");
        _tarmacMesh = _tarmacBody?.GetNodeOrNull<MeshInstance3D>("TarmacMesh");

        // Runs only here, so changing the exported sizes later does not resize anything until
        // _Ready runs again.
        ApplyDimensions();
    }

    private void ApplyDimensions()
    {
        // Axis order is X width, Y thickness, Z length; the defaults give 500 x 4 x 6000.
        var size = new Vector3(RunwayWidthMeters, RunwayThicknessMeters, RunwayLengthMeters);

        // Scale the physics collider
        if (_collisionShape?.Shape is BoxShape3D boxCollider)
        {
            boxCollider.Size = size;
        }

        // Scale the visual mesh
        if (_tarmacMesh?.Mesh is BoxMesh boxMesh)
        {
            boxMesh.Size = size;
        }
    }
}
