using System;
using System.Numerics;
using Godot;
using Vector3 = System.Numerics.Vector3;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Tactical holographic slot ghost for Fleet Command follower formations.
/// Projects a pulsating 3D holographic box at the ideal formation coordinate
/// to guide manual squadron alignment and fine-tune adherence to convoy slots.
/// </summary>
public partial class FormationSlotGhostNode : Node3D
{
    private MeshInstance3D? _ghostBox;
    private StandardMaterial3D? _ghostMaterial;
    private float _pulsePhase;

    private static readonly Color CyanGhost = new(0.0f, 0.941f, 1.0f, 0.45f);
    private static readonly Color EmeraldLocked = new(0.0f, 0.9f, 0.46f, 0.85f);

    public bool IsInFormation { get; set; }

    public float DistanceToSlot { get; set; }

    public override void _Ready()
    {
        _ghostMaterial = new StandardMaterial3D
        {
            ShadingMode = BaseMaterial3D.ShadingModeEnum.Unshaded,
            Transparency = BaseMaterial3D.TransparencyEnum.Alpha,
            AlbedoColor = CyanGhost,
            CullMode = BaseMaterial3D.CullModeEnum.Disabled
        };

        var box = new BoxMesh
        {
            Size = new Godot.Vector3(8f, 4f, 12f),
            Material = _ghostMaterial
        };

        _ghostBox = new MeshInstance3D
        {
            Name = "GhostWireframe",
            Mesh = box
        };
        AddChild(_ghostBox);
    }

    public void UpdateSlotState(Vector3 idealSlotPos, bool isInFormation, float distanceToSlot)
    {
        GlobalPosition = new Godot.Vector3(idealSlotPos.X, idealSlotPos.Y, idealSlotPos.Z);
        IsInFormation = isInFormation;
        DistanceToSlot = distanceToSlot;
    }

    public override void _Process(double delta)
    {
        // Nothing is built until _Ready runs. Until then, frames are skipped.
        if (_ghostMaterial == null || _ghostBox == null)
        {
            return;
        }

        // In formation the pulse runs twice as fast, marking the locked state together with the
        // color change.
        _pulsePhase += (float)delta * (IsInFormation ? 3.0f : 1.5f);
        // The pulse swings between 0.2 and 1.0, so the marker stays faintly visible even at its
        // lowest point.
        float pulse = 0.6f + 0.4f * MathF.Sin(_pulsePhase);

        if (IsInFormation)
        {
            // Emerald solid lock when inside tactical slot threshold
            _ghostMaterial.AlbedoColor = new Color(
                EmeraldLocked.R,
                EmeraldLocked.G,
                EmeraldLocked.B,
                0.35f * pulse);
            // The marker shrinks to 85% when locked, so the ship can be seen settled inside the
            // box.
            _ghostBox.Scale = new Godot.Vector3(0.85f, 0.85f, 0.85f);
        }
        else
        {
            // Cyan holographic guide with alpha scaling based on separation distance
            float alpha = System.Math.Clamp(1.0f - (DistanceToSlot / 150.0f), 0.15f, 0.70f);
            _ghostMaterial.AlbedoColor = new Color(
                CyanGhost.R,
                CyanGhost.G,
                CyanGhost.B,
                alpha * pulse);
            _ghostBox.Scale = Godot.Vector3.One;
        }
    }
}
