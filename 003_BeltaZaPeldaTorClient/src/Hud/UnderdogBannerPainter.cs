/*
 * Draws a narrow defense-overclock banner near the bottom centre of the screen while underdog
 * balancing is active and the tier is not Parity. The tier picks a single colour used for both the
 * border and the text. The beneficiary faction picks the prefix placed before the status message.
 */
using System;
using BeltaZa.PeldaTor.Core.Warfare.Balancing;
using Godot;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Draws a sleek tactical HUD banner indicating Galactic Asymmetry Defense Overclocks.
/// </summary>
public static class UnderdogBannerPainter
{
    private static readonly Color NavyPanelColor = new(0.039f, 0.078f, 0.141f, 0.9f);
    private static readonly Color AmberAccentColor = new(1.00f, 0.72f, 0.18f, 0.95f);
    private static readonly Color RedAlertColor = new(1.00f, 0.22f, 0.22f, 0.95f);
    private static readonly Color GreenVictoryColor = new(0.20f, 0.95f, 0.40f, 0.95f);

    public static void DrawUnderdogBanner(CanvasItem canvas, Vector2 viewportSize, in TacticalHudTelemetry telemetry)
    {
        ArgumentNullException.ThrowIfNull(canvas);

        UnderdogHudTelemetry underdog = telemetry.Underdog;
        // Either an inactive state or the Parity tier hides the banner.
        if (!underdog.IsActive || underdog.Tier == UnderdogTensionTier.Parity)
        {
            return;
        }

        Font font = ThemeDB.FallbackFont;
        const float bannerWidth = 460f;
        const float bannerHeight = 26f;
        float screenX = (viewportSize.X - bannerWidth) * 0.5f;
        // The banner sits 140 px above the bottom edge; on a 1920x1080 viewport it spans x 730 to
        // 1190 and y 940 to 966.
        float screenY = viewportSize.Y - 140f;

        Rect2 bannerRect = new(
            new Vector2(screenX, screenY),
            new Vector2(bannerWidth, bannerHeight));

        // Panel backdrop
        canvas.DrawRect(bannerRect, NavyPanelColor);
        // MinorDeficit is amber, CriticalCollapse is red, and any other non-Parity tier is green.
        Color borderColor = underdog.Tier switch
        {
            UnderdogTensionTier.MinorDeficit => AmberAccentColor,
            UnderdogTensionTier.CriticalCollapse => RedAlertColor,
            _ => GreenVictoryColor
        };
        canvas.DrawRect(bannerRect, borderColor, false, width: 1.2f);

        // Any faction other than the Directorate gets the SYN prefix.
        string ownerLabel = underdog.BeneficiaryFaction == Core.Zones.ZoneFaction.BeltaZaDirectorate
            ? "[DIR DEFENSE OVERCLOCK]"
            : "[SYN DEFENSE OVERCLOCK]";
        
        string label = $"{ownerLabel} {underdog.StatusMessage}";

        // The baseline sits 17 px below the top of the 26 px banner, and the text is centred in
        // 444 px, leaving 8 px on each side.
        canvas.DrawString(font, bannerRect.Position + new Vector2(8f, bannerHeight - 9f), label,
            HorizontalAlignment.Center, bannerWidth - 16f, 9, borderColor);
    }
}
