/*
 * Builds an audio settings panel with a mute checkbox and five labelled volume sliders, created
 * once in the constructor. Moving a slider rewrites its label as a whole percentage and sets the
 * matching audio bus volume in decibels. The master slider addresses bus 0 by index, while the
 * others look up their bus by name and skip it if it is absent. The handler delegates live in
 * fields so the exact same instances can be removed when the node leaves the scene tree and added
 * back when it re-enters.
 */
using System.Globalization;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

public sealed partial class TacticalSettingsAudioTab : VBoxContainer
{
    private static readonly Color CyanPrimary = new Color(0.00f, 0.941f, 1.00f, 0.95f);

    /// <summary>
    /// Kept as fields because removing a freshly written lambda would not match the subscribed
    /// instance, leaving the old one attached.
    /// </summary>
    private readonly Range.ValueChangedEventHandler _masterHandler;
    private readonly Range.ValueChangedEventHandler _musicHandler;
    private readonly Range.ValueChangedEventHandler _sfxHandler;
    private readonly Range.ValueChangedEventHandler _engineHandler;
    private readonly Range.ValueChangedEventHandler _uiHandler;
    private readonly BaseButton.ToggledEventHandler _muteHandler;
    /// <summary>
    /// Starts false because BuildTab already subscribes, so the first _EnterTree must not add a
    /// second copy of each handler.
    /// </summary>
    private bool _handlersDetached;

    private HSlider? _masterSlider;
    private Label? _masterLabel;
    private HSlider? _musicSlider;
    private Label? _musicLabel;
    private HSlider? _sfxSlider;
    private Label? _sfxLabel;
    private HSlider? _engineSlider;
    private Label? _engineLabel;
    private HSlider? _uiSlider;
    private Label? _uiLabel;
    private CheckBox? _muteCheck;

    public TacticalSettingsAudioTab()
    {
        // The labels are read when a handler runs, after BuildTab has assigned them, which is why
        // the null-forgiving operator holds.
        _masterHandler = val => OnVolumeChanged(0, "Master Volume", _masterLabel!, (float)val);
        _musicHandler = val => OnVolumeChanged("Music", "Music (DnB) Volume", _musicLabel!, (float)val);
        _sfxHandler = val => OnVolumeChanged("SFX", "SFX Volume", _sfxLabel!, (float)val);
        _engineHandler = val => OnVolumeChanged("Engine", "Engine Throttle Volume", _engineLabel!, (float)val);
        _uiHandler = val => OnVolumeChanged("UI", "UI Feedback Volume", _uiLabel!, (float)val);
        _muteHandler = OnMuteToggled;

        BuildTab();
    }

    public override void _EnterTree()
    {
        base._EnterTree();
        // Handlers detached on leaving the tree are attached again when it re-enters.
        if (!_handlersDetached) return;
        // Cleared before re-subscribing so a later _EnterTree without an exit in between adds
        // nothing twice.
        _handlersDetached = false;
        if (_masterSlider is not null) _masterSlider.ValueChanged += _masterHandler;
        if (_musicSlider is not null) _musicSlider.ValueChanged += _musicHandler;
        if (_sfxSlider is not null) _sfxSlider.ValueChanged += _sfxHandler;
        if (_engineSlider is not null) _engineSlider.ValueChanged += _engineHandler;
        if (_uiSlider is not null) _uiSlider.ValueChanged += _uiHandler;
        if (_muteCheck is not null) _muteCheck.Toggled += _muteHandler;
    }

    public override void _ExitTree()
    {
        if (_masterSlider is not null) _masterSlider.ValueChanged -= _masterHandler;
        if (_musicSlider is not null) _musicSlider.ValueChanged -= _musicHandler;
        if (_sfxSlider is not null) _sfxSlider.ValueChanged -= _sfxHandler;
        if (_engineSlider is not null) _engineSlider.ValueChanged -= _engineHandler;
        if (_uiSlider is not null) _uiSlider.ValueChanged -= _uiHandler;
        if (_muteCheck is not null) _muteCheck.Toggled -= _muteHandler;
        // Set only after removal so the next _EnterTree knows it must reattach.
        _handlersDetached = true;
        base._ExitTree();
    }

