/*
 * Builds a graphics panel with a quality preset, a bloom toggle, a shadow size list and an MSAA
 * list, and applies the shadow and MSAA choices to Godot's rendering server and root viewport.
 * Bloom and shadow choices are also kept in public read-only properties for other code to read;
 * this class does nothing else with the bloom flag. Picking a preset moves the other controls and
 * calls their handlers, so one preset choice drives all settings. Handlers attached in the
 * constructor are removed on leaving the tree and re-added only after such a removal.
 */
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Tactical Settings Graphics Tab Content container.
/// Configures quality preset, bloom, shadows & anti-aliasing.
/// </summary>
public sealed partial class TacticalSettingsGraphicsTab : VBoxContainer
{
    private OptionButton? _presetOption;
    private CheckBox? _bloomCheck;
    private OptionButton? _shadowOption;
    private OptionButton? _msaaOption;
    /// <summary>
    /// Keeps _EnterTree from re-attaching handlers on the first entry, when the constructor's
    /// subscriptions are still live.
    /// </summary>
    private bool _handlersDetached;

    /// <summary>
    /// The default matches the checkbox state set in BuildTab. It changes only through
    /// OnBloomToggled.
    /// </summary>
    public bool IsBloomEnabled { get; private set; } = true;
    /// <summary>
    /// Index into the shadow list (0 Low to 3 Ultra). The default 2 is also the list's initial
    /// selection.
    /// </summary>
    public int ShadowQualityIndex { get; private set; } = 2;

    public TacticalSettingsGraphicsTab()
    {
        BuildTab();
    }

    public override void _EnterTree()
    {
        base._EnterTree();
        // Handlers detached on leaving the tree are attached again when it re-enters.
        if (!_handlersDetached) return;
        _handlersDetached = false;
        if (_presetOption is not null)
            _presetOption.ItemSelected += OnPresetSelected;
        if (_bloomCheck is not null)
            _bloomCheck.Toggled += OnBloomToggled;
        if (_shadowOption is not null)
            _shadowOption.ItemSelected += OnShadowSelected;
        if (_msaaOption is not null)
            _msaaOption.ItemSelected += OnMsaaSelected;
    }

    public override void _ExitTree()
    {
        if (_presetOption is not null)
            _presetOption.ItemSelected -= OnPresetSelected;
        if (_bloomCheck is not null)
            _bloomCheck.Toggled -= OnBloomToggled;
        if (_shadowOption is not null)
            _shadowOption.ItemSelected -= OnShadowSelected;
        if (_msaaOption is not null)
            _msaaOption.ItemSelected -= OnMsaaSelected;

        _handlersDetached = true;
        base._ExitTree();
    }

    private void BuildTab()
    {
        AddThemeConstantOverride("separation", 10);

        // 1. Graphics Preset
        Label presetLabel = new Label { Text = "GRAPHICS QUALITY PRESET" };
        presetLabel.AddThemeFontSizeOverride("font_size", 12);
        AddChild(presetLabel);

        _presetOption = new OptionButton();
        _presetOption.AddItem("Low (Maximum Performance)", 0);
        _presetOption.AddItem("Medium (Balanced)", 1);
        _presetOption.AddItem("High (Tactical Recommended)", 2);
        _presetOption.AddItem("Ultra (Max Fidelity)", 3);
        // The initial selections of preset, shadow and MSAA only set what the lists show. None of
        // their handlers run here, so the renderer keeps its own values until a choice is made.
        _presetOption.Select(2);
        _presetOption.ItemSelected += OnPresetSelected;
        AddChild(_presetOption);

        // 2. Bloom / Post Processing
        _bloomCheck = new CheckBox { Text = "TACTICAL HUD BLOOM & GLOW POST-PROCESSING" };
        _bloomCheck.ButtonPressed = IsBloomEnabled;
        _bloomCheck.Toggled += OnBloomToggled;
        AddChild(_bloomCheck);

        // 3. Shadow Quality
        Label shadowLabel = new Label { Text = "SHADOW MAP RESOLUTION & FILTERING" };
        shadowLabel.AddThemeFontSizeOverride("font_size", 12);
        AddChild(shadowLabel);

        _shadowOption = new OptionButton();
        _shadowOption.AddItem("Low (1024 px)", 0);
        _shadowOption.AddItem("Medium (2048 px)", 1);
        _shadowOption.AddItem("High (4096 px)", 2);
        _shadowOption.AddItem("Ultra (8192 px)", 3);
        _shadowOption.Select(ShadowQualityIndex);
        _shadowOption.ItemSelected += OnShadowSelected;
        AddChild(_shadowOption);

        // 4. MSAA
        Label aaLabel = new Label { Text = "ANTI-ALIASING (MSAA 3D)" };
        aaLabel.AddThemeFontSizeOverride("font_size", 12);
        AddChild(aaLabel);

        _msaaOption = new OptionButton();
        _msaaOption.AddItem("Disabled", 0);
        _msaaOption.AddItem("2x MSAA", 1);
        _msaaOption.AddItem("4x MSAA", 2);
        _msaaOption.AddItem("8x MSAA", 3);
        _msaaOption.Select(1);
        _msaaOption.ItemSelected += OnMsaaSelected;
        AddChild(_msaaOption);
    }

