/*
 * Builds a firing-range bay in the hub from prefab props, two translucent lane shields, three
 * target dummies, a pulsing light and a telemetry label, then fires one calibration salvo when
 * ready. Each salvo hands its weapon figures to HubFiringRangeEvaluator at a fixed 20 m range,
 * keeps the result, prints it on the label and restarts a 0.45 s light pulse that _Process fades
 * out. CycleAndExecuteCalibrationPreset steps through three fixed presets. The label and light
 * exist only after the build step, so a salvo run before _Ready still stores its result but writes
 * no text.
 */
using System;
using Godot;
using BeltaZa.PeldaTor.Core.Hubs;
using BeltaZa.PeldaTor.Core.Zones;
using BeltaZa.PeldaTor.Client.Hud;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

public partial class HubFiringRangeBayNode : Node3D
{
    /// <summary>
    /// Every prop and drone prefab call reads Faction, so it has to be set before the node enters
    /// the tree for the built bay to use it.
    /// </summary>
    public ZoneFaction Faction { get; set; } = ZoneFaction.Heritage;

    private Label3D _telemetryHoloscreenLabel = null!;
    private OmniLight3D _muzzleFlashPulseLight = null!;
    /// <summary>
    /// Seconds left in the current light pulse; at zero _Process stops changing the light energy.
    /// </summary>
    private float _pulseFlashRemainingSeconds;
    /// <summary>
    /// Starts at 0 to match the salvo _Ready fires, so the first cycle moves on to preset 1.
    /// </summary>
    private int _calibrationPresetIndex = 0;
    
    public HubFiringRangeResult? LastCalibrationResult { get; private set; }

    public override void _Ready()
    {
        BuildFiringLanesAndTargetDummies();
        // Same figures as preset 0 below; it runs after the build so the label already exists to
        // receive the text.
        ExecuteCalibrationSalvo(48f, 0.14f, 320f, 4, 1.8f, 2.1f, 0.15f);
    }

    public override void _Process(double delta)
    {
        if (_pulseFlashRemainingSeconds > 0 && _muzzleFlashPulseLight != null)
        {
            // Clamped at zero so the energy never falls below its 0.8 base.
            _pulseFlashRemainingSeconds = MathF.Max(0, _pulseFlashRemainingSeconds - (float)delta);
            // Energy falls linearly from 0.8 + 0.45 × 5 = 3.05 at the start of a pulse down to 0.8
            // when the timer runs out.
            _muzzleFlashPulseLight.LightEnergy = 0.8f + (_pulseFlashRemainingSeconds * 5.0f);
        }
    }

    public HubFiringRangeResult CycleAndExecuteCalibrationPreset()
    {
        // The index wraps 0, 1, 2, 0 and advances before firing, so successive calls after the
        // ready salvo run presets 1, 2, 0 and repeat.
        _calibrationPresetIndex = (_calibrationPresetIndex + 1) % 3;
        
        return _calibrationPresetIndex switch
        {
            1 => ExecuteCalibrationSalvo(62f, 0.11f, 410f, 6, 1.2f, 2.4f, 0.15f),
            2 => ExecuteCalibrationSalvo(115f, 0.28f, 680f, 8, 3.1f, 4.2f, 0.20f),
            _ => ExecuteCalibrationSalvo(48f, 0.14f, 320f, 4, 1.8f, 2.1f, 0.15f)
        };
    }

    public HubFiringRangeResult ExecuteCalibrationSalvo(
        float primaryBaseDamage,
        float primaryReattackSeconds,
        float secondaryMissileDamage,
        byte missilesPerSalvo,
        float weaponSpreadDeg,
        float heatPerShot,
        float targetArmorMitigation = 0.15f)
    {
        HubFiringRangeResult result = HubFiringRangeEvaluator.EvaluateTestSalvo(
            primaryBaseDamage,
            primaryReattackSeconds,
            secondaryMissileDamage,
            missilesPerSalvo,
            weaponSpreadDeg,
            heatPerShot,
            targetArmorMitigation,
            targetRangeMeters: 20f);
        // Stored before the label check, so callers get the latest result even when there is no
        // label yet.
        LastCalibrationResult = result;

        // A salvo fired mid-pulse resets the flash to full strength instead of stacking it.
        _pulseFlashRemainingSeconds = 0.45f;
        if (_telemetryHoloscreenLabel != null)
        {
            _telemetryHoloscreenLabel.Text =
                $"FIRING RANGE TELEMETRY // 5.0s CALIBRATION BURST [PRESS F TO TEST SALVO]\n" +
                $"1x1 PRIMARY DPS: {result.PrimaryDps:F1} | 2x1 SALVO DMG: {result.SecondarySalvoDamage:F0} | COMBINED DPS: {result.CombinedBurstDps:F1}\n" +
                $"SPREAD CONE: {result.EffectiveSpreadDeg:F1}° | HITS: {result.HitsLanded}/{result.TotalShotsSimulated} | OVERHEAT ACCUM: {result.OverheatAccumulationPercent:F0}%";
        }

        return result;
    }

