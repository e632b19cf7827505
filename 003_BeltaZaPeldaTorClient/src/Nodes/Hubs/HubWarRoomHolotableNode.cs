/*
 * Builds a holotable scene in code and keeps it animated and labelled. _Ready first creates the
 * pedestal, faction-tinted props, a rotating globe pivot carrying a sphere and two rings, a
 * projector light and two floating text labels, then pushes a default summary through
 * UpdateConflictSummary. _Process spins the pivot each frame and spins the outer ring on top of
 * that. UpdateConflictSummary stores the summary and, once the labels exist, rewrites the
 * telemetry text and the banner text and colour from it.
 */
using System;
using Godot;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Hubs;
using BeltaZa.PeldaTor.Core.Zones;
using BeltaZa.PeldaTor.Client.Nodes;
using BeltaZa.PeldaTor.Client.Nodes.Hubs.Prefabs;
using BeltaZa.PeldaTor.Client.Hud;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

/// <summary>
/// Faction-tinted instantiated immersive tactical holotable sculpted with war room modular assets;
/// runtime rotation and live planetary warzone strategic point telemetry label streaming active holo data.
/// </summary>
public partial class HubWarRoomHolotableNode : Node3D
{
    /// <summary>
    /// Read only when the props are created in _Ready, so it must be set before the node enters the
    /// tree; later changes do not rebuild or retint existing props.
    /// </summary>
    public ZoneFaction Faction { get; set; } = ZoneFaction.BeltaZaDirectorate;

    /// <summary>
    /// Holds the empty default until _Ready has run, since _Ready pushes the default universe
    /// summary through UpdateConflictSummary.
    /// </summary>
    public HubHolotableConflictSummary CurrentSummary { get; private set; }

    /// <summary>
    /// These four stay null until BuildHolotablePedestalAndGlobe runs, which is why _Process and
    /// UpdateConflictSummary check each one before use.
    /// </summary>
    private Node3D? _holoGlobePivot;
    private MeshInstance3D? _outerOrbitalRing;
    private Label3D? _conflictTelemetryLabel;
    private Label3D? _mothershipAlertBanner;

    public override void _Ready()
    {
        BuildHolotablePedestalAndGlobe();
        // Replaces any summary assigned before the node entered the tree, because that earlier
        // call could only store it while the labels were still null.
        UpdateConflictSummary(HubHolotableConflictSummary.ComputeDefaultUniverseSummary());
    }

    public override void _Process(double delta)
    {
        float fDelta = (float)delta;
        // The pivot turns at 0.45 rad/s, about one revolution every 14 s, independent of frame
        // rate because the step is scaled by delta.
        if (_holoGlobePivot != null) _holoGlobePivot.RotateY(fDelta * 0.45f);
        // The outer ring is a child of the pivot, so this local 0.3 rad/s spin adds to the pivot's
        // yaw rather than replacing it.
        if (_outerOrbitalRing != null) _outerOrbitalRing.RotateZ(fDelta * 0.3f);
    }

    public void UpdateConflictSummary(HubHolotableConflictSummary summary)
    {
        CurrentSummary = summary;
        if (_conflictTelemetryLabel != null)
        {
            // MathF.Round rounds midpoints to even, so a fraction of 0.734 shows 73% and an exact
            // 0.125 shows 12% rather than 13%.
            int strategicPointShieldPercent = (int)MathF.Round(summary.StrategicPointShieldFraction * 100.0f);
            _conflictTelemetryLabel.Text =
                "PLANETARY THEATRE MATRIX // LIVE TERRITORY CONTROL\n" +
                $"DD SECTORS: {summary.DirectorateZonesControlled} (#00F0FF) | FS SECTORS: {summary.SyndicateZonesControlled} (#FF3B30) | DNT/CONTESTED: {summary.NeutralOrContestedZones} (#00E676)\n" +
                $"ACTIVE STRATEGIC POINT: ZONE {summary.ActiveStrategicPointZoneId} (SECTOR 42 REACTOR) — SHIELD INTEGRITY: {strategicPointShieldPercent}%";
        }
        if (_mothershipAlertBanner != null)
        {
            // Only the banner text and Modulate change here; the colour that ApplyStyle set at
            // build time stays on the label.
            if (summary.IsMothershipSiegeActive)
            {
                _mothershipAlertBanner.Text = "ALERT // CAPITAL MOTHERSHIP CARRIER SIEGE IN PROGRESS — ALL WINGS SCRAMBLE";
                _mothershipAlertBanner.Modulate = new Godot.Color(1.0f, 0.23f, 0.19f);
            }
            else
            {
                _mothershipAlertBanner.Text = "CAPITAL FLEET STATUS // ORBITAL PATROL STANDBY — NEXT SP WINDOW T-14:20";
                _mothershipAlertBanner.Modulate = new Godot.Color(0.0f, 0.94f, 1.0f);
            }
        }
    }