    private void OnPresetSelected(long index)
    {
        // Preset n selects entry n in both the shadow and MSAA lists, so High (2) gives 4096 px
        // shadows and 4x MSAA. Only Low turns bloom off. Unknown indices change nothing.
        switch (index)
        {
            case 0: // Low
                // Setting ButtonPressed raises Toggled when the state changes while the handler is
                // attached, which updates IsBloomEnabled.
                _bloomCheck!.ButtonPressed = false;
                // Select does not raise ItemSelected, so the shadow and MSAA handlers are called
                // directly below.
                _shadowOption!.Select(0);
                _msaaOption!.Select(0);
                OnMsaaSelected(0);
                OnShadowSelected(0);
                break;
            case 1: // Medium
                _bloomCheck!.ButtonPressed = true;
                _shadowOption!.Select(1);
                _msaaOption!.Select(1);
                OnMsaaSelected(1);
                OnShadowSelected(1);
                break;
            case 2: // High
                _bloomCheck!.ButtonPressed = true;
                _shadowOption!.Select(2);
                _msaaOption!.Select(2);
                OnMsaaSelected(2);
                OnShadowSelected(2);
                break;
            case 3: // Ultra
                _bloomCheck!.ButtonPressed = true;
                _shadowOption!.Select(3);
                _msaaOption!.Select(3);
                OnMsaaSelected(3);
                OnShadowSelected(3);
                break;
        }
    }

    private void OnBloomToggled(bool enabled)
    {
        IsBloomEnabled = enabled;
    }

    private void OnShadowSelected(long index)
    {
        ShadowQualityIndex = (int)index;
        // Unknown indices fall back to 4096, while ShadowQualityIndex still stores the raw index.
        int size = index switch
        {
            0 => 1024,
            1 => 2048,
            2 => 4096,
            3 => 8192,
            _ => 4096
        };
        ApplyShadowAtlasSize(size);
    }

    private static void OnMsaaSelected(long index)
    {
        // Index 0 and any unknown index both give Disabled.
        Viewport.Msaa msaa = index switch
        {
            1 => Viewport.Msaa.Msaa2X,
            2 => Viewport.Msaa.Msaa4X,
            3 => Viewport.Msaa.Msaa8X,
            _ => Viewport.Msaa.Disabled
        };

        // Apply to the root viewport anti-aliasing
        Viewport? rootVp = (Engine.GetMainLoop() as SceneTree)?.Root;
        // If the main loop is not a SceneTree, no viewport is found and the choice is dropped.
        if (rootVp is not null)
        {
            rootVp.Msaa3D = msaa;
        }
    }

    private static void ApplyShadowAtlasSize(int size)
    {
        // Sets the directional shadow atlas size; the second argument asks for 16-bit depth.
        RenderingServer.DirectionalShadowAtlasSetSize(size, true);
    }
}
