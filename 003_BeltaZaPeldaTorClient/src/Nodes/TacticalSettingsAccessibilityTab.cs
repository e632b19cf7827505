/*
 * Builds a vertical panel of accessibility controls (UI scale slider, font-size preset, colorblind
 * filter, redundant-shape toggle) once, in the constructor. Each widget signal goes through a
 * private handler that forwards the value to an optional public callback. Handlers are detached
 * when the node leaves the scene tree and attached again when it re-enters, and a flag keeps them
 * from being subscribed twice.
 */
using Godot;
using BeltaZa.PeldaTor.Core.Config;
using System;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Dedicated standalone class representing the Accessibility Tab of the tactical settings panel.
/// </summary>
public sealed partial class TacticalSettingsAccessibilityTab : VBoxContainer
{
    private HSlider _uiScaleSlider = null!;
    private Label _uiScaleValueLabel = null!;
    private OptionButton _fontSizeOption = null!;
    private OptionButton _colorblindOption = null!;
    private CheckBox _geometricShapesCheck = null!;
    /// <summary>
    /// True only between _ExitTree and the next _EnterTree, so the first tree entry does not add a
    /// second copy of the handlers the constructor already attached.
    /// </summary>
    private bool _handlersDetached;

    /// <summary>
    /// Each callback is invoked with ?.Invoke, so when none is assigned the widget still changes
    /// but nothing outside this panel hears of it.
    /// </summary>
    public Action<float>? UiScaleChanged { get; set; }
    public Action<FontSizePreset>? FontSizeChanged { get; set; }
    public Action<ColorblindnessFilter>? ColorblindFilterChanged { get; set; }
    public Action<bool>? GeometricShapesToggled { get; set; }

    /// <summary>
    /// Controls are created here rather than in _Ready, so the fields are set and handlers attached
    /// before the node ever enters a tree.
    /// </summary>
    public TacticalSettingsAccessibilityTab()
    {
        BuildTab();
    }

    public override void _EnterTree()
    {
        base._EnterTree();
        // Handlers detached on leaving the tree are attached again when it re-enters.
        if (!_handlersDetached) return;
        _handlersDetached = false;
        if (_uiScaleSlider is not null) _uiScaleSlider.ValueChanged += OnUiScaleSliderChanged;
        if (_fontSizeOption is not null) _fontSizeOption.ItemSelected += OnFontSizeSelected;
        if (_colorblindOption is not null) _colorblindOption.ItemSelected += OnColorblindSelected;
        if (_geometricShapesCheck is not null) _geometricShapesCheck.Toggled += OnGeometricShapesToggled;
    }

    public override void _ExitTree()
    {
        if (_uiScaleSlider is not null) _uiScaleSlider.ValueChanged -= OnUiScaleSliderChanged;
        if (_fontSizeOption is not null) _fontSizeOption.ItemSelected -= OnFontSizeSelected;
        if (_colorblindOption is not null) _colorblindOption.ItemSelected -= OnColorblindSelected;
        if (_geometricShapesCheck is not null) _geometricShapesCheck.Toggled -= OnGeometricShapesToggled;
        // The flag is set only after every handler is removed, so the next _EnterTree
        // re-subscribes each one exactly once.
        _handlersDetached = true;
        base._ExitTree();
    }

