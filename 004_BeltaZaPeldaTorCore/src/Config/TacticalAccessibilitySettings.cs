using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.Config;

public static class TacticalAccessibilitySettings
{
    public const float MinUiScale = 0.8f;
    public const float MaxUiScale = 1.5f;
    public const float DefaultUiScale = 1.0f;

    /// <summary>
    /// Clamps the user-provided UI scaling multiplier to safe bounds.
    /// </summary>
    public static float ClampUiScale(float scale)
    {
        // For example, 2.0 becomes 1.5 and 0.5 becomes 0.8.
        return Math.Clamp(scale, MinUiScale, MaxUiScale);
    }

    /// <summary>
    /// Calculates the resolved typeface size for chat logs, combat HUD, and menus.
    /// </summary>
    public static int ResolveFontSize(FontSizePreset preset, int baseSize = 12)
    {
        // With the default base of 12, the sizes are 10, 12, 14 and 16. Only Small has a floor: a
        // base of 9 gives 8, not 7. The larger presets have no upper cap, and an unknown preset
        // falls back to the base size.
        return preset switch
        {
            FontSizePreset.Small => Math.Max(8, baseSize - 2),
            FontSizePreset.Medium => baseSize,
            FontSizePreset.Large => baseSize + 2,
            FontSizePreset.ExtraLarge => baseSize + 4,
            _ => baseSize
        };
    }

    /// <summary>
    /// Maps entity dispositions on the tactical radar to non-color shape characters
    /// (e.g., Diamond ◆ for hostiles, Star ★ for Goldie mobs).
    /// </summary>
    public static char GetGeometricReticleShape(Combat.EntityDisposition disposition)
    {
        // Hostile mobs and enemy pilots share the diamond, so only colour tells them apart. Any
        // unlisted disposition draws the same square as neutral civilians.
        return disposition switch
        {
            Combat.EntityDisposition.HostileMob => '◆',
            Combat.EntityDisposition.EnemyPilot => '◆',
            Combat.EntityDisposition.GoldieMob => '★',
            Combat.EntityDisposition.FriendlyWingman => '●',
            Combat.EntityDisposition.NeutralCivilian => '■',
            _ => '■'
        };
    }

    /// <summary>
    /// Transforms RGBA colors under the chosen colorblindness projection filter (Protanopia, Deuteranopia, Tritanopia).
    /// </summary>
    public static RgbaColor ApplyColorblindFilter(in RgbaColor color, ColorblindnessFilter filter)
    {
        // Any other filter value returns the colour unchanged.
        return filter switch
        {
            ColorblindnessFilter.Protanopia => ApplyProtanopiaProjection(color),
            ColorblindnessFilter.Deuteranopia => ApplyDeuteranopiaProjection(color),
            ColorblindnessFilter.Tritanopia => ApplyTritanopiaProjection(color),
            _ => color
        };
    }

    /// <summary>
    /// Each output channel weights its inputs so they sum to 1, so channels within 0 to 1 stay
    /// within 0 to 1. Alpha passes through unchanged in all three projections.
    /// </summary>
    private static RgbaColor ApplyProtanopiaProjection(in RgbaColor color)
    {
        return new RgbaColor(
            (0.56667f * color.R) + (0.43333f * color.G),
            (0.55833f * color.R) + (0.44167f * color.G),
            (0.24167f * color.G) + (0.75833f * color.B),
            color.A);
    }

    private static RgbaColor ApplyDeuteranopiaProjection(in RgbaColor color)
    {
        return new RgbaColor(
            (0.625f * color.R) + (0.375f * color.G),
            (0.7f * color.R) + (0.3f * color.G),
            (0.3f * color.G) + (0.7f * color.B),
            color.A);
    }

    private static RgbaColor ApplyTritanopiaProjection(in RgbaColor color)
    {
        return new RgbaColor(
            (0.95f * color.R) + (0.05f * color.G),
            (0.43333f * color.G) + (0.56667f * color.B),
            (0.475f * color.G) + (0.525f * color.B),
            color.A);
    }
}