    /// <summary>
    /// Every element is centred on x = 0, z = -3.2. The pedestal is 1.1 m tall at y 0.55, so it
    /// stands on y = 0. The globe centre at 2.75 with radius 1.45 keeps the sphere above the
    /// pedestal top. The labels at 5.0 and 6.1 sit above the globe.
    /// </summary>
    private void BuildHolotablePedestalAndGlobe()
    {
        var pedestalFinish = new StandardMaterial3D
        {
            AlbedoColor = new Godot.Color(0.05f, 0.08f, 0.14f),
            Metallic = 0.88f,
            Roughness = 0.28f,
            EmissionEnabled = true,
            Emission = new Godot.Color(0.0f, 0.94f, 1.0f),
            EmissionEnergyMultiplier = 0.75f
        };

        var pedestalBase = new MeshInstance3D
        {
            Name = "HolotableEmitterBase",
            Mesh = new CylinderMesh { TopRadius = 2.6f, BottomRadius = 3.1f, Height = 1.1f, Material = pedestalFinish },
            Position = new Godot.Vector3(0f, 0.55f, -3.2f)
        };
        AddChild(pedestalBase);

        // The two access points sit just outside the pedestal's 3.1 m bottom radius and are yawed
        // by plus or minus a quarter turn, while the chairs sit farther back at z -6.2 and are
        // angled slightly inward.
        AttachProp("Prop_AccessPoint", new Godot.Vector3(-3.4f, 0f, -3.2f), Mathf.Pi / 2.0f);
        AttachProp("Prop_AccessPoint", new Godot.Vector3(3.4f, 0f, -3.2f), -Mathf.Pi / 2.0f);
        AttachProp("Prop_Chair", new Godot.Vector3(-2.4f, 0f, -6.2f), 0.35f);
        AttachProp("Prop_Chair", new Godot.Vector3(2.4f, 0f, -6.2f), -0.35f);

        _holoGlobePivot = new Node3D
        {
            Name = "HolographicGlobePivot",
            Position = new Godot.Vector3(0f, 2.75f, -3.2f)
        };

        var materialHolosphere = CreateHoloMaterial(new Godot.Color(0.0f, 0.941f, 1.0f), 0.55f, 2.1f);
        var materialSyndicateRing = CreateHoloMaterial(new Godot.Color(1.0f, 0.231f, 0.188f), 0.75f, 2.4f);
        var materialFreeportRing = CreateHoloMaterial(new Godot.Color(0.0f, 0.902f, 0.463f), 0.75f, 2.2f);

        // Height is twice the radius so the mesh is a true sphere and not a squashed one.
        var sphereComponent = new MeshInstance3D
        {
            Name = "PlanetaryHoloSphere",
            Mesh = new SphereMesh { Radius = 1.45f, Height = 2.9f, Material = materialHolosphere }
        };
        _holoGlobePivot.AddChild(sphereComponent);

        // This ring keeps its fixed tilt and moves only with the pivot, unlike the outer ring,
        // which is kept in a field so _Process can spin it separately.
        var syndicateRing = new MeshInstance3D
        {
            Name = "SyndicateFrontlineRing",
            Mesh = new TorusMesh { InnerRadius = 1.75f, OuterRadius = 1.88f, Material = materialSyndicateRing },
            RotationDegrees = new Godot.Vector3(28.0f, 0.0f, 15.0f)
        };
        _holoGlobePivot.AddChild(syndicateRing);

        _outerOrbitalRing = new MeshInstance3D
        {
            Name = "FreeportNeutralOrbitRing",
            Mesh = new TorusMesh { InnerRadius = 2.05f, OuterRadius = 2.16f, Material = materialFreeportRing },
            RotationDegrees = new Godot.Vector3(-22.0f, 35.0f, 0.0f)
        };
        _holoGlobePivot.AddChild(_outerOrbitalRing);

        // Added after its children, so the whole globe assembly enters the tree together under the
        // pivot's transform.
        AddChild(_holoGlobePivot);

        var projectorLight = new OmniLight3D
        {
            Name = "HolotableProjectorLight",
            OmniRange = 11.0f,
            LightColor = new Godot.Color(0.0f, 0.94f, 1.0f),
            LightEnergy = 1.8f,
            Position = new Godot.Vector3(0f, 2.8f, -3.2f)
        };
        AddChild(projectorLight);

        _conflictTelemetryLabel = new Label3D
        {
            Name = "HolotableConflictReadout",
            Position = new Godot.Vector3(0f, 5.0f, -3.2f)
        };
        TacticalNameplateStyle.ApplyStyle(_conflictTelemetryLabel, targetLineHeight: 14, textColor: new Godot.Color(0.0f, 0.94f, 1.0f));
        AddChild(_conflictTelemetryLabel);

        _mothershipAlertBanner = new Label3D
        {
            Name = "MothershipSiegeAlertBanner",
            Position = new Godot.Vector3(0f, 6.1f, -3.2f)
        };
        TacticalNameplateStyle.ApplyStyle(_mothershipAlertBanner, targetLineHeight: 16, textColor: new Godot.Color(1.0f, 0.72f, 0.18f));
        AddChild(_mothershipAlertBanner);
    }

    private void AttachProp(string key, Godot.Vector3 localPosition, float yawRadians)
    {
        // When the builder returns null, nothing is added, so an unknown key leaves the table
        // without that prop and raises no error.
        var prefab = HubModularPrefabBuilder.TryCreateByKey(key, localPosition, yawRadians, Faction);
        if (prefab != null) AddChild(prefab);
    }

    /// <summary>
    /// Alpha applies only to the albedo, and the Alpha transparency mode is what makes it visible.
    /// The emission uses the opaque colour, so the glow stays at full strength while the body is
    /// see-through.
    /// </summary>
    private static StandardMaterial3D CreateHoloMaterial(Godot.Color color, float alpha, float energy)
    {
        return new StandardMaterial3D
        {
            Transparency = BaseMaterial3D.TransparencyEnum.Alpha,
            AlbedoColor = new Godot.Color(color.R, color.G, color.B, alpha),
            Metallic = 0.2f,
            Roughness = 0.1f,
            EmissionEnabled = true,
            Emission = color,
            EmissionEnergyMultiplier = energy
        };
    }
}
