/*
 * Builds a full-screen pause overlay entirely in code and turns its widget signals into nullable
 * callback properties that the owning scene assigns. _Ready lays out a dimmer and a centred panel,
 * fills the panel with a header, action buttons, input settings and exit controls in that order,
 * then hides the node. Every signal is wired to a delegate cached in the constructor, so the same
 * instance is removed in _ExitTree and added back in _EnterTree. InitializeSettings and
 * RefreshTacticalStatus push game state into the widgets. Both must run after _Ready, because they
 * dereference controls created there with the null-forgiving operator.
 */
using System;
using System.Globalization;
using Godot;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Control;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Tactical Pause Menu Node tactical overlay menu.
/// Styled with neon Cyan and cockpit styling.
/// </summary>
public partial class TacticalPauseMenuNode : Control
{
    /// <summary>
    /// Each callback is raised through ?.Invoke, so an unassigned one turns the matching press into
    /// a no-op.
    /// </summary>
    public Action? ResumeRequested { get; set; }
    public Action? ResetRequested { get; set; }
    public Action? SandboxRequested { get; set; }
    public Action? HotSwapRequested { get; set; }
    public Action? ToggleGroundModeRequested { get; set; }
    public Action? ToggleSiegeRequested { get; set; }
    /// <summary>
    /// InvertPitchToggled receives the check box state; the two float callbacks receive the slider
    /// value cast down from the double that Godot's Range reports.
    /// </summary>
    public Action<bool>? InvertPitchToggled { get; set; }
    public Action<float>? SensitivityChanged { get; set; }
    public Action<float>? DeadzoneChanged { get; set; }
    public Action? QuitRequested { get; set; }

    /// <summary>
    /// These stay null until BuildMenuInterface runs from _Ready, which is why the hook and unhook
    /// methods test each one before touching it.
    /// </summary>
    private Label? _statusLabel;
    private Button? _resumeButton;
    private Button? _resetButton;
    private Button? _sandboxButton;
    private Button? _hotSwapButton;
    private Button? _groundModeButton;
    private Button? _siegeButton;
    private CheckBox? _invertPitchCheck;
    private Label? _sensitivityLabel;
    private HSlider? _sensitivitySlider;
    private Label? _deadzoneLabel;
    private HSlider? _deadzoneSlider;
    private Button? _displayModeButton;
    private Button? _quitButton;

    // Design tokens matching PeldaTor neon avionics theme
    private static readonly Color CyanPrimary = new(0.0f, 0.941f, 1.0f, 0.95f);
    private static readonly Color AmberAccent = new(1.0f, 0.72f, 0.18f, 0.95f);
    private static readonly Color MutedNavyBg = new(0.04f, 0.08f, 0.15f, 0.94f);
    private static readonly Color DangerRedBg = new(0.32f, 0.08f, 0.1f, 0.88f);
    private static readonly Color DangerRedBorder = new(1.0f, 0.35f, 0.35f, 0.95f);

    /// <summary>
    /// Each handler is created once here and reused for every += and -=, so attaching and detaching
    /// always use the same delegate instance.
    /// </summary>
    private readonly Action _resumeHandler;
    private readonly Action _resetHandler;
    private readonly Action _sandboxHandler;
    private readonly Action _hotSwapHandler;
    private readonly Action _groundModeHandler;
    private readonly Action _siegeHandler;
    private readonly BaseButton.ToggledEventHandler _invertPitchHandler;
    private readonly Range.ValueChangedEventHandler _sensitivityHandler;
    private readonly Range.ValueChangedEventHandler _deadzoneHandler;
    private readonly Action _displayModeHandler;
    private readonly Action _quitHandler;
    /// <summary>
    /// Set only by _ExitTree. Godot calls _EnterTree before _Ready on first entry, when the flag is
    /// still false, so that first entry re-attaches nothing and leaves wiring to the Build methods.
    /// </summary>
    private bool _handlersDetached;

