/*
 * Sets the shared look of world-space Label3D nameplates: device-dependent font sizes, a
 * camera-facing billboard, and a dark outline drawn over other geometry. Callers pick a size with
 * ResolveLineHeight or ResolveGateLineHeight for the active input device and pass it to
 * ApplyStyle. They can also pass it to ApplyThreatStyle, which first turns a threat evaluation's
 * identity colour into a Godot Color through the colourblind filter and then calls ApplyStyle.
 */
using System;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Config;
using BeltaZa.PeldaTor.Core.Control;
using Godot;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Autonomous module defining the canonical visual parameters of 3D world nameplates.
/// </summary>
public static class TacticalNameplateStyle
{
    public const float BaseViewportHeight = 1080f;
    public const float FixedScreenPixelSize = 0.0009259259f; // 1 / BaseViewportHeight

    public const int PcLineHeight = 14;
    public const int ConsoleLineHeight = 18;
    public const int MobileLineHeight = 22;
    
    public const int PcGateLineHeight = 16;
    public const int ConsoleGateLineHeight = 22;
    public const int MobileGateLineHeight = 28;

    /// <summary>
    /// All four gamepad families share the console size; unrecognised device values fall back to
    /// the PC size instead of throwing.
    /// </summary>
    public static int ResolveLineHeight(InputDeviceType device)
    {
        return device switch
        {
            InputDeviceType.KeyboardMouse => PcLineHeight,
            InputDeviceType.Xbox => ConsoleLineHeight,
            InputDeviceType.GenericGamepad => ConsoleLineHeight,
            InputDeviceType.PlayStation => ConsoleLineHeight,
            InputDeviceType.NintendoSwitch => ConsoleLineHeight,
            InputDeviceType.MobileTouch => MobileLineHeight,
            _ => PcLineHeight
        };
    }

    /// <summary>
    /// Gate labels use the same device grouping at larger sizes: 16, 22 and 28 against 14, 18 and
    /// 22.
    /// </summary>
    public static int ResolveGateLineHeight(InputDeviceType device)
    {
        return device switch
        {
            InputDeviceType.KeyboardMouse => PcGateLineHeight,
            InputDeviceType.Xbox => ConsoleGateLineHeight,
            InputDeviceType.GenericGamepad => ConsoleGateLineHeight,
            InputDeviceType.PlayStation => ConsoleGateLineHeight,
            InputDeviceType.NintendoSwitch => ConsoleGateLineHeight,
            InputDeviceType.MobileTouch => MobileGateLineHeight,
            _ => PcGateLineHeight
        };
    }

    /// <summary>
    /// Applies the standardized, high-contrast viewport-fixed sizing properties.
    /// </summary>
    public static void ApplyStyle(Label3D label, int targetLineHeight, Color textColor, int outlineSize = 3)
    {
        ArgumentNullException.ThrowIfNull(label);

        label.Billboard = BaseMaterial3D.BillboardModeEnum.Enabled;
        // FixedSize keeps the label the same size on screen at any camera distance, so the font
        // size sets an apparent height that does not shrink with range.
        label.FixedSize = true;
        label.PixelSize = FixedScreenPixelSize;
        // The resolved line height is used directly as the font size, and zero line spacing keeps
        // multi-line plates compact.
        label.FontSize = targetLineHeight;
        label.LineSpacing = 0f;

        // Thick black outlines
        label.OutlineSize = outlineSize;
        // A nearly opaque black outline keeps the text readable against bright or busy
        // backgrounds.
        label.OutlineModulate = new Color(0f, 0f, 0f, 0.92f);
        label.Modulate = textColor;
        
        label.NoDepthTest = true; // Visible through walls
        // Double-sided rendering keeps the text drawn even when the quad faces away from the
        // camera.
        label.DoubleSided = true;
    }

    /// <summary>
    /// Calculates and applies the semantic threat evaluation color style.
    /// </summary>
    public static void ApplyThreatStyle(Label3D label, int targetLineHeight, in ThreatEvaluation threat, ColorblindnessFilter filter = ColorblindnessFilter.None, int outlineSize = 3)
    {
        RgbaColor identity = threat.IdentityColor;
        // The channels are copied one-to-one from the filtered RgbaColor. The null check on the
        // label only happens inside ApplyStyle, after this conversion.
        RgbaColor processed = TacticalAccessibilitySettings.ApplyColorblindFilter(in identity, filter);
        Color textColor = new(processed.R, processed.G, processed.B, processed.A);
        
        ApplyStyle(label, targetLineHeight, textColor, outlineSize);
    }
}
