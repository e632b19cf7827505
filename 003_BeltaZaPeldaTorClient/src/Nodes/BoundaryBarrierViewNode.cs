/*
 * Sizes the child box mesh named BarrierMesh to the exported barrier dimensions once the node is
 * ready.
 */
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Lightweight presentation node representing boundary zone edges.
/// </summary>
[Tool]
public partial class BoundaryBarrierViewNode : Node3D
{
    private MeshInstance3D? _barrierMeshInstance;

    [Export]
    public Vector3 BarrierSizeMeters { get; set; } = new Vector3(4000f, 1500f, 4f);

    [Export]
    public Color BarrierColor { get; set; } = new Color(1f, 0.72f, 0.18f, 0.85f);

    public override void _Ready()
    {
        _barrierMeshInstance = GetNodeOrNull<MeshInstance3D>("BarrierMesh");
        // A missing child or a non-box mesh is skipped silently, leaving the mesh at its authored
        // size.
        if (_barrierMeshInstance?.Mesh is BoxMesh box)
        {
            box.Size = BarrierSizeMeters;
        }
    }
}
