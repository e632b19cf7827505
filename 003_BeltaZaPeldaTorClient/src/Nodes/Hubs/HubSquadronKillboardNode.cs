/*
 * Builds a hub interior in code and moves a pilot between fast-transit pads. `_Ready` attaches
 * three child groups in turn: a squadron hall with faction-coloured banners and a killboard label,
 * a row of observation-deck windows, and one glowing disc with a prompt label for each pad in
 * `HubFastTransitResolver.AllPads`. `TryExecuteFastTransit` asks the same resolver for a pad at
 * the pilot's position and falls back to a pad chosen from the last one used. It then records that
 * pad and teleports the pilot to its arrival point.
 */
using Godot;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Core.Hubs;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

/// <summary>
/// Squadron Hall station with a Planetary Ace Pilot killboard,
/// the forward Airspace Observation Deck viewport, and T-key fast-transit pads.
/// </summary>
public partial class HubSquadronKillboardNode : Node3D
{
    /// <summary>
    /// The builders read this in `_Ready` for the banner colour and every prop, so it must be set
    /// before the node enters the tree. Changing it later rebuilds nothing.
    /// </summary>
    public ZoneFaction Faction { get; set; } = ZoneFaction.ConcordiumReach;

    /// <summary>
    /// These two labels are assigned only by the builders and stay null until `_Ready` has run.
    /// </summary>
    private Label3D _aceKillboardLabel;
    private Label3D _observationDeckBanner;
    /// <summary>
    /// Null until the first successful transit, then overwritten on each one. The fallback branch
    /// reads it to pick the next pad.
    /// </summary>
    public HubFastTransitPadSpec? LastActivatedTransitPad { get; private set; }

    public override void _Ready()
    {
        BuildSquadronHallAndKillboard();
        BuildAirspaceObservationDeck();
        BuildFastTransitPads();
    }

    /// <summary>Teleports the pilot to the resolved fast-transit pad, or cycles through the pads when none resolves.</summary>
    public bool TryExecuteFastTransit(PilotCharacterNode pilot)
    {
        // With no pilot, nothing is recorded and no teleport happens.
        if (pilot is null)
        {
            return false;
        }

        var pilotPosition = pilot.GlobalPosition;
        // The resolver works with `System.Numerics` vectors, so the Godot position is copied
        // component by component.
        if (!HubFastTransitResolver.TryResolveTransit(new System.Numerics.Vector3(pilotPosition.X, pilotPosition.Y, pilotPosition.Z), out var pad))
        {
            var cyclePads = HubFastTransitResolver.AllPads;
            // When no pad resolves, the index is the last pad's `PadId` modulo the pad count. With
            // no earlier transit it is 0. For example, with 4 pads and a last `PadId` of 6, index
            // 2 is used.
            var index = LastActivatedTransitPad.HasValue
                ? (int)(LastActivatedTransitPad.Value.PadId % (uint)cyclePads.Length)
                : 0;
            pad = cyclePads[index];
        }

        // This is recorded before the teleport, so the fallback on the next call uses this pad's
        // id.
        LastActivatedTransitPad = pad;
        pilot.TeleportTo(new Vector3(pad.ArrivalPosition.X, pad.ArrivalPosition.Y, pad.ArrivalPosition.Z));
        return true;
    }

    private void BuildSquadronHallAndKillboard()
    {
        // Prop offsets below are relative to this station root, placed 28 units along +Z from the
        // hub origin.
        var station = new Node3D { Name = "SquadronHallStation", Position = new Vector3(0f, 0f, 28f) };
        AttachProp(station, "Prop_AccessPoint", new Vector3(-3.8f, 0f, -2f), 0f);
        AttachProp(station, "Prop_AccessPoint", new Vector3(3.8f, 0f, -2f), 0f);
        AttachProp(station, "Prop_Computer", new Vector3(0f, 0.9f, -1.5f), 0f);
        AttachProp(station, "Prop_Desk_Medium", new Vector3(0f, 0f, -1.5f), 0f);
        // The lockers use yaw π, which turns them half a circle relative to the desk props.
        AttachProp(station, "Prop_Locker", new Vector3(-6.2f, 0f, 2.5f), Mathf.Pi);
        AttachProp(station, "Prop_Locker", new Vector3(-5f, 0f, 2.5f), Mathf.Pi);
        AttachProp(station, "Prop_Locker", new Vector3(5f, 0f, 2.5f), Mathf.Pi);
        AttachProp(station, "Prop_Locker", new Vector3(6.2f, 0f, 2.5f), Mathf.Pi);
        AttachProp(station, "Prop_Chair", new Vector3(-2.2f, 0f, 0.5f), 0.25f);
        AttachProp(station, "Prop_Chair", new Vector3(2.2f, 0f, 0.5f), -0.25f);

        var heraldryColor = ResolveFactionBannerColor(Faction);
        // One material instance is shared by both banners, so editing it at runtime changes both.
        // The albedo is the heraldry colour darkened by 0.35, while the emission uses the full
        // colour.
        var bannerMaterial = new StandardMaterial3D
        {
            AlbedoColor = heraldryColor.Darkened(0.35f),
            Metallic = 0.4f,
            Roughness = 0.5f,
            EmissionEnabled = true,
            Emission = heraldryColor,
            EmissionEnergyMultiplier = 1.35f
        };

        var bannerLeft = new MeshInstance3D
        {
            Name = "SquadronHeraldryBannerWest",
            Position = new Vector3(-5.5f, 4.5f, 3.2f),
            Mesh = new BoxMesh { Size = new Vector3(1.6f, 4.2f, 0.08f), Material = bannerMaterial }
        };
        station.AddChild(bannerLeft);
        var bannerRight = new MeshInstance3D
        {
            Name = "SquadronHeraldryBannerEast",
            Position = new Vector3(5.5f, 4.5f, 3.2f),
            Mesh = new BoxMesh { Size = new Vector3(1.6f, 4.2f, 0.08f), Material = bannerMaterial }
        };
        station.AddChild(bannerRight);

        _aceKillboardLabel = new Label3D
        {
            Name = "AcePilotKillboardDisplay",
            Text = "SQUADRON HALL // PLANETARY ACE KILLBOARD & BRIGADE WAR LEDGER\n" +
                   "#1 [DD-1st] CDR. VEX (TALON I-FRAME) — 148 KILLS | 42,800 WAR FAME\n" +
                   "#2 [FS-RED] CAPT. KAEL (VIPER I-FRAME) — 139 KILLS | 39,450 WAR FAME\n" +
                   "#3 [DD-AEGIS] LT. SORA (AEGIS M-FRAME) — 94 KILLS | 36,120 SUPPORT FAME",
            Position = new Vector3(0f, 5.2f, 3.5f)
        };
        TacticalNameplateStyle.ApplyStyle(_aceKillboardLabel, 14, new Color(0f, 0.94f, 1f, 1f), 4);
        station.AddChild(_aceKillboardLabel);
        AddChild(station);
    }

