using Godot;
using System;
using BeltaZa.PeldaTor.Core.Combat;

namespace BeltaZa.PeldaTor.Client.Combat;

/// <summary>
/// Renders a minimalist, floating holographic shield/hull progress bar above a target drone.
/// Features dynamic distance scaling to remain crystal-sharp from afar while fading in close.
/// </summary>
public partial class TargetHealthBarViewNode : Node3D
{
    /// <summary>
    /// Vertical offset of this Node3D from the parent drone's local origin.
    /// </summary>
    public float BaseYOffset { get; set; } = 3.2f;

    /// <summary>
    /// Full bar width in bar-local units; fill offsets below assume each quad is centered on x = 0.
    /// </summary>
    private const float BarWidth = 3.2f;
    private const float ShieldHeight = 0.14f;
    private const float HullHeight = 0.18f;

    private Node3D? _barRoot;
    private MeshInstance3D? _bgMesh;
    private MeshInstance3D? _shieldMesh;
    private MeshInstance3D? _hullMesh;
    private Label3D? _nameplateLabel;
    private StandardMaterial3D? _shieldMat;
    private StandardMaterial3D? _hullMat;

    private float _cachedShieldRatio = 1.0f;
    private float _cachedHullRatio = 1.0f;

    public override void _Ready()
    {
        // Pre-compile robust, non-deprecated unshaded holographic materials
        var bgMat = new StandardMaterial3D
        {
            AlbedoColor = new Color(0.04f, 0.08f, 0.14f, 0.85f),
            ShadingMode = StandardMaterial3D.ShadingModeEnum.Unshaded,
            Transparency = StandardMaterial3D.TransparencyEnum.Alpha
        };

        _shieldMat = new StandardMaterial3D
        {
            AlbedoColor = new Color(0.0f, 0.941f, 1.0f, 0.95f), // #00F0FF
            ShadingMode = StandardMaterial3D.ShadingModeEnum.Unshaded,
            EmissionEnabled = true,
            Emission = new Color(0.0f, 0.941f, 1.0f, 1.0f),
            EmissionEnergyMultiplier = 1.5f
        };

        _hullMat = new StandardMaterial3D
        {
            AlbedoColor = new Color(0.2f, 0.95f, 0.35f, 0.95f), // Neon Acid Green
            ShadingMode = StandardMaterial3D.ShadingModeEnum.Unshaded,
            EmissionEnabled = true,
            Emission = new Color(0.2f, 0.95f, 0.35f, 1.0f),
            EmissionEnergyMultiplier = 1.2f
        };

        _barRoot = new Node3D { Name = "BarRoot" };
        AddChild(_barRoot);

        // Background is padded 0.15 wider and 0.12 taller than the two stacked bars so a thin
        // border shows around them.
        _bgMesh = new MeshInstance3D
        {
            Mesh = new QuadMesh { Size = new Vector2(BarWidth + 0.15f, HullHeight + ShieldHeight + 0.12f) },
            MaterialOverride = bgMat
        };
        _barRoot.AddChild(_bgMesh);

        // Shield sits above center at y = 0.09 and hull below at y = -0.11; z = 0.01 keeps both in
        // front of the background quad.
        _shieldMesh = new MeshInstance3D
        {
            Mesh = new QuadMesh { Size = new Vector2(BarWidth, ShieldHeight) },
            MaterialOverride = _shieldMat,
            Position = new Vector3(0.0f, 0.09f, 0.01f)
        };
        _barRoot.AddChild(_shieldMesh);

        _hullMesh = new MeshInstance3D
        {
            Mesh = new QuadMesh { Size = new Vector2(BarWidth, HullHeight) },
            MaterialOverride = _hullMat,
            Position = new Vector3(0.0f, -0.11f, 0.01f)
        };
        _barRoot.AddChild(_hullMesh);

        // Nameplate Label3D
        _nameplateLabel = new Label3D
        {
            Name = "NameplateLabel"
        };
        // Style is applied before Position is set; SyncVitals later overwrites this position
        // whenever a camera is given.
        Hud.TacticalNameplateStyle.ApplyStyle(_nameplateLabel, targetLineHeight: 14, textColor: new Color(0.9f, 0.95f, 1.0f, 1.0f), outlineSize: 3);
        _nameplateLabel.Position = new Vector3(0.0f, 0.42f, 0.02f); // Initial position above the bars
        AddChild(_nameplateLabel);
    }

