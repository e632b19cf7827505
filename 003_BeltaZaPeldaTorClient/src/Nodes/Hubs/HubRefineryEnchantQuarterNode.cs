using System;
using BeltaZa.PeldaTor.Core.Hubs;
using BeltaZa.PeldaTor.Core.Zones;
using BeltaZa.PeldaTor.Client.Hud;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

/// <summary>Godot 4 Refinery Smelter & Enchanting Quarter containing industrial props, enchanting terminal props, and an animated promotional surge pillar.</summary>
public partial class HubRefineryEnchantQuarterNode : Node3D
{
    // Scene references (set automatically in _Ready)
    private MeshInstance3D _surgePillarMesh = null!;
    private StandardMaterial3D _surgePillarMaterial = null!;
    private OmniLight3D _surgeBroadcastLight = null!;
    private Label3D _publicBroadcastBanner = null!;
    private float _surgePulseTimerSeconds = 0f;
    /// <summary>
    /// Starts at 10 so the first cycle gives 10 % 7 + 9 = 12.
    /// </summary>
    private byte _demoUpgradeRank = 10;

    public ZoneFaction Faction { get; set; } = ZoneFaction.Alliance;

    /// <summary>The socket surge result from the most recent overclock upgrade action.</summary>
    public HubEnchantSurgeNotice LastSurgeNotice { get; private set; }

    public override void _Ready()
    {
        BuildSmelterAndEnchantingTerminal();
        // Boot with a starting promotional surge event at rank +12
        TriggerEnchantSurge(12, true);
    }

    public override void _Process(double delta)
    {
        // Pulse the surge light energy while the surge timer runs down
        if (_surgePulseTimerSeconds > 0 && _surgeBroadcastLight != null)
        {
            // Clamped at zero so the timer stops the pulse branch instead of going negative.
            _surgePulseTimerSeconds = MathF.Max(0f, _surgePulseTimerSeconds - (float)delta);
            // Fast sine swing of plus or minus 35 percent around 1.6 times the intensity; when the
            // timer ends the last computed energy stays in place.
            float oscillate = 1.0f + MathF.Sin(_surgePulseTimerSeconds * 14.0f) * 0.35f;
            _surgeBroadcastLight.LightEnergy = LastSurgeNotice.SurgeParticleIntensity * 1.6f * oscillate;
        }
    }

    /// <summary>Cycles the promotional upgrade rank target in hub diagnostics and automatically broadcasts the next automated surge pillar sequence.</summary>
    public HubEnchantSurgeNotice CycleAndTriggerEnchantSurge()
    {
        // Maps any rank into 9..15, e.g. 12 becomes 12 % 7 + 9 = 14, and 15 becomes 10.
        _demoUpgradeRank = (byte)(_demoUpgradeRank % 7 + 9); // Cycle ranks 9..15
        // Every other rank in the cycle reports success.
        bool success = _demoUpgradeRank != 14; // Rank 14 demonstrates a contained failure
        return TriggerEnchantSurge(_demoUpgradeRank, success);
    }

    /// <summary>Triggers automated forge pipeline visuals, surge-tinted glow overlays, and public concourse announcement nodes.</summary>
    public HubEnchantSurgeNotice TriggerEnchantSurge(byte rank, bool success)
    {
        // Stored before any visuals are touched so _Process reads the new intensity on its next
        // frame.
        LastSurgeNotice = HubEnchantSurgeEvaluator.EvaluateUpgradeSurge(rank, success);
        var surgeColor = HubConcourseArchitectureBuilder.ColorFromRgbHex(LastSurgeNotice.SurgeColorHex);

        // Reset pulsation timer to 3.0s (public broadcast tier) or 1.0s (local) to fade back to steady-state
        _surgePulseTimerSeconds = LastSurgeNotice.IsPublicBroadcastTier ? 3.0f : 1.0f;

        // These null checks matter only before _Ready builds the nodes; after that the fields are
        // set.
        if (_surgePillarMaterial != null)
        {
            // Alpha stays at 0.55 to match the translucent transparency mode set at build time.
            _surgePillarMaterial.AlbedoColor = new Color(surgeColor.R, surgeColor.G, surgeColor.B, 0.55f);
            _surgePillarMaterial.Emission = surgeColor;
            _surgePillarMaterial.EmissionEnergyMultiplier = LastSurgeNotice.SurgeParticleIntensity * 1.8f;
        }

        if (_surgePillarMesh != null)
        {
            // Scales height only, from a base of 0.6, e.g. intensity 2 gives 0.6 + 1.1 = 1.7.
            float heightScale = 0.6f + (LastSurgeNotice.SurgeParticleIntensity * 0.55f);
            _surgePillarMesh.Scale = new Vector3(1f, heightScale, 1f);
        }

        if (_surgeBroadcastLight != null)
        {
            _surgeBroadcastLight.LightColor = surgeColor;
            // Sets the starting energy at 1.8 times intensity; the pulse in _Process then takes
            // over at 1.6 times intensity.
            _surgeBroadcastLight.LightEnergy = LastSurgeNotice.SurgeParticleIntensity * 1.8f;
        }

        if (_publicBroadcastBanner != null)
        {
            string resultStr = success ? "OVERCLOCK SUCCEEDED" : "STABILITY CONTAINED (ZERO-DESTRUCTION DEGRADE)";
            string broadcastStr = LastSurgeNotice.IsPublicBroadcastTier ? "[PUBLIC CONCOURSE SURGE BROADCAST]" : "[LOCAL FORGE CALIBRATION]";
            _publicBroadcastBanner.Text = $"{broadcastStr} // TARGET RANK +{rank} {resultStr}\n" +
                                          $"SURGE INTENSITY: {LastSurgeNotice.SurgeParticleIntensity:F2}x | MINERAL INTEGRITY LOCKED [PRESS G TO SURGE]";
            _publicBroadcastBanner.Modulate = surgeColor;
        }

        return LastSurgeNotice;
    }