    public TacticalPauseMenuNode()
    {
        _resumeHandler = OnResumePressed;
        _resetHandler = OnResetPressed;
        _sandboxHandler = OnSandboxPressed;
        _hotSwapHandler = OnHotSwapPressed;
        _groundModeHandler = OnGroundModePressed;
        _siegeHandler = OnSiegePressed;
        _invertPitchHandler = OnInvertPitchToggled;
        _sensitivityHandler = OnSensitivityValueChanged;
        _deadzoneHandler = OnDeadzoneValueChanged;
        _displayModeHandler = ToggleDisplayMode;
        _quitHandler = OnQuitPressed;
    }

    public override void _Ready()
    {
        // Stretching to the full parent rect lets the dimmer and centre container, which also use
        // FullRect, cover the whole screen.
        SetAnchorsAndOffsetsPreset(LayoutPreset.FullRect);
        BuildMenuInterface();
        // The menu starts hidden, and nothing in this class shows it again; the owner is expected
        // to set Visible.
        Visible = false;
    }

    public override void _EnterTree()
    {
        base._EnterTree();
        // Handlers detached on leaving the tree are attached again when it re-enters.
        if (!_handlersDetached) return;
        _handlersDetached = false;
        if (_resumeButton != null) _resumeButton.Pressed += _resumeHandler;
        if (_resetButton != null) _resetButton.Pressed += _resetHandler;
        if (_sandboxButton != null) _sandboxButton.Pressed += _sandboxHandler;
        if (_hotSwapButton != null) _hotSwapButton.Pressed += _hotSwapHandler;
        if (_groundModeButton != null) _groundModeButton.Pressed += _groundModeHandler;
        if (_siegeButton != null) _siegeButton.Pressed += _siegeHandler;
        if (_invertPitchCheck != null) _invertPitchCheck.Toggled += _invertPitchHandler;
        if (_sensitivitySlider != null) _sensitivitySlider.ValueChanged += _sensitivityHandler;
        if (_deadzoneSlider != null) _deadzoneSlider.ValueChanged += _deadzoneHandler;
        if (_displayModeButton != null) _displayModeButton.Pressed += _displayModeHandler;
        if (_quitButton != null) _quitButton.Pressed += _quitHandler;
    }

    public override void _ExitTree()
    {
        // Handlers are removed before the flag is set, so the next _EnterTree re-adds exactly the
        // set removed here.
        UnhookSignals();
        _handlersDetached = true;
        base._ExitTree();
    }

    private void UnhookSignals()
    {
        if (_resumeButton != null) _resumeButton.Pressed -= _resumeHandler;
        if (_resetButton != null) _resetButton.Pressed -= _resetHandler;
        if (_sandboxButton != null) _sandboxButton.Pressed -= _sandboxHandler;
        if (_hotSwapButton != null) _hotSwapButton.Pressed -= _hotSwapHandler;
        if (_groundModeButton != null) _groundModeButton.Pressed -= _groundModeHandler;
        if (_siegeButton != null) _siegeButton.Pressed -= _siegeHandler;
        if (_invertPitchCheck != null) _invertPitchCheck.Toggled -= _invertPitchHandler;
        if (_sensitivitySlider != null) _sensitivitySlider.ValueChanged -= _sensitivityHandler;
        if (_deadzoneSlider != null) _deadzoneSlider.ValueChanged -= _deadzoneHandler;
        if (_displayModeButton != null) _displayModeButton.Pressed -= _displayModeHandler;
        if (_quitButton != null) _quitButton.Pressed -= _quitHandler;
    }

    /// <summary>Sets the initial state of the menu toggles and sliders.</summary>
    public void InitializeSettings(bool isPitchInverted, float sensitivity, float deadzoneNormalized)
    {
        // Godot emits toggled and value_changed when these properties change, so the Changed
        // callbacks can fire during initialisation. A Range also clamps to its bounds, so a
        // sensitivity of 3.0 is stored as 2.5.
        _invertPitchCheck!.ButtonPressed = isPitchInverted;
        _sensitivitySlider!.Value = sensitivity;
        _deadzoneSlider!.Value = deadzoneNormalized;
        // Called explicitly because no ValueChanged signal fires when the new value equals the
        // slider's current one, and the labels would otherwise keep their build-time text.
        UpdateSliderLabels();
    }

