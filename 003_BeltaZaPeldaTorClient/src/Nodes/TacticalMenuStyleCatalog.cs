/*
 * Builds Godot buttons and flat style boxes with one shared look. CreateButton puts a normal and a
 * hover style box on a new Button. Both button and panel styles are presets of CreateBoxStyle that
 * differ only in border width, corner radius and content margin.
 */
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

public static class TacticalMenuStyleCatalog
{
    private static readonly Color DefaultButtonBg = new(0.060f, 0.120f, 0.220f, 0.88f);
    private static readonly Color HoverButtonBg = new(0.100f, 0.200f, 0.350f, 0.98f);
    private static readonly Color HoverCyan = new(0.000f, 0.941f, 1.000f, 0.95f);

    public static Button CreateButton(string text, Color textColor, Color? customBg = null)
    {
        var btn = new Button { Text = text };
        btn.AddThemeColorOverride("font_color", textColor);
        btn.AddThemeColorOverride("font_hover_color", HoverCyan);
        // The normal style uses the caller's colour for its border, and the background defaults
        // when no custom one is given. The hover style always uses the fixed hover colours.
        btn.AddThemeStyleboxOverride("normal", CreateButtonStyle(customBg ?? DefaultButtonBg, textColor));
        btn.AddThemeStyleboxOverride("hover", CreateButtonStyle(HoverButtonBg, HoverCyan));
        btn.AddThemeFontSizeOverride("font_size", 13);
        return btn;
    }

    public static StyleBoxFlat CreatePanelStyle(Color bg, Color border)
    {
        return CreateBoxStyle(bg, border, borderWidth: 2, radius: 4, margin: 16);
    }

    public static StyleBoxFlat CreateButtonStyle(Color bg, Color border)
    {
        return CreateBoxStyle(bg, border, borderWidth: 1, radius: 2, margin: 6);
    }

    /// <summary>
    /// Each call returns a new StyleBoxFlat, so changing one control's style does not affect the
    /// others.
    /// </summary>
    public static StyleBoxFlat CreateBoxStyle(Color bg, Color border, int borderWidth, int radius, int margin)
    {
        var style = new StyleBoxFlat
        {
            BgColor = bg,
            BorderColor = border
        };
        style.SetBorderWidthAll(borderWidth);
        style.SetCornerRadiusAll(radius);
        style.SetContentMarginAll(margin);
        return style;
    }
}