    private void BuildSmelterAndEnchantingTerminal()
    {
        // 1. Attach Industrial Structure Pipes & Venting Systems
        AttachProp("Column_Pipes", new Vector3(-4.5f, 0f, -5f), 0f);
        AttachProp("Column_Pipes", new Vector3(-4.5f, 0f, 5f), 0f);
        AttachProp("Prop_Vent_Big", new Vector3(-6f, 2.5f, 0f), Mathf.Pi / 2f);

        // 2. Attach Smelting Drums
        AttachProp("Prop_Barrel_Large", new Vector3(-3.2f, 0f, -3.8f), 0.2f);
        AttachProp("Prop_Barrel_Large", new Vector3(-2.4f, 0f, -4.2f), -0.4f);
        AttachProp("Prop_Barrel1", new Vector3(-3.2f, 0f, 3.8f), 0.1f);

        // 3. Attach Enchanting Terminal Desks, Computers, & Net Access Points
        AttachProp("Prop_Desk_L", new Vector3(2.2f, 0f, -3.5f), Mathf.Pi / 2f);
        AttachProp("Prop_Computer", new Vector3(2.2f, 0.92f, -3.5f), -Mathf.Pi / 2f);
        AttachProp("Prop_Crate3", new Vector3(2.5f, 0f, 3.8f), 0f);
        AttachProp("Prop_AccessPoint", new Vector3(1.8f, 0f, 0f), Mathf.Pi / 2f);

        // 4. Bioluminescent Plasma Cyan Surge Containment Column
        _surgePillarMaterial = new StandardMaterial3D
        {
            Transparency = BaseMaterial3D.TransparencyEnum.Alpha,
            AlbedoColor = new Color(0f, 0.94f, 1f, 0.55f),
            EmissionEnabled = true,
            Emission = new Color(0f, 0.94f, 1f, 1.0f),
            EmissionEnergyMultiplier = 2.4f
        };

        _surgePillarMesh = new MeshInstance3D
        {
            Name = "EnchantSurgePlasmaColumn",
            Mesh = new CylinderMesh
            {
                TopRadius = 0.65f,
                BottomRadius = 1.05f,
                Height = 4.0f,
                Material = _surgePillarMaterial
            },
            Position = new Vector3(-0.5f, 2.2f, 0f)
        };
        AddChild(_surgePillarMesh);

        _surgeBroadcastLight = new OmniLight3D
        {
            Name = "EnchantSurgeOmniLight",
            LightColor = new Color(0f, 0.94f, 1f, 1.0f),
            LightEnergy = 2.0f,
            OmniRange = 15.0f,
            Position = new Vector3(-0.5f, 3.2f, 0f)
        };
        AddChild(_surgeBroadcastLight);

        // 5. Public Concourse Broadcast Holographic Elevated Banner
        _publicBroadcastBanner = new Label3D
        {
            Name = "EnchantSurgeBroadcastBanner",
            Position = new Vector3(0f, 5.2f, 0f)
        };
        TacticalNameplateStyle.ApplyStyle(_publicBroadcastBanner, 16, new Color(1f, 0.72f, 0.18f, 1.0f), 4);
        AddChild(_publicBroadcastBanner);
    }

    private void AttachProp(string key, Vector3 pos, float yaw)
    {
        var prop = HubModularPrefabBuilder.TryCreateByKey(key, pos, yaw, Faction);
        // Props whose key is missing from the catalog are silently left out of the quarter.
        if (prop != null) AddChild(prop);
    }
}
