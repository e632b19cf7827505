/*
 * Builds a flight-input settings tab in code: a pitch-inversion checkbox, sliders for mouse
 * sensitivity and gimbal deadzone with value labels, and a scrolling table of fixed action and key
 * names. The constructor creates every control, so InitializeSettings works before the node enters
 * the tree. Control events pass through private handlers to the public callbacks, and slider
 * changes also refresh the labels. Handlers are removed on leaving the tree and added back on
 * re-entry, with a flag keeping them from being attached twice.
 */
using Godot;
using System;
using System.Globalization;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Keybindings, Mouse Gimbal, and Input deadzone tactical settings tab.
/// </summary>
public sealed partial class TacticalSettingsKeybindingsTab : VBoxContainer {
    /// <summary>
    /// Each callback is optional and skipped when null; the slider callbacks get the slider value
    /// cast to float.
    /// </summary>
    public Action<bool>?  InvertPitchToggled { get; set; }
    public Action<float>? SensitivityChanged { get; set; }
    public Action<float>? DeadzoneChanged    { get; set; }

    private CheckBox? _invertPitchCheck;
    private Label?    _sensitivityLabel;
    private HSlider?  _sensitivitySlider;
    private Label?    _deadzoneLabel;
    private HSlider?  _deadzoneSlider;
    /// <summary>
    /// True only between _ExitTree and the next _EnterTree, so the first entry does not add a
    /// second copy of the handlers the constructor attached.
    /// </summary>
    private bool _handlersDetached;

    /// <summary>
    /// Key text starting with '[' is drawn in amber, any other key text in cyan.
    /// </summary>
    private static readonly Color CyanPrimary = new Color(0.0f, 0.941f, 1.0f, 0.95f);
    private static readonly Color AmberAccent = new Color(1.0f, 0.72f, 0.18f, 0.95f);

    /// <summary>
    /// Display-only pairs of action name and key text; the loop in BuildTab turns each pair into
    /// one row.
    /// </summary>
    private static readonly (string Action, string Key)[] Bindings = new[]
    {
        ("Pitch Up / Down",             "W / S (or Flight Stick Y)"),
        ("Roll Left / Right",           "Q / E"),
        ("Yaw / Rudder",                "A / D (or Outer Steering Ring)"),
        ("Throttle Boost (Afterburner)", "Shift / Gamepad L3"),
        ("Air-Brake / Reverse Thrust",  "Ctrl / Space"),
        ("Standard Weapon 1x1 Fire",    "LMB / Mouse 1"),
        ("Advanced Missile 2x1 Fire",   "RMB / Mouse 2"),
        ("Tactical Action Slots 1 - 5", "[1], [2], [3], [4], [5]"),
        ("Tactical Action Slots 6 - 10","[6], [7], [8], [9], [0]"),
        ("Quick Consumable Slots",      "[4] Nanite Kit / [5] Shield Cell"),
        ("Inventory & Loadout Modal",   "[I]"),
        ("Skills & Progression Modal",  "[K] / [C]"),
        ("Mission & Quest Journal",     "[L]"),
        ("Sector Conflict Map Modal",   "[M]"),
        ("Tactical OS Settings Menu",   "[ESC] / Joy Start"),
        ("Hot-Swap Frame Classification","[TAB] (I-Frame <-> A-Frame)"),
        ("Assault Ground Tread Mode",   "[G]"),
        ("Heavy Siege Cannon Mode",     "[X]"),
        ("Reset Position to Runway",    "[R]")
    };

    public TacticalSettingsKeybindingsTab() {
        BuildTab();
    }

    public override void _EnterTree() {
        base._EnterTree();
        // Handlers detached on leaving the tree are attached again when it re-enters.
        if (!_handlersDetached) return;
        _handlersDetached = false;
        if (_invertPitchCheck is not null) _invertPitchCheck.Toggled += OnInvertPitchToggled;
        if (_sensitivitySlider is not null) _sensitivitySlider.ValueChanged += OnSensitivityChanged;
        if (_deadzoneSlider is not null) _deadzoneSlider.ValueChanged += OnDeadzoneChanged;
    }

    public override void _ExitTree() {
        if (_invertPitchCheck is not null) _invertPitchCheck.Toggled -= OnInvertPitchToggled;
        if (_sensitivitySlider is not null) _sensitivitySlider.ValueChanged -= OnSensitivityChanged;
        if (_deadzoneSlider is not null) _deadzoneSlider.ValueChanged -= OnDeadzoneChanged;
        // Set only after the handlers are removed, so _EnterTree reattaches exactly what was
        // removed.
        _handlersDetached = true;
        base._ExitTree();
    }