    /// <summary>
    /// Updates the 3D nameplate text and color to match the radar sensor lock indicators.
    /// </summary>
    /// <param name="name">Drone identifier name.</param>
    /// <param name="level">Drone combat level.</param>
    /// <param name="isGold">Whether the target is the active radar-locked target.</param>
    public void SetNameAndLevel(string name, int level, bool isGold = false)
    {
        if (_nameplateLabel != null)
        {
            _nameplateLabel.Text = $"{name} [Lv.{level}]";
            var color = isGold ? new Color(1.0f, 0.85f, 0.2f, 1.0f) : new Color(0.9f, 0.95f, 1.0f, 1.0f);
            _nameplateLabel.Modulate = color;
        }
    }

    /// <summary>
    /// Called once per frame to pull latest vitals from the cache and update visual transforms.
    /// </summary>
    public void SyncVitals(FrameVitalsState vitals, Camera3D? camera)
    {
        // Hide immediately if destroyed
        if (!vitals.IsAlive)
        {
            Visible = false;
            return;
        }

        Visible = true;

        // Ratios are cached before the camera step; the fill code below reads only the cached
        // values.
        _cachedShieldRatio = vitals.ShieldRatio;
        _cachedHullRatio = vitals.HullRatio;

        // Apply distance-aware billboard sizing so the HUD stays crystal-sharp at distance without obstructing the cockpit view
        if (camera != null)
        {
            // 1. Billboard: copy the camera's orientation so the label and bars face the camera
            // regardless of pitch/yaw.
            GlobalBasis = camera.GlobalBasis;

            // 2. Distance-linear scaling: grow physical scale linearly with target distance
            // to preserve roughly constant screen-space proportions.
            float distance = GlobalPosition.DistanceTo(camera.GlobalPosition);
            // Scale grows with range, one unit per 22 m, clamped to 0.75–12. Example: 110 m gives
            // 5, 10 m gives 0.75, 400 m gives 12.
            float dynamicScale = Mathf.Clamp(distance / 22.0f, 0.75f, 12.0f);

            if (_barRoot != null)
                _barRoot.Scale = new Vector3(dynamicScale, dynamicScale, 1.0f);

            if (_nameplateLabel != null)
                _nameplateLabel.Position = new Vector3(0.0f, 0.07f * dynamicScale + 0.35f, 0.02f);
        }

        // Scale shield and hull meshes along X axis, anchored to the left
        if (_shieldMesh != null)
        {
            float clampedShield = Math.Clamp(_cachedShieldRatio, 0.0f, 1.0f);
            _shieldMesh.Scale = new Vector3(clampedShield, 1.0f, 1.0f);
            // A centered quad scaled on X shrinks toward its middle, so shifting left by half the
            // lost width pins its left edge. Example: ratio 0.5 gives -3.2*0.5*0.5 = -0.8.
            _shieldMesh.Position = new Vector3(-BarWidth * (1.0f - clampedShield) * 0.5f, 0.09f, 0.01f);
            // Hidden at or near zero so a zero-width quad is never drawn.
            _shieldMesh.Visible = clampedShield > 0.001f;
        }

        if (_hullMesh != null && _hullMat != null)
        {
            float clampedHull = Math.Clamp(_cachedHullRatio, 0.0f, 1.0f);
            _hullMesh.Scale = new Vector3(clampedHull, 1.0f, 1.0f);
            _hullMesh.Position = new Vector3(-BarWidth * (1.0f - clampedHull) * 0.5f, -0.11f, 0.01f);

            // Shift bar color hue: Green (>50%) -> Yellow (>25%) -> Red (<= 25%)
            Color hullColor;
            // Thresholds are strict: exactly 0.5 is amber and exactly 0.25 is red.
            if (clampedHull > 0.5f)
                hullColor = new Color(0.2f, 0.95f, 0.35f, 1.0f); // Neon Acid Green
            else if (clampedHull > 0.25f)
                hullColor = new Color(1.0f, 0.72f, 0.18f, 1.0f); // Warning Amber Yellow
            else
                hullColor = new Color(1.0f, 0.25f, 0.25f, 1.0f); // Emergency Red

            // The material is shared by this bar only, so tinting albedo and emission here changes
            // just this hull fill.
            _hullMat.AlbedoColor = hullColor;
            _hullMat.Emission = hullColor;
        }
    }
}
