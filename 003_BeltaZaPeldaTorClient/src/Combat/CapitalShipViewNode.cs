/*
 * Builds the capital ship's visuals when the node enters the scene tree: `_Ready` creates sixteen
 * box meshes as subsystem parts and one translucent sphere as the absorption barrier, all added as
 * children. The barrier starts hidden. Its material is kept in a field so the sphere's look can be
 * changed after setup.
 */
using BeltaZa.PeldaTor.Core.Combat;
using Godot;

namespace BeltaZa.PeldaTor.Client.Combat;

/// <summary>
/// Procedural capital ship view assembled from pooled subsystem meshes.
/// Features subsystem mesh pooling and a projected absorption barrier sphere.
/// </summary>
public partial class CapitalShipViewNode : Node3D
{
    // Hull and barrier colors
    private static readonly Color HullNavy = new Color(0.08f, 0.12f, 0.18f, 1.0f);
    private static readonly Color DestroyedWreck = new Color(0.12f, 0.05f, 0.05f, 1.0f);
    private static readonly Color BarrierCyan = new Color(0.00f, 0.941f, 1.00f, 0.35f);
    private static readonly Color CoreOverloadCrimson = new Color(1.00f, 0.09f, 0.27f, 0.90f);

    /// <summary>
    /// The length 16 must match the loop bound in InitializeSubsystemMeshes; a larger array leaves
    /// null slots, and a smaller one throws IndexOutOfRangeException.
    /// </summary>
    private readonly MeshInstance3D[] _partMeshes = new MeshInstance3D[16];
    private MeshInstance3D? _barrierSphere;
    private StandardMaterial3D? _barrierMaterial;

    public override void _Ready()
    {
        InitializeSubsystemMeshes();
        InitializeBarrierSphere();
    }

    private void InitializeSubsystemMeshes()
    {
        // Pre-allocate 16 subsystem mesh nodes at startup so none are created at runtime
        for (int i = 0; i < 16; i++)
        {
            // Each part gets its own material instance, so recoloring one part leaves the other
            // fifteen unchanged.
            var material = new StandardMaterial3D
            {
                AlbedoColor = HullNavy,
                Metallic = 0.85f,
                Roughness = 0.25f,
            };

            var meshInstance = new MeshInstance3D
            {
                Name = $"SubsystemPart_{i}",
                Mesh = new BoxMesh { Size = new Vector3(8.0f, 4.0f, 8.0f) },
                MaterialOverride = material,
            };

            _partMeshes[i] = meshInstance;
            AddChild(meshInstance);
        }
    }

    private void InitializeBarrierSphere()
    {
        // Alpha transparency makes BarrierCyan's 0.35 alpha show. With culling disabled, the back
        // faces render too, so the sphere stays visible from inside.
        _barrierMaterial = new StandardMaterial3D
        {
            Transparency = BaseMaterial3D.TransparencyEnum.Alpha,
            AlbedoColor = BarrierCyan,
            ShadingMode = BaseMaterial3D.ShadingModeEnum.Unshaded,
            CullMode = BaseMaterial3D.CullModeEnum.Disabled,
        };

        // Height is twice the radius, which gives a round sphere 220 units across.
        _barrierSphere = new MeshInstance3D
        {
            Name = "AbsorptionBarrierSphere",
            Mesh = new SphereMesh { Radius = 110.0f, Height = 220.0f },
            MaterialOverride = _barrierMaterial,
            Visible = false,
        };

        AddChild(_barrierSphere);
    }
}