    private void BuildAirspaceObservationDeck()
    {
        var station = new Node3D { Name = "AirspaceObservationDeckStation", Position = new Vector3(0f, 4f, -48f) };
        // Offsets −2 to 2 times 4 place five window pairs at x = −8, −4, 0, 4 and 8. Each pair has
        // a platform window at z 0 and a wall window at z −4.
        for (var offset = -2; offset <= 2; offset++)
        {
            var x = offset * 4f;
            AttachProp(station, "Platform_Window_Wide", new Vector3(x, 0f, 0f), 0f);
            AttachProp(station, "WallWindow_Straight", new Vector3(x, 0f, -4f), 0f);
        }

        _observationDeckBanner = new Label3D
        {
            Name = "ObservationDeckViewportBanner",
            Text = "FORWARD AIRSPACE OBSERVATION BRIDGE // ARMORED GLASS VIEWPORT\n" +
                   "EXTERIOR FLIGHT DECK TRAFFIC: ACTIVE | WARP GATE CORRIDOR TELEMETRY: GREEN",
            Position = new Vector3(0f, 3.8f, -2.5f)
        };
        TacticalNameplateStyle.ApplyStyle(_observationDeckBanner, 14, new Color(0f, 0.90f, 0.46f, 1f), 4);
        station.AddChild(_observationDeckBanner);
        AddChild(station);
    }

    private void BuildFastTransitPads()
    {
        var network = new Node3D { Name = "FastTransitPadNetwork" };
        // All pad discs share this single material.
        var cyanPadMaterial = new StandardMaterial3D
        {
            AlbedoColor = new Color(0f, 0.94f, 1f, 1f),
            Metallic = 0.85f,
            Roughness = 0.2f,
            EmissionEnabled = true,
            Emission = new Color(0f, 0.94f, 1f, 1f),
            EmissionEnergyMultiplier = 2f
        };

        foreach (var spec in HubFastTransitResolver.AllPads)
        {
            var padRoot = new Node3D
            {
                Name = $"FastTransitPad_{spec.SourceDistrict}",
                Position = new Vector3(spec.PadPosition.X, spec.PadPosition.Y, spec.PadPosition.Z)
            };
            // The disc is raised by 0.04, half its 0.08 height, so its base sits at the pad root's
            // height.
            var pad = new MeshInstance3D
            {
                Name = "TransitPadEmitterDisc",
                Position = new Vector3(0f, 0.04f, 0f),
                Mesh = new CylinderMesh { TopRadius = 1.4f, BottomRadius = 1.55f, Height = 0.08f, Material = cyanPadMaterial }
            };
            padRoot.AddChild(pad);
            // This label sits 1.75 above the pad root, and its text is the pad spec's label
            // followed by the key prompt.
            var label = new Label3D
            {
                Name = "TransitPadPromptLabel",
                Text = spec.Label + "\n[STEP ON PAD & PRESS T]",
                Position = new Vector3(0f, 1.75f, 0f)
            };
            TacticalNameplateStyle.ApplyStyle(label, 14, new Color(0f, 0.94f, 1f, 1f), 3);
            padRoot.AddChild(label);
            network.AddChild(padRoot);
        }

        AddChild(network);
    }

    private void AttachProp(Node3D parent, string key, Vector3 pos, float yaw)
    {
        // When the prefab builder returns null for a key, the prop is left out and no error is
        // raised.
        var prop = HubModularPrefabBuilder.TryCreateByKey(key, pos, yaw, Faction);
        if (prop is not null)
        {
            parent.AddChild(prop);
        }
    }

    /// <summary>
    /// Any faction not listed falls back to the same cyan as `ConcordiumReach`.
    /// </summary>
    private static Color ResolveFactionBannerColor(ZoneFaction faction) => faction switch
    {
        ZoneFaction.TaoCommand => new Color(0f, 0.90f, 0.46f, 1f),
        ZoneFaction.ConcordiumReach => new Color(0f, 0.94f, 1f, 1f),
        ZoneFaction.SovereignSyndicate => new Color(1f, 0.23f, 0.19f, 1f),
        _ => new Color(0f, 0.94f, 1f, 1f)
    };
}
