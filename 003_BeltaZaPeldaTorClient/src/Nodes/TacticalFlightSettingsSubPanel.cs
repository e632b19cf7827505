/*
 * Builds a small settings column of flight controls (pitch-inversion check box, sensitivity and
 * deadzone sliders, display-mode and quit buttons) and forwards user changes to optional callback
 * properties that the owner assigns. The constructor creates every control and subscribes one
 * stored handler per signal. _ExitTree removes those subscriptions and _EnterTree restores them on
 * a later entry, so each signal is subscribed once per stay in the tree. InitializeSettings pushes
 * saved values into the controls and refreshes the slider labels.
 */
using Godot;
using System;
using System.Globalization;

namespace BeltaZa.PeldaTor.Client.Nodes;

public sealed partial class TacticalFlightSettingsSubPanel : VBoxContainer
{
    /// <summary>
    /// These two colours are used only for the quit button and are passed as-is to
    /// TacticalMenuStyleCatalog.CreateButton.
    /// </summary>
    private static readonly Color DangerRedBg = new Color(0.32f, 0.08f, 0.1f, 0.88f);
    private static readonly Color DangerRedBorder = new Color(1f, 0.35f, 0.35f, 0.95f);

    /// <summary>
    /// Each callback may stay null; the handlers use ?.Invoke, so an unassigned callback just drops
    /// the change.
    /// </summary>
    public Action<bool>? InvertPitchToggled { get; set; }
    public Action<float>? SensitivityChanged { get; set; }
    public Action<float>? DeadzoneChanged { get; set; }
    public Action? QuitRequested { get; set; }

    private CheckBox? _invertPitchCheck;
    private Label? _sensitivityLabel;
    private HSlider? _sensitivitySlider;
    private Label? _deadzoneLabel;
    private HSlider? _deadzoneSlider;
    private Button? _displayModeButton;
    private Button? _quitButton;

    /// <summary>
    /// One delegate per signal is created in the constructor and reused for every += and -=, so
    /// subscribe and unsubscribe always refer to the same handler.
    /// </summary>
    private readonly CheckBox.ToggledEventHandler _invertPitchHandler;
    private readonly Range.ValueChangedEventHandler _sensitivityHandler;
    private readonly Range.ValueChangedEventHandler _deadzoneHandler;
    private readonly Action _displayModeHandler;
    private readonly Action _quitHandler;
    /// <summary>
    /// True only between _ExitTree and the next _EnterTree, which tells _EnterTree whether the
    /// subscriptions need restoring.
    /// </summary>
    private bool _signalsDetached;

    public TacticalFlightSettingsSubPanel() {
        _invertPitchHandler = OnInvertPitchToggled;
        _sensitivityHandler = OnSensitivityValueChanged;
        _deadzoneHandler = OnDeadzoneValueChanged;
        _displayModeHandler = ToggleDisplayMode;
        _quitHandler = OnQuitPressed;

        // Runs in the constructor, so all controls and their subscriptions exist before the panel
        // enters the tree or InitializeSettings is called.
        BuildSubPanel();
    }

    /// <summary>
    /// The signals are detached on leaving the tree and attached again when the panel re-enters it,
    /// because BuildSubPanel runs only once.
    /// </summary>
    public override void _EnterTree() {
        base._EnterTree();
        // On the first entry the constructor has already subscribed, so the flag is still false
        // and nothing is added twice.
        if (!_signalsDetached) return;
        _signalsDetached = false;
        _invertPitchCheck!.Toggled += _invertPitchHandler;
        _sensitivitySlider!.ValueChanged += _sensitivityHandler;
        _deadzoneSlider!.ValueChanged += _deadzoneHandler;
        _displayModeButton!.Pressed += _displayModeHandler;
        _quitButton!.Pressed += _quitHandler;
    }

    public override void _ExitTree() {
        UnhookSignals();
        _signalsDetached = true;
        base._ExitTree();
    }

    private void UnhookSignals() {
        // The null checks let unhooking run on any field that is still unset.
        if (_invertPitchCheck != null) _invertPitchCheck.Toggled -= _invertPitchHandler;
        if (_sensitivitySlider != null) _sensitivitySlider.ValueChanged -= _sensitivityHandler;
        if (_deadzoneSlider != null) _deadzoneSlider.ValueChanged -= _deadzoneHandler;
        if (_displayModeButton != null) _displayModeButton.Pressed -= _displayModeHandler;
        if (_quitButton != null) _quitButton.Pressed -= _quitHandler;
    }