    private void BuildFiringLanesAndTargetDummies()
    {
        AttachProp("ShortWall_AccentStrip_Straight", new Vector3(-4, 0, -3.5f), Mathf.Pi * 0.5f);
        AttachProp("ShortWall_AccentStrip_Straight", new Vector3(-4, 0, 3.5f), Mathf.Pi * 0.5f);
        AttachProp("Prop_AccessPoint", new Vector3(-4.5f, 0, 0), -Mathf.Pi * 0.5f);
        AttachProp("Prop_Shelves_WideTall", new Vector3(-5.5f, 0, -5.5f), 0);

        StandardMaterial3D shieldMat = new()
        {
            Transparency = BaseMaterial3D.TransparencyEnum.Alpha,
            AlbedoColor = new Color(0f, 0.94f, 1f, 0.24f),
            EmissionEnabled = true,
            Emission = new Color(0f, 0.94f, 1f, 1f),
            EmissionEnergyMultiplier = 1.2f
        };

        // Both shields share one material instance, so a change to it shows on the north and south
        // lanes alike.
        AddChild(new MeshInstance3D
        {
            Name = "BallisticLaneShieldNorth",
            Position = new Vector3(4, 1.5f, -5.0f),
            Mesh = new BoxMesh { Size = new Vector3(16.0f, 2.8f, 0.12f), Material = shieldMat }
        }, false, Node.InternalMode.Disabled);

        AddChild(new MeshInstance3D
        {
            Name = "BallisticLaneShieldSouth",
            Position = new Vector3(4, 1.5f, 5.0f),
            Mesh = new BoxMesh { Size = new Vector3(16.0f, 2.8f, 0.12f), Material = shieldMat }
        }, false, Node.InternalMode.Disabled);

        BuildTargetDummyLane("TargetDummy_12m", new Vector3(2, 1.2f, -3), "12m CLOSE-IN LOCK");
        BuildTargetDummyLane("TargetDummy_20m", new Vector3(7.5f, 1.4f, 0), "20m STANDARD CONE");
        BuildTargetDummyLane("TargetDummy_28m", new Vector3(13, 1.6f, 3), "28m LONG-RANGE PIERCE");

        // The field is assigned here; until then _Process skips the pulse because of its null
        // check.
        _muzzleFlashPulseLight = new OmniLight3D
        {
            Name = "FiringRangeCalibrationLight",
            Position = new Vector3(2f, 3f, 0f),
            LightColor = new Color(1f, 0.72f, 0.18f, 1f),
            LightEnergy = 0.8f,
            OmniRange = 12f
        };
        AddChild(_muzzleFlashPulseLight, false, Node.InternalMode.Disabled);

        _telemetryHoloscreenLabel = new Label3D
        {
            Name = "FiringRangeTelemetryHoloscreen",
            Position = new Vector3(-2, 4.2f, 0)
        };
        TacticalNameplateStyle.ApplyStyle(_telemetryHoloscreenLabel, 14, new Color(1, 0.78f, 0.22f, 1), 4);
        AddChild(_telemetryHoloscreenLabel, false, Node.InternalMode.Disabled);
    }

    private void BuildTargetDummyLane(string name, Vector3 localPos, string rangeCaption)
    {
        Node3D dummy = new()
        {
            Name = name,
            Position = localPos
        };

        // When the prefab lookup gives null, the dummy keeps only its caption label.
        var drone = HubModularPrefabBuilder.TryCreateByKey("Enemy_EyeDrone", Vector3.Zero, -Mathf.Pi * 0.5f, Faction);
        if (drone != null) dummy.AddChild(drone);

        Label3D rangeLabel = new()
        {
            Name = name + "_Label",
            Text = "[TARGET] " + rangeCaption,
            Position = new Vector3(0, 1.5f, 0)
        };
        TacticalNameplateStyle.ApplyStyle(rangeLabel, 14, new Color(1, 0.35f, 0.25f, 1), 3);
        dummy.AddChild(rangeLabel);

        AddChild(dummy, false, Node.InternalMode.Disabled);
    }

    private void AttachProp(string key, Vector3 pos, float yaw)
    {
        var node = HubModularPrefabBuilder.TryCreateByKey(key, pos, yaw, Faction);
        // Unknown or failed prefab keys are skipped without error, so the bay can be missing
        // props.
        if (node != null) AddChild(node);
    }
}
