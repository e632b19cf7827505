using System;
using BeltaZa.PeldaTor.Core.Squadrons;
using Godot;

namespace BeltaZa.PeldaTor.Client.Visuals;

/// <summary>
/// Physical 3D decal projector representing exchangeable squadron insignia/paint applications
/// on local objects or zone tiles. Instantiates
/// a Godot 4 Decal node with generated CPU procedural texture.
/// Resolves Section 4.1 (No concrete decal resource mesh).
/// </summary>
public partial class SquadronDecalProjectorNode : Node3D
{
    private Decal? _decal;
    /// <summary>
    /// Holds the default until _Ready, so an insignia applied before the node enters the tree is
    /// kept and used when the decal is built.
    /// </summary>
    private SquadronInsignia _currentInsignia = SquadronInsignia.CreateDirectorateDefault();

    public SquadronInsignia CurrentInsignia => _currentInsignia;

    public override void _Ready()
    {
        _decal = new Decal
        {
            Name = "SquadronDecal",
            Size = new Vector3(2.5f, 2.0f, 2.5f), // Volume projection bounds
            UpperFade = 0.3f,
            LowerFade = 0.3f
        };
        AddChild(_decal);
        ApplyInsignia(_currentInsignia);
    }

    /// <summary>
    /// Dynamically regenerates decal texture and updates decal Size.
    /// </summary>
    public void ApplyInsignia(in SquadronInsignia insignia)
    {
        _currentInsignia = insignia;
        // Before _Ready there is no decal; the insignia is only stored here and gets drawn from
        // _Ready.
        if (_decal == null) return;

        // A new texture is generated on every call, with no caching.
        ImageTexture tex = SquadronInsigniaTextureGenerator.GenerateTexture(insignia);
        _decal.TextureAlbedo = tex;

        // Scale adjusts projection footprint
        float scaleFactor = Math.Clamp(insignia.ScalePercent / 100f, 0.5f, 1.5f);
        _decal.Size = new Vector3(2.5f * scaleFactor, 2.0f, 2.5f * scaleFactor);
    }
}