    /// <summary>
    /// The null-forgiving operators hold because the constructor always assigns these controls.
    /// Godot sliders clamp out-of-range values, so a sensitivity of 3.0 is stored as 2.5.
    /// UpdateLabels is called directly because no change event fires when a value is unchanged or
    /// while handlers are detached.
    /// </summary>
    public void InitializeSettings(bool isPitchInverted, float sensitivity, float deadzoneNormalized) {
        _invertPitchCheck!.ButtonPressed = isPitchInverted;
        _sensitivitySlider!.Value = sensitivity;
        _deadzoneSlider!.Value = deadzoneNormalized;
        UpdateLabels();
    }

    private void BuildTab() {
        AddThemeConstantOverride("separation", 6);

        _invertPitchCheck = new CheckBox {
            Text = "INVERT FLIGHT PITCH (STICK / MOUSE)"
        };
        _invertPitchCheck.Toggled += OnInvertPitchToggled;
        AddChild(_invertPitchCheck);

        _sensitivityLabel = new Label {
            Text = "Mouse Steering Sensitivity: 1.00x"
        };
        _sensitivityLabel.AddThemeFontSizeOverride("font_size", 11);
        AddChild(_sensitivityLabel);

        // Range 0.5 to 2.5 in steps of 0.05; the default of 1.0 matches the label's starting text
        // of 1.00x.
        _sensitivitySlider = new HSlider {
            MinValue = 0.5,
            MaxValue = 2.5,
            Step = 0.05,
            Value = 1.0
        };
        _sensitivitySlider.ValueChanged += OnSensitivityChanged;
        AddChild(_sensitivitySlider);

        _deadzoneLabel = new Label {
            Text = "Inner Gimbal Deadzone: 12%"
        };
        _deadzoneLabel.AddThemeFontSizeOverride("font_size", 11);
        AddChild(_deadzoneLabel);

        // Range 0.05 to 0.35, shown as 5% to 35%; the default of 0.12 matches the label's starting
        // 12%.
        _deadzoneSlider = new HSlider {
            MinValue = 0.05,
            MaxValue = 0.35,
            Step = 0.01,
            Value = 0.12
        };
        _deadzoneSlider.ValueChanged += OnDeadzoneChanged;
        AddChild(_deadzoneSlider);

        AddChild(new HSeparator());

        // The minimum size gives the list a fixed viewport of 400 by 150, so the 19 rows scroll
        // instead of stretching the tab.
        var scrollContainer = new ScrollContainer {
            CustomMinimumSize = new Vector2(400, 150)
        };
        var actionList = new VBoxContainer();
        actionList.AddThemeConstantOverride("separation", 3);
        scrollContainer.AddChild(actionList);

        for (int i = 0; i < Bindings.Length; i++) {
            var warRow = new HBoxContainer();

            // Action names sit in a 230-wide column, and keys are right-aligned in a 160-wide
            // column, so the rows line up.
            var actionLabel = new Label {
                Text = Bindings[i].Action,
                CustomMinimumSize = new Vector2(230, 0)
            };
            actionLabel.AddThemeFontSizeOverride("font_size", 11);
            actionLabel.AddThemeColorOverride("font_color", Colors.White);

            var keyLabel = new Label {
                Text = Bindings[i].Key,
                HorizontalAlignment = HorizontalAlignment.Right,
                CustomMinimumSize = new Vector2(160, 0)
            };
            keyLabel.AddThemeFontSizeOverride("font_size", 11);
            // For example, "[M]" is drawn amber, while "Q / E" is drawn cyan.
            keyLabel.AddThemeColorOverride("font_color", Bindings[i].Key.StartsWith('[') ? AmberAccent : CyanPrimary);

            warRow.AddChild(actionLabel);
            warRow.AddChild(keyLabel);
            actionList.AddChild(warRow);
        }

        AddChild(scrollContainer);
    }

    private void OnInvertPitchToggled(bool toggled) {
        InvertPitchToggled?.Invoke(toggled);
    }

    private void OnSensitivityChanged(double val) {
        UpdateLabels();
        SensitivityChanged?.Invoke((float)val);
    }

    private void OnDeadzoneChanged(double val) {
        UpdateLabels();
        DeadzoneChanged?.Invoke((float)val);
    }

    private void UpdateLabels() {
        // Invariant culture keeps a dot as the decimal separator in every locale. A value of 1.35
        // reads "1.35x", and the width of 3 adds no padding to four-character values.
        _sensitivityLabel!.Text = string.Create(CultureInfo.InvariantCulture, $"Mouse Steering Sensitivity: {_sensitivitySlider!.Value,3:F2}x");
        // The fraction is shown as a whole percent. For 0.12, the value 12 is right-aligned to
        // width 3, giving " 12%", and 0.05 gives "  5%".
        _deadzoneLabel!.Text = string.Create(CultureInfo.InvariantCulture, $"Inner Gimbal Deadzone: {_deadzoneSlider!.Value * 100,3:F0}%");
    }
}