    private void BuildTab()
    {
        this.AddThemeConstantOverride("separation", 8);

        // Mute
        _muteCheck = new CheckBox
        {
            Text = "MUTE ALL AUDIO OUTPUT"
        };
        _muteCheck.AddThemeColorOverride("font_color", CyanPrimary);
        _muteCheck.Toggled += _muteHandler;
        AddChild(_muteCheck);

        // Master Volume Slider
        (_masterLabel, _masterSlider) = CreateVolumeSlider("Master Volume", 0.85f, _masterHandler);

        // Music Volume Slider
        (_musicLabel, _musicSlider) = CreateVolumeSlider("Music (DnB) Volume", 0.8f, _musicHandler);

        // SFX Volume Slider
        (_sfxLabel, _sfxSlider) = CreateVolumeSlider("SFX Volume", 0.9f, _sfxHandler);

        // Engine Volume Slider
        (_engineLabel, _engineSlider) = CreateVolumeSlider("Engine Throttle Volume", 0.8f, _engineHandler);

        // UI Volume Slider
        (_uiLabel, _uiSlider) = CreateVolumeSlider("UI Feedback Volume", 0.85f, _uiHandler);
    }

    private (Label Label, HSlider Slider) CreateVolumeSlider(string labelText, float initialVal, Range.ValueChangedEventHandler handler)
    {
        // The label is written directly here, e.g. 0.85 formats as "Master Volume: 85%", since the
        // handler does not fire for the initial value.
        var label = new Label { Text = string.Create(CultureInfo.InvariantCulture, $"{labelText}: {initialVal * 100:F0}%") };
        label.AddThemeFontSizeOverride("font_size", 12);
        AddChild(label);

        // Value is set before the handler is subscribed, so initial slider positions do not reach
        // the audio buses. Step 0.05 gives 21 positions from 0 to 1.
        var slider = new HSlider
        {
            MinValue = 0.0,
            MaxValue = 1.0,
            Step = 0.05,
            Value = initialVal,
            CustomMinimumSize = new Vector2(380, 20)
        };
        slider.ValueChanged += handler;
        AddChild(slider);

        return (label, slider);
    }

    private static void OnVolumeChanged(int busIndex, string title, Label label, float value)
    {
        label.Text = string.Create(CultureInfo.InvariantCulture, $"{title}: {value * 100:F0}%");
        // The range check keeps SetBusVolumeDb from being called when bus 0 does not exist.
        if (busIndex >= 0 && busIndex < AudioServer.GetBusCount())
        {
            // Values at or below 0.001 use a fixed -80 dB floor instead of the logarithm, which
            // would go to negative infinity at 0. For example, 0.5 maps to about -6 dB.
            var db = value <= 0.001f ? -80.0f : Mathf.LinearToDb(value);
            AudioServer.SetBusVolumeDb(busIndex, db);
        }
    }

    private static void OnVolumeChanged(string busName, string title, Label label, float value)
    {
        label.Text = string.Create(CultureInfo.InvariantCulture, $"{title}: {value * 100:F0}%");
        // GetBusIndex yields -1 for an unknown name, so a missing bus only updates the label.
        var idx = AudioServer.GetBusIndex(busName);
        if (idx >= 0)
        {
            var db = value <= 0.001f ? -80.0f : Mathf.LinearToDb(value);
            AudioServer.SetBusVolumeDb(idx, db);
        }
    }

    private static void OnMuteToggled(bool muted)
    {
        // Only bus 0's mute flag changes, and the other buses keep their own volume and mute
        // settings.
        if (AudioServer.GetBusCount() > 0)
        {
            AudioServer.SetBusMute(0, muted);
        }
    }
}