    public void RefreshTacticalStatus(FrameRole currentRole, LocomotionDomain domain, TacticalStateKind stateKind, bool isGrounded, bool isGroundModeActive, InputDeviceType device = InputDeviceType.KeyboardMouse)
    {
        // Any role other than AssaultHybrid is reported with the I-FRAME name.
        string roleName = currentRole == FrameRole.AssaultHybrid ? "A-FRAME [VX-04 BASTION]" : "I-FRAME [VX-01 TALON]";
        // GroundSiege always reads ENGAGED. Otherwise the status is READY only when grounded and
        // ground mode are both true, so grounded with ground mode off reads LOCKED.
        string siegeStatus = stateKind == TacticalStateKind.GroundSiege ? "ENGAGED" : (isGrounded && isGroundModeActive) ? "READY" : "LOCKED";
        
        // Glyphs are looked up for the given device, so captions follow the current input scheme.
        // The bracketed keys written at build time are overwritten on the first refresh.
        string gHot = InputGlyphCatalog.GetGlyphLabel(TacticalInputAction.ToggleFrameRole, device);
        string gGround = InputGlyphCatalog.GetGlyphLabel(TacticalInputAction.ToggleGroundMode, device);
        string gSiege = InputGlyphCatalog.GetGlyphLabel(TacticalInputAction.ToggleSiegeMode, device);
        string gPause = InputGlyphCatalog.GetGlyphLabel(TacticalInputAction.PauseMenu, device);
        string gReset = InputGlyphCatalog.GetGlyphLabel(TacticalInputAction.ResetFlight, device);

        // The device enum name is upper-cased with the invariant culture, and the domain is
        // printed through its enum ToString.
        _statusLabel!.Text = $"ACTIVE UNIT: {roleName} // [{device.ToString().ToUpperInvariant()}]\nDOMAIN: {domain} | SIEGE MODE: [{siegeStatus}]";
        _resumeButton!.Text = $"RETURN TO COCKPIT [{gPause}]";
        _resetButton!.Text = $"RESET POSITION TO RUNWAY [{gReset}]";
        // The arrow names the role a swap leads to: Interceptor shows A-FRAME and any other role
        // shows I-FRAME.
        _hotSwapButton!.Text = $"HOT-SWAP FRAME ROLE [{gHot}] -> {(currentRole == FrameRole.Interceptor ? "A-FRAME" : "I-FRAME")}";

        bool isAFrame = currentRole == FrameRole.AssaultHybrid;
        _groundModeButton!.Visible = true;
        _groundModeButton.Text = isGroundModeActive 
            ? $"DISENGAGE GROUND MODE [{gGround}] -> FLIGHT" 
            : isAFrame ? $"ENGAGE GROUND MODE [{gGround}] -> LAND/TREADS" : $"ENGAGE GROUND MODE [{gGround}] -> LAND/GEAR";

        // Siege controls are shown only for the AssaultHybrid role, while the ground-mode button
        // is always visible.
        _siegeButton!.Visible = isAFrame;
        _siegeButton.Text = stateKind == TacticalStateKind.GroundSiege ? $"DISENGAGE GROUND SIEGE [{gSiege}]" : $"ENGAGE GROUND SIEGE [{gSiege}]";
        // While in GroundSiege the button stays enabled so siege can be disengaged. Otherwise, for
        // example grounded true with ground mode false, (false || true) && true yields Disabled.
        _siegeButton.Disabled = (!isGrounded || !isGroundModeActive) && (stateKind != TacticalStateKind.GroundSiege);
    }

