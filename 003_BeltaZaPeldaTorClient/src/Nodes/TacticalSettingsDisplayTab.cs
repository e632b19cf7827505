/*
 * Builds a settings panel of window mode, resolution and vsync controls whose choices go straight
 * to Godot's DisplayServer for the main window. The controls are made in the constructor, and
 * their handlers are attached there. Window mode and vsync start from the current window state.
 * Leaving the scene tree detaches the handlers and re-entering attaches them again, with a flag so
 * that they are never attached twice.
 */
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Tactical Settings Display Tab Content container.
/// Configures window mode, resolution and vertical sync.
/// </summary>
public sealed partial class TacticalSettingsDisplayTab : VBoxContainer
{
    private OptionButton? _windowModeOption;
    private OptionButton? _resolutionOption;
    private CheckBox? _vsyncCheck;
    /// <summary>
    /// Set only by _ExitTree. It tells _EnterTree whether handlers need re-adding, because the
    /// first entry into the tree follows the constructor, which has already attached them.
    /// </summary>
    private bool _handlersDetached;

    /// <summary>
    /// Item ids in the resolution list are indices into this array, and OnResolutionSelected reads
    /// it by the same index, so the order of entries matters.
    /// </summary>
    private static readonly (int Width, int Height, string Label)[] Resolutions =
    {
        (1280, 720, "1280 x 720 (HD 16:9)"),
        (1600, 900, "1600 x 900 (HD+ 16:9)"),
        (1920, 1080, "1920 x 1080 (FHD 16:9)"),
        (2560, 1440, "2560 x 1440 (QHD 16:9)"),
        (3840, 2160, "3840 x 2160 (4K UHD)")
    };

    public TacticalSettingsDisplayTab()
    {
        BuildTab();
    }

    public override void _EnterTree()
    {
        base._EnterTree();
        if (!_handlersDetached) return;
        _handlersDetached = false;
        if (_windowModeOption is not null)
            _windowModeOption.ItemSelected += OnWindowModeSelected;
        if (_resolutionOption is not null)
            _resolutionOption.ItemSelected += OnResolutionSelected;
        if (_vsyncCheck is not null)
            _vsyncCheck.Toggled += OnVsyncToggled;
    }

    public override void _ExitTree()
    {
        if (_windowModeOption is not null)
            _windowModeOption.ItemSelected -= OnWindowModeSelected;
        if (_resolutionOption is not null)
            _resolutionOption.ItemSelected -= OnResolutionSelected;
        if (_vsyncCheck is not null)
            _vsyncCheck.Toggled -= OnVsyncToggled;
        _handlersDetached = true;

        base._ExitTree();
    }

    private void BuildTab()
    {
        AddThemeConstantOverride("separation", 10);

        // 1. Window Mode
        Label modeLabel = new Label { Text = "WINDOW MODE" };
        modeLabel.AddThemeFontSizeOverride("font_size", 12);
        AddChild(modeLabel);

        _windowModeOption = new OptionButton();
        _windowModeOption.AddItem("Windowed", 0);
        _windowModeOption.AddItem("Borderless Windowed", 1);
        _windowModeOption.AddItem("Exclusive Fullscreen", 2);
        _windowModeOption.Select(DetermineCurrentModeIndex());
        _windowModeOption.ItemSelected += OnWindowModeSelected;
        AddChild(_windowModeOption);

        // 2. Resolution
        Label resLabel = new Label { Text = "DISPLAY RESOLUTION" };
        resLabel.AddThemeFontSizeOverride("font_size", 12);
        AddChild(resLabel);

        _resolutionOption = new OptionButton();
        for (int i = 0; i < Resolutions.Length; i++)
        {
            _resolutionOption.AddItem(Resolutions[i].Label, i);
        }
        // The preselection is fixed at index 2 (1920 x 1080). It is not read from the actual
        // window size and is not applied until the user picks an entry.
        _resolutionOption.Select(2); // Default 1920x1080
        _resolutionOption.ItemSelected += OnResolutionSelected;
        AddChild(_resolutionOption);

        // 3. VSync Toggle
        _vsyncCheck = new CheckBox { Text = "ENABLE VERTICAL SYNC (VSYNC)" };
        // Any mode other than Disabled, such as adaptive or mailbox, shows as checked. Toggling
        // the box on later sets plain Enabled.
        _vsyncCheck.ButtonPressed = DisplayServer.WindowGetVsyncMode() != DisplayServer.VSyncMode.Disabled;
        _vsyncCheck.Toggled += OnVsyncToggled;
        AddChild(_vsyncCheck);
    }

    private static int DetermineCurrentModeIndex()
    {
        DisplayServer.WindowMode mode = DisplayServer.WindowGetMode();
        // Both fullscreen modes map to the Exclusive Fullscreen entry (2). Otherwise the
        // borderless flag decides between 1 and 0.
        if (mode == DisplayServer.WindowMode.ExclusiveFullscreen || mode == DisplayServer.WindowMode.Fullscreen)
            return 2;

        bool isBorderless = DisplayServer.WindowGetFlag(DisplayServer.WindowFlags.Borderless);
        if (isBorderless) return 1;

        return 0;
    }

    private static void OnWindowModeSelected(long index)
    {
        // Indices outside 0 to 2 match no case and change nothing.
        switch (index)
        {
            case 0:
                // The borderless flag is cleared so that a window left borderless by entry 1 gets
                // its frame back.
                DisplayServer.WindowSetFlag(DisplayServer.WindowFlags.Borderless, false);
                DisplayServer.WindowSetMode(DisplayServer.WindowMode.Windowed);
                break;
            case 1:
                // The mode is set to windowed first, so leaving fullscreen ends in a windowed
                // state that then gets the borderless flag.
                DisplayServer.WindowSetMode(DisplayServer.WindowMode.Windowed);
                DisplayServer.WindowSetFlag(DisplayServer.WindowFlags.Borderless, true);
                break;
            case 2:
                // The borderless flag is left as it was.
                DisplayServer.WindowSetMode(DisplayServer.WindowMode.ExclusiveFullscreen);
                break;
        }
    }

    private static void OnResolutionSelected(long index)
    {
        // Out-of-range indices are ignored. Index 3, for example, sets a 2560 x 1440 window.
        if (index >= 0 && index < Resolutions.Length)
        {
            var res = Resolutions[index];
            DisplayServer.WindowSetSize(new Vector2I(res.Width, res.Height));
        }
    }

    private static void OnVsyncToggled(bool enabled)
    {
        DisplayServer.WindowSetVsyncMode(enabled ? DisplayServer.VSyncMode.Enabled : DisplayServer.VSyncMode.Disabled);
    }
}
