using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Visuals;
using Godot;

namespace BeltaZa.PeldaTor.Client.Visuals;

/// <summary>
/// Deterministic visual asset mapping that tries to resolve physical GLB/PackedScene files first
/// (following CatalogArtifactPath template) and gracefully falls back to tactical procedural geometry.
/// </summary>
public sealed class CompositeFrameVisualAssetProvider : IFrameVisualAssetProvider
{
    /// <summary>
    /// One shared instance; the provider keeps no per-call state.
    /// </summary>
    public static CompositeFrameVisualAssetProvider Shared { get; } = new CompositeFrameVisualAssetProvider();

    Node3D IFrameVisualAssetProvider.BuildFrameVisual(FrameRole role, in FrameVisualAppearance appearance)
    {
        return BuildFrameVisual(role, appearance);
    }

    public Node3D BuildFrameVisual(FrameRole role, in FrameVisualAppearance appearance)
    {
        // Resolve base path: res://Assets/Frames/{Role}/{ArmorVisualMeshId}
        string tscnPath = $"res://Assets/Frames/{role}/{appearance.ArmorVisualMeshId}.tscn";
        string glbPath = $"res://Assets/Frames/{role}/{appearance.ArmorVisualMeshId}.glb";

        // A .tscn asset takes priority over a .glb with the same mesh id, and the procedural hull
        // is used only when neither exists or neither instantiates as a Node3D.
        if (ResourceLoader.Exists(tscnPath))
        {
            if (GD.Load<PackedScene>(tscnPath)?.Instantiate() is Node3D scene)
            {
                // Sockets are added only where the asset lacks them, so sockets authored in the
                // asset keep their placement.
                ProceduralFrameMeshFactory.AttachDefaultSockets(scene, role);
                return scene;
            }
        }

        if (ResourceLoader.Exists(glbPath))
        {
            if (GD.Load<PackedScene>(glbPath)?.Instantiate() is Node3D scene)
            {
                ProceduralFrameMeshFactory.AttachDefaultSockets(scene, role);
                return scene;
            }
        }

        // Procedural hull fallback (high-fidelity sci-fi tactical geometry)
        return ProceduralFrameMeshFactory.BuildRoleHull(role, appearance);
    }
}