    private void BuildMenuInterface()
    {
        // Added first, so it draws underneath the centred panel added after it.
        ColorRect dimmer = new()
        {
            Color = new Color(0.01f, 0.02f, 0.05f, 0.72f)
        };
        dimmer.SetAnchorsPreset(LayoutPreset.FullRect);
        AddChild(dimmer);

        CenterContainer center = new();
        center.SetAnchorsPreset(LayoutPreset.FullRect);
        AddChild(center);

        // The minimum size keeps the panel at least 460 by 520 pixels even when its content is
        // smaller.
        PanelContainer panel = new() { CustomMinimumSize = new Vector2(460f, 520f) };
        panel.AddThemeStyleboxOverride("panel", TacticalMenuStyleCatalog.CreatePanelStyle(MutedNavyBg, CyanPrimary));
        center.AddChild(panel);

        VBoxContainer vbox = new();
        vbox.AddThemeConstantOverride("separation", 10);
        panel.AddChild(vbox);

        // Children of the VBoxContainer stack in insertion order, so this call order is the
        // top-to-bottom order on screen.
        BuildHeader(vbox);
        BuildActions(vbox);
        BuildSettings(vbox);
        BuildExitControls(vbox);
    }

    private void BuildHeader(VBoxContainer vbox)
    {
        Label titleLabel = new()
        {
            Text = "BELTAZA AEROSPACE // TACTICAL CONTROL",
            HorizontalAlignment = HorizontalAlignment.Center
        };
        titleLabel.AddThemeColorOverride("font_color", CyanPrimary);
        titleLabel.AddThemeFontSizeOverride("font_size", 16);
        vbox.AddChild(titleLabel);

        _statusLabel = new Label
        {
            Text = "INITIALIZING TELEMETRY...",
            HorizontalAlignment = HorizontalAlignment.Center
        };
        _statusLabel.AddThemeColorOverride("font_color", Colors.White);
        _statusLabel.AddThemeFontSizeOverride("font_size", 13);
        vbox.AddChild(_statusLabel);

        vbox.AddChild(new HSeparator());
    }

    private void BuildActions(VBoxContainer vbox)
    {
        // Each button is returned and stored so RefreshTacticalStatus can rewrite its text and
        // visibility later.
        _resumeButton = AddMenuButton(vbox, "RETURN TO COCKPIT [ESC]", CyanPrimary, _resumeHandler);
        _resetButton = AddMenuButton(vbox, "RESET POSITION TO RUNWAY [R]", Colors.White, _resetHandler);
        _sandboxButton = AddMenuButton(vbox, "WARP TO COMBAT SANDBOX [0]", AmberAccent, _sandboxHandler);
        _hotSwapButton = AddMenuButton(vbox, "HOT-SWAP FRAME ROLE [TAB]", CyanPrimary, _hotSwapHandler);
        _groundModeButton = AddMenuButton(vbox, "TOGGLE GROUND MODE [G]", Colors.White, _groundModeHandler);
        _siegeButton = AddMenuButton(vbox, "TOGGLE GROUND SIEGE [X]", AmberAccent, _siegeHandler);
        
        vbox.AddChild(new HSeparator());
    }

    private void BuildSettings(VBoxContainer vbox)
    {
        // The check box and sliders are wired here directly because they raise Toggled and
        // ValueChanged rather than Pressed.
        _invertPitchCheck = new CheckBox { Text = "Invert Flight Pitch (Stick/Mouse)" };
        _invertPitchCheck.Toggled += _invertPitchHandler;
        vbox.AddChild(_invertPitchCheck);

        _sensitivityLabel = new Label { Text = "Mouse Steering Sensitivity: 1.0x" };
        _sensitivityLabel.AddThemeFontSizeOverride("font_size", 12);
        vbox.AddChild(_sensitivityLabel);

        // Sensitivity ranges from 0.5 to 2.5 in steps of 0.05, and its default of 1.0 matches the
        // initial label text.
        _sensitivitySlider = new HSlider { MinValue = 0.5, MaxValue = 2.5, Step = 0.05, Value = 1.0 };
        _sensitivitySlider.ValueChanged += _sensitivityHandler;
        vbox.AddChild(_sensitivitySlider);

        _deadzoneLabel = new Label { Text = "Inner Deadzone Radius: 12%" };
        _deadzoneLabel.AddThemeFontSizeOverride("font_size", 12);
        vbox.AddChild(_deadzoneLabel);

        // The deadzone is a normalised fraction from 0.05 to 0.35. The label multiplies it by 100,
        // so the default 0.12 reads as 12%.
        _deadzoneSlider = new HSlider { MinValue = 0.05, MaxValue = 0.35, Step = 0.01, Value = 0.12 };
        _deadzoneSlider.ValueChanged += _deadzoneHandler;
        vbox.AddChild(_deadzoneSlider);
    }

