using Godot;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Visuals;

namespace BeltaZa.PeldaTor.Client.Visuals;

/// <summary>
/// Frame visual asset provider contract. Abstracts geometry and scene loading from simulation logic.
/// </summary>
public interface IFrameVisualAssetProvider
{
    /// <summary>
    /// Returns a new node for the role and look given. The caller decides where it goes in the
    /// scene tree.
    /// </summary>
    Node3D BuildFrameVisual(FrameRole role, in FrameVisualAppearance appearance);
}
