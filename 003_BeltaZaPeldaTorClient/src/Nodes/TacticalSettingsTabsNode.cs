/*
 * Builds a settings panel holding a tab container with five tabs: audio, display, graphics,
 * controls and accessibility. The tabs are created in the constructor and exposed through
 * read-only properties. The controls tab's invert-pitch, sensitivity and deadzone callbacks are
 * relayed through this node's own settable actions. InitializeSettings passes starting values to
 * that tab.
 */
using System;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

public sealed partial class TacticalSettingsTabsNode : Control
{
    private TabContainer _tabContainer = null!;
    private TacticalSettingsAudioTab _audioTab = null!;
    private TacticalSettingsDisplayTab _displayTab = null!;
    private TacticalSettingsGraphicsTab _graphicsTab = null!;
    private TacticalSettingsKeybindingsTab _keybindingsTab = null!;
    private TacticalSettingsAccessibilityTab _accessibilityTab = null!;

    public TacticalSettingsAudioTab AudioTab => _audioTab;
    public TacticalSettingsDisplayTab DisplayTab => _displayTab;
    public TacticalSettingsGraphicsTab GraphicsTab => _graphicsTab;
    public TacticalSettingsKeybindingsTab KeybindingsTab => _keybindingsTab;
    public TacticalSettingsAccessibilityTab AccessibilityTab => _accessibilityTab;

    /// <summary>
    /// The relay lambdas read these properties each time they fire, so handlers can be assigned or
    /// replaced after construction; a null handler drops the event.
    /// </summary>
    public Action<bool>? InvertPitchToggled { get; set; }
    public Action<float>? SensitivityChanged { get; set; }
    public Action<float>? DeadzoneChanged { get; set; }

    public TacticalSettingsTabsNode()
    {
        // Building in the constructor rather than _Ready means the tab properties and
        // InitializeSettings work before the node enters the scene tree.
        BuildTabs();
    }

    public void InitializeSettings(bool isPitchInverted, float sensitivity, float deadzoneNormalized)
    {
        _keybindingsTab.InitializeSettings(isPitchInverted, sensitivity, deadzoneNormalized);
    }

    private void BuildTabs()
    {
        CustomMinimumSize = new Vector2(440, 320);

        _tabContainer = new TabContainer
        {
            CustomMinimumSize = new Vector2(440, 320)
        };
        // FullRect anchors stretch the container over this control.
        _tabContainer.SetAnchorsPreset(LayoutPreset.FullRect);
        AddChild(_tabContainer);

        // TabContainer uses each child's node name as its tab title, and tabs appear in the order
        // children are added.
        _audioTab = new TacticalSettingsAudioTab { Name = "AUDIO" };
        _tabContainer.AddChild(_audioTab);

        _displayTab = new TacticalSettingsDisplayTab { Name = "DISPLAY" };
        _tabContainer.AddChild(_displayTab);

        _graphicsTab = new TacticalSettingsGraphicsTab { Name = "GRAPHICS" };
        _tabContainer.AddChild(_graphicsTab);

        _keybindingsTab = new TacticalSettingsKeybindingsTab { Name = "CONTROLS" };
        // Each lambda looks up this node's property at call time rather than copying the current
        // delegate.
        _keybindingsTab.InvertPitchToggled = (val) => InvertPitchToggled?.Invoke(val);
        _keybindingsTab.SensitivityChanged = (val) => SensitivityChanged?.Invoke(val);
        _keybindingsTab.DeadzoneChanged = (val) => DeadzoneChanged?.Invoke(val);
        _tabContainer.AddChild(_keybindingsTab);

        _accessibilityTab = new TacticalSettingsAccessibilityTab { Name = "ACCESSIBILITY" };
        _tabContainer.AddChild(_accessibilityTab);
    }
}