    private void BuildExitControls(VBoxContainer vbox)
    {
        _displayModeButton = TacticalMenuStyleCatalog.CreateButton("DISPLAY MODE: TOGGLE FULLSCREEN", Colors.White);
        _displayModeButton.Pressed += _displayModeHandler;
        vbox.AddChild(_displayModeButton);

        // The third argument is a background colour, which gives the quit button its red fill.
        _quitButton = TacticalMenuStyleCatalog.CreateButton("ABORT & QUIT TO DESKTOP", DangerRedBorder, DangerRedBg);
        _quitButton.Pressed += _quitHandler;
        vbox.AddChild(_quitButton);
    }

    private void OnResumePressed() => ResumeRequested?.Invoke();
    private void OnResetPressed() => ResetRequested?.Invoke();
    private void OnSandboxPressed() => SandboxRequested?.Invoke();
    private void OnHotSwapPressed() => HotSwapRequested?.Invoke();
    private void OnGroundModePressed() => ToggleGroundModeRequested?.Invoke();
    private void OnSiegePressed() => ToggleSiegeRequested?.Invoke();
    private void OnQuitPressed() => QuitRequested?.Invoke();
    private void OnInvertPitchToggled(bool toggled) => InvertPitchToggled?.Invoke(toggled);
    /// <summary>
    /// Labels are refreshed before the callback runs, so they already show the new value if the
    /// callback inspects the menu.
    /// </summary>
    private void OnSensitivityValueChanged(double val)
    {
        UpdateSliderLabels();
        SensitivityChanged?.Invoke((float)val);
    }

    private void OnDeadzoneValueChanged(double val)
    {
        UpdateSliderLabels();
        DeadzoneChanged?.Invoke((float)val);
    }

    /// <summary>
    /// customBg is passed through to CreateButton, and the pressed handler is attached before the
    /// button enters the container.
    /// </summary>
    private static Button AddMenuButton(VBoxContainer vbox, string text, Color textColor, Action pressedHandler, Color? customBg = null)
    {
        Button button = TacticalMenuStyleCatalog.CreateButton(text, textColor, customBg);
        button.Pressed += pressedHandler;
        vbox.AddChild(button);
        return button;
    }

    private void UpdateSliderLabels()
    {
        // The invariant culture fixes the decimal point as a dot. Width 3 right-aligns the number
        // and F2 keeps two decimals, so 1.25 renders as "1.25x".
        _sensitivityLabel!.Text = string.Create(CultureInfo.InvariantCulture, $"Mouse Steering Sensitivity: {_sensitivitySlider!.Value,3:F2}x");
        // F0 rounds to a whole percent and width 3 pads it, so 0.12 becomes 12 and renders as "
        // 12%".
        _deadzoneLabel!.Text = string.Create(CultureInfo.InvariantCulture, $"Inner Deadzone Radius: {_deadzoneSlider!.Value * 100,3:F0}%");
    }

    private void ToggleDisplayMode()
    {
        // Both fullscreen variants count as fullscreen. Either one switches to Windowed, and any
        // other mode switches to ExclusiveFullscreen.
        DisplayServer.WindowMode current = DisplayServer.WindowGetMode();
        bool isFullscreen = current == DisplayServer.WindowMode.Fullscreen || current == DisplayServer.WindowMode.ExclusiveFullscreen;
        DisplayServer.WindowSetMode(isFullscreen ? DisplayServer.WindowMode.Windowed : DisplayServer.WindowMode.ExclusiveFullscreen);
        // The caption names the mode just requested, derived from the state read before the
        // switch.
        _displayModeButton!.Text = isFullscreen ? "DISPLAY MODE: WINDOWED" : "DISPLAY MODE: EXCLUSIVE FULLSCREEN";
    }
}