    private void BuildTab()
    {
        AddThemeConstantOverride("separation", 10);

        // --- 1. Global UI Scale Slider ---
        var scaleHeader = new Label { Text = "GLOBAL UI SCALE (0.80x - 1.50x)" };
        scaleHeader.AddThemeFontSizeOverride("font_size", 12);
        AddChild(scaleHeader);

        var sliderRow = new HBoxContainer();
        // 0.8 to 1.5 in steps of 0.05 gives 15 positions, with 1.0 as the start.
        _uiScaleSlider = new HSlider
        {
            MinValue = 0.8f,
            MaxValue = 1.5f,
            Step = 0.05f,
            Value = 1.0f,
            CustomMinimumSize = new Vector2(260, 20)
        };
        _uiScaleSlider.ValueChanged += OnUiScaleSliderChanged;
        sliderRow.AddChild(_uiScaleSlider);

        // Matches the slider's default of 1.0 and is rewritten only when the slider's value
        // changes.
        _uiScaleValueLabel = new Label { Text = "1.00x" };
        _uiScaleValueLabel.AddThemeFontSizeOverride("font_size", 12);
        sliderRow.AddChild(_uiScaleValueLabel);
        AddChild(sliderRow);

        // --- 2. Font-Size Presets ---
        var fontSizeHeader = new Label { Text = "TYPOGRAPHY FONT SIZE PRESET" };
        fontSizeHeader.AddThemeFontSizeOverride("font_size", 12);
        AddChild(fontSizeHeader);

        _fontSizeOption = new OptionButton();
        // Item ids are the enum values, but OnFontSizeSelected casts the selected index, not the
        // id, to FontSizePreset.
        _fontSizeOption.AddItem("Small (10px)", (int)FontSizePreset.Small);
        _fontSizeOption.AddItem("Medium (12px - Default)", (int)FontSizePreset.Medium);
        _fontSizeOption.AddItem("Large (14px)", (int)FontSizePreset.Large);
        _fontSizeOption.AddItem("Extra Large (16px)", (int)FontSizePreset.ExtraLarge);
        // The handler is attached after this initial Select, so the default choice is not reported
        // through FontSizeChanged.
        _fontSizeOption.Select((int)FontSizePreset.Medium);
        _fontSizeOption.ItemSelected += OnFontSizeSelected;
        AddChild(_fontSizeOption);

        // --- 3. Colorblindness Vision Profile Filters ---
        var colorblindHeader = new Label { Text = "COLORBLINDNESS VISION FILTER" };
        colorblindHeader.AddThemeFontSizeOverride("font_size", 12);
        AddChild(colorblindHeader);

        _colorblindOption = new OptionButton();
        _colorblindOption.AddItem("None (Standard Palette)", (int)ColorblindnessFilter.None);
        _colorblindOption.AddItem("Deuteranopia (Red-Green)", (int)ColorblindnessFilter.Deuteranopia);
        _colorblindOption.AddItem("Protanopia (Red-Weak)", (int)ColorblindnessFilter.Protanopia);
        _colorblindOption.AddItem("Tritanopia (Blue-Yellow)", (int)ColorblindnessFilter.Tritanopia);
        // As with the font list, the initial selection is made before OnColorblindSelected is
        // subscribed.
        _colorblindOption.Select((int)ColorblindnessFilter.None);
        _colorblindOption.ItemSelected += OnColorblindSelected;
        AddChild(_colorblindOption);

        // --- 4. Redundant Shapes (WCAG 1.4.1 Non-Color Channels) ---
        _geometricShapesCheck = new CheckBox
        {
            Text = "ENABLE REDUNDANT GEOMETRIC SHAPES (◆ Hostile, ★ Goldie, ● Allied, ■ Neutral)",
            ButtonPressed = true
        };
        // ButtonPressed is set to true in the initializer before this subscription, so the initial
        // checked state raises no callback.
        _geometricShapesCheck.Toggled += OnGeometricShapesToggled;
        AddChild(_geometricShapesCheck);
    }

    private void OnUiScaleSliderChanged(double value)
    {
        // The value is clamped again before use, e.g. a slider value of 1.25 shows "1.25x" and
        // passes 1.25 to UiScaleChanged.
        float scale = TacticalAccessibilitySettings.ClampUiScale((float)value);
        _uiScaleValueLabel.Text = $"{scale:F2}x";
        UiScaleChanged?.Invoke(scale);
    }

    private void OnFontSizeSelected(long index)
    {
        // The signal's long index is cast straight to the enum with no range check.
        FontSizeChanged?.Invoke((FontSizePreset)index);
    }

    private void OnColorblindSelected(long index)
    {
        ColorblindFilterChanged?.Invoke((ColorblindnessFilter)index);
    }

    private void OnGeometricShapesToggled(bool enabled)
    {
        GeometricShapesToggled?.Invoke(enabled);
    }
}
