/*
 * Builds one glowing seasonal warp gate under this node and drives it each frame. Initialize
 * places the gate, picks the theme and destination name, then builds the ring, inner disc and
 * billboard label. _Process keeps the ring spinning. TryTriggerWarp checks whether a player is
 * close enough to warp and always hands back the destination name.
 */
using System;
using BeltaZa.PeldaTor.Core.LiveOps;
using Godot;

namespace BeltaZa.PeldaTor.Client.LiveOps;

/// <summary>
/// Event Warp Gate Portal that players physically fly through
/// to migrate between Stratos Hub and event Airspaces.
/// Renders an emissive glowing gate, seasonal color themes, a spin animation and a destination label.
/// </summary>
public partial class SeasonalWarpPortalNode : Node3D
{
    public string DestinationAirspace { get; private set; } = "Glacial Hollows";
    public SeasonalEventKind EventTheme { get; private set; } = SeasonalEventKind.WinterFest;

    private const float TriggerRadiusMeters = 18.0f;
    private MeshInstance3D? _ringMesh;
    private MeshInstance3D? _discMesh;
    private Label3D? _portalLabel;
    private float _portalRotation = 0f;

    public void Initialize(Vector3 spawnPosition, SeasonalEventKind theme = SeasonalEventKind.WinterFest)
    {
        GlobalPosition = spawnPosition;
        EventTheme = theme;
        // Every theme other than Halloween, including LunarNewYear and None, maps to Glacial
        // Hollows.
        DestinationAirspace = theme == SeasonalEventKind.Halloween ? "Phantom Asteroid Belt" : "Glacial Hollows";
        BuildPortalGeometry();
    }

    private void BuildPortalGeometry()
    {
        // Geometry is built only once. A later Initialize call updates the theme and destination,
        // but the ring, disc and label keep their first colors and text.
        if (_ringMesh != null) return;

        Color portalColor = EventTheme switch
        {
            SeasonalEventKind.Halloween => new Color(1.0f, 0.45f, 0.05f, 1.0f), // Spooky Orange
            SeasonalEventKind.LunarNewYear => new Color(1.0f, 0.15f, 0.15f, 1.0f), // Lucky Red
            _ => new Color(0.4f, 0.85f, 1.0f, 1.0f) // Winter Sapphire Blue
        };

        // 1. Glowing portal toroidal gate frame
        var torus = new TorusMesh { InnerRadius = 14.0f, OuterRadius = 16.5f, Rings = 24, RingSegments = 16 };
        var ringMat = new StandardMaterial3D
        {
            AlbedoColor = portalColor,
            EmissionEnabled = true,
            Emission = portalColor * 1.5f,
            Roughness = 0.2f
        };
        // A TorusMesh lies flat around the Y axis. Turning it 90 degrees about X stands the gate
        // upright, facing along Z.
        _ringMesh = new MeshInstance3D { Mesh = torus, MaterialOverride = ringMat, RotationDegrees = new Vector3(90, 0, 0) };
        AddChild(_ringMesh);

        // 2. Translucent inner warp plane (represents crossing threshold area)
        var disc = new CylinderMesh { TopRadius = 13.8f, BottomRadius = 13.8f, Height = 0.2f, RadialSegments = 24 };
        var discMat = new StandardMaterial3D
        {
            Transparency = BaseMaterial3D.TransparencyEnum.Alpha,
            AlbedoColor = new Color(portalColor.R, portalColor.G, portalColor.B, 0.35f),
            EmissionEnabled = true,
            Emission = portalColor * 0.8f
        };
        // The disc gets the same upright turn. Its 13.8 radius sits just inside the ring's 14.0
        // inner radius.
        _discMesh = new MeshInstance3D { Mesh = disc, MaterialOverride = discMat, RotationDegrees = new Vector3(90, 0, 0) };
        AddChild(_discMesh);

        // 3. Portal Badge Text Label
        _portalLabel = new Label3D
        {
            Text = $"EVENT WARP // {DestinationAirspace.ToUpperInvariant()}",
            FontSize = 26,
            OutlineSize = 6,
            Modulate = portalColor,
            Position = new Vector3(0f, 20f, 0f),
            Billboard = BaseMaterial3D.BillboardModeEnum.Enabled
        };
        AddChild(_portalLabel);
    }

    public override void _Process(double delta)
    {
        // Smoothly spin gate frame
        _portalRotation += (float)delta * 0.8f;
        if (_ringMesh != null)
        {
            // The whole Basis is rebuilt each frame as the upright tilt times a spin about the
            // local axis. Adding rotation instead would pile onto the tilt. At 0.8 rad/s, one turn
            // takes about 7.9 seconds.
            _ringMesh.Basis = new Basis(Vector3.Right, Mathf.Pi / 2f) * new Basis(Vector3.Up, _portalRotation);
        }
    }

    public bool TryTriggerWarp(Vector3 playerPosition, out string destinationAirspace)
    {
        destinationAirspace = DestinationAirspace;
        // The check is a sphere around the gate's centre, not the disc plane. A player exactly 18
        // m away still triggers the warp.
        if (GlobalPosition.DistanceTo(playerPosition) <= TriggerRadiusMeters)
        {
            return true;
        }

        return false;
    }
}
