/*
 * Places a docking gate in the scene. Its exported hub id, faction and capture radius configure
 * it, and _Ready builds two emissive rings, a point light and a name label, all sized from the
 * capture radius and coloured by the faction. _Process spins the two rings in opposite directions
 * every frame. HubId wraps HubIdValue for catalog lookups, such as the one DockingModeCoordinator
 * makes. The visuals are built once from the values present at _Ready, so changing the properties
 * later does not rebuild them.
 */
using BeltaZa.PeldaTor.Core.Hubs;
using BeltaZa.PeldaTor.Core.Zones;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

public partial class DockingTractorGateNode : Node3D
{
    [Export] public uint HubIdValue { get; set; } = 10u;
    [Export] public ZoneFaction Faction { get; set; } = ZoneFaction.BeltaZaDirectorate;
    /// <summary>
    /// Here the radius only scales the visuals. With the default of 75, the main ring spans radii
    /// 26.25 to 31.5, the halo 18.75 to 24, the light reaches 112.5 and the label sits 33.75 up.
    /// </summary>
    [Export] public float CaptureRadiusMeters { get; set; } = 75.0f;

    private MeshInstance3D? _primaryTorus;
    private MeshInstance3D? _secondaryTorus;

    public SpaceportHubId HubId => new(HubIdValue);

    public override void _Ready()
    {
        BuildTractorGateVisuals();
    }

    public override void _Process(double delta)
    {
        // Multiplying the rate by the frame time keeps the spin independent of frame rate at 0.5
        // rad/s. The halo turns the other way at 0.75 of that speed, which is 0.375 rad/s.
        float rotationSpeedRad = 0.5f * (float)delta; // slow, threatening rotation
        if (_primaryTorus is not null)
        {
            _primaryTorus.RotateZ(rotationSpeedRad);
        }
        if (_secondaryTorus is not null)
        {
            _secondaryTorus.RotateZ(-rotationSpeedRad * 0.75f);
        }
    }

    private void BuildTractorGateVisuals()
    {
        // Any faction other than the two named ones gets the default colour.
        Color factionColor = Faction switch
        {
            ZoneFaction.BeltaZaDirectorate => new Color(0.0f, 0.85f, 1.0f, 1.0f), // Cyan
            ZoneFaction.SovereignSyndicate => new Color(1.0f, 0.25f, 0.15f, 1.0f), // Red/Amber
            _ => new Color(0.0f, 0.9f, 0.46f, 1.0f) // Teal
        };

        // Center gravity well torus
        var torusMaterial = new StandardMaterial3D
        {
            AlbedoColor = new Color(0.08f, 0.11f, 0.16f, 1.0f), // Dark Metallic interior
            Metallic = 0.9f,
            Roughness = 0.25f,
            EmissionEnabled = true,
            Emission = factionColor,
            EmissionEnergyMultiplier = 1.5f
        };

        var ringMesh = new TorusMesh
        {
            InnerRadius = CaptureRadiusMeters * 0.35f,
            OuterRadius = CaptureRadiusMeters * 0.42f,
            Material = torusMaterial
        };

        // A torus mesh lies flat around the Y axis, and the quarter turn about X points its axis
        // along Z. That way RotateZ in _Process spins the ring in its own plane.
        _primaryTorus = new MeshInstance3D
        {
            Name = "PrimaryTractorRing",
            Mesh = ringMesh,
            Rotation = new Vector3(Mathf.Pi / 2.0f, 0.0f, 0.0f)
        };
        AddChild(_primaryTorus);

        // Outer halo emission torus
        var outerHaloMaterial = new StandardMaterial3D
        {
            AlbedoColor = new Color(factionColor.R, factionColor.G, factionColor.B, 0.35f),
            Transparency = BaseMaterial3D.TransparencyEnum.Alpha,
            EmissionEnabled = true,
            Emission = factionColor,
            EmissionEnergyMultiplier = 2.2f
        };

        var outerHaloMesh = new TorusMesh
        {
            InnerRadius = CaptureRadiusMeters * 0.25f,
            OuterRadius = CaptureRadiusMeters * 0.32f,
            Material = outerHaloMaterial
        };

        // The halo sits a fixed 25 units along -Z, and this offset does not scale with the capture
        // radius, unlike the ring sizes.
        _secondaryTorus = new MeshInstance3D
        {
            Name = "SecondaryEnergyHalo",
            Mesh = outerHaloMesh,
            Position = new Vector3(0.0f, 0.0f, -25.0f), // step ahead inside the torus
            Rotation = new Vector3(Mathf.Pi / 2.0f, 0.0f, 0.0f)
        };
        AddChild(_secondaryTorus);

        // OmniLight3D defining docking beacon radiation range
        var beaconLight = new OmniLight3D
        {
            Name = "TractorBeaconLight",
            LightColor = factionColor,
            LightEnergy = 3.5f,
            OmniRange = CaptureRadiusMeters * 1.5f
        };
        AddChild(beaconLight);

        // Name label
        string hubName = SpaceportHubCatalog.TryGetHub(HubId, out var hubDef) && hubDef is not null
            ? hubDef.HubName
            : $"Spaceport Hub {HubIdValue}";

        // If the hub is not in the catalog, the label falls back to a generic name built from the
        // raw id.
        var nameLabel = new Label3D
        {
            Name = "TractorGateLabel",
            Text = $"Tractor Approach // {hubName}",
            Position = new Vector3(0.0f, CaptureRadiusMeters * 0.45f, 0.0f)
        };
        Hud.TacticalNameplateStyle.ApplyStyle(nameLabel, 16, factionColor, 4);
        AddChild(nameLabel);
    }
}