    /// <summary>
    /// Godot's Range clamps and snaps the assigned values, so sensitivity 3.0 becomes 2.5 and 1.03
    /// snaps to 1.05; a value that actually changes also fires the subscribed handler and therefore
    /// the public callback.
    /// </summary>
    public void InitializeSettings(bool isPitchInverted, float sensitivity, float deadzoneNormalized) {
        _invertPitchCheck!.ButtonPressed = isPitchInverted;
        _sensitivitySlider!.Value = sensitivity;
        _deadzoneSlider!.Value = deadzoneNormalized;
        // Called directly because a value equal to the current one raises no ValueChanged and
        // would leave the labels stale.
        UpdateSliderLabels();
    }

    private void BuildSubPanel() {
        // 1. Pitch Inversion toggle
        _invertPitchCheck = new CheckBox { Text = "Invert Flight Pitch (Stick/Mouse)" };
        _invertPitchCheck.Toggled += _invertPitchHandler;
        AddChild(_invertPitchCheck);

        // 2. Steering Sensitivity slider
        _sensitivityLabel = new Label { Text = "Mouse Steering Sensitivity: 1.0x" };
        _sensitivityLabel.AddThemeFontSizeOverride("font_size", 12);
        AddChild(_sensitivityLabel);

        _sensitivitySlider = new HSlider {
            MinValue = 0.5,
            MaxValue = 2.5,
            Step = 0.05,
            Value = 1.0
        };
        _sensitivitySlider.ValueChanged += _sensitivityHandler;
        AddChild(_sensitivitySlider);

        // 3. Inner Deadzone percentage slider
        _deadzoneLabel = new Label { Text = "Inner Deadzone Radius: 12%" };
        _deadzoneLabel.AddThemeFontSizeOverride("font_size", 12);
        AddChild(_deadzoneLabel);

        _deadzoneSlider = new HSlider {
            MinValue = 0.05,
            MaxValue = 0.35,
            Step = 0.01,
            Value = 0.12
        };
        _deadzoneSlider.ValueChanged += _deadzoneHandler;
        AddChild(_deadzoneSlider);

        // 4. Display Mode toggler
        _displayModeButton = TacticalMenuStyleCatalog.CreateButton(
            "DISPLAY MODE: TOGGLE FULLSCREEN",
            Colors.White
        );
        _displayModeButton.Pressed += _displayModeHandler;
        AddChild(_displayModeButton);

        // 5. Quit System
        _quitButton = TacticalMenuStyleCatalog.CreateButton(
            "ABORT & QUIT TO DESKTOP",
            DangerRedBorder,
            DangerRedBg
        );
        _quitButton.Pressed += _quitHandler;
        AddChild(_quitButton);
    }

    private void OnInvertPitchToggled(bool toggled) => InvertPitchToggled?.Invoke(toggled);

    private void OnSensitivityValueChanged(double val) {
        // The label is refreshed before the callback runs, so the displayed text already matches
        // the value the listener receives.
        UpdateSliderLabels();
        SensitivityChanged?.Invoke((float)val);
    }

    private void OnDeadzoneValueChanged(double val) {
        UpdateSliderLabels();
        DeadzoneChanged?.Invoke((float)val);
    }

    private void OnQuitPressed() => QuitRequested?.Invoke();

    private void UpdateSliderLabels() {
        // InvariantCulture keeps the '.' separator whatever the locale; for 1.5 "F2" gives "1.50",
        // which is longer than the width of 3, so no padding is added and the label reads "1.50x".
        _sensitivityLabel!.Text = $"Mouse Steering Sensitivity: {_sensitivitySlider!.Value.ToString("F2", CultureInfo.InvariantCulture),3}x";
        // The fraction is shown as a whole percentage, so 0.12 becomes "12" padded to " 12%", and
        // 0.05 becomes "  5%".
        _deadzoneLabel!.Text = $"Inner Deadzone Radius: {(_deadzoneSlider!.Value * 100.0).ToString("F0", CultureInfo.InvariantCulture),3}%";
    }

    private void ToggleDisplayMode() {
        // Both fullscreen variants count as fullscreen, so either one switches back to Windowed;
        // any other mode switches to ExclusiveFullscreen.
        bool isFullscreen = DisplayServer.WindowGetMode() is DisplayServer.WindowMode.ExclusiveFullscreen or DisplayServer.WindowMode.Fullscreen;
        DisplayServer.WindowSetMode(isFullscreen ? DisplayServer.WindowMode.Windowed : DisplayServer.WindowMode.ExclusiveFullscreen);
        // The label names the mode just set rather than the action, replacing the generic text the
        // button is created with.
        _displayModeButton!.Text = isFullscreen ? "DISPLAY MODE: WINDOWED" : "DISPLAY MODE: EXCLUSIVE FULLSCREEN";
    }
}
