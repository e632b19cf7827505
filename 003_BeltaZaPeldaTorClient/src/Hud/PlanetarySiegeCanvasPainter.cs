/*
 * Draws a centred siege banner a quarter of the way down the viewport, built from the siege part
 * of the HUD telemetry. Nothing is drawn while the outcome is ContestedSiege and no siege
 * projectiles are active. Otherwise the outcome selects the border and header colour and the
 * header text. The detail line shows war-chest credits once victory is declared, and the active
 * impact count before that.
 */
using System;
using Godot;
using BeltaZa.PeldaTor.Core.Warfare.Siege;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Renders orbital planetary siege war status banners and Planetary Victory banners on the HUD viewport canvas.
/// </summary>
public static class PlanetarySiegeCanvasPainter
{
#pragma warning disable SA1310
    private static readonly Color NavyPanelColor = new(0.039f, 0.078f, 0.141f, 0.950f);
    private static readonly Color CyanPrimaryColor = new(0.000f, 0.941f, 1.000f, 0.950f);
    private static readonly Color AmberAccentColor = new(1.000f, 0.720f, 0.180f, 0.950f);
    private static readonly Color RedAlertColor = new(1.000f, 0.220f, 0.220f, 0.950f);
#pragma warning restore SA1310

    public static void DrawPlanetarySiegeBanner(CanvasItem canvas, Vector2 viewportSize, in TacticalHudTelemetry telemetry)
    {
        ArgumentNullException.ThrowIfNull(canvas);

        PlanetarySiegeHudTelemetry siege = telemetry.PlanetarySiege;

        // Either victory outcome draws the banner even with zero projectiles. A contested siege
        // draws it only while projectiles are active.
        if (siege.Outcome == PlanetaryWarOutcome.ContestedSiege && siege.ActiveSiegeProjectilesCount == 0)
        {
            return; // Nothing to show while no siege activity is going on
        }

        Font font = ThemeDB.FallbackFont;
        float width = 540f;
        float height = 36f;
        // Centres the 540 px banner: a 1920 px viewport gives (1920 − 540) / 2 = 690.
        float left = (viewportSize.X - width) * 0.5f;
        float top = viewportSize.Y * 0.25f;

        Rect2 bannerRect = new(new Vector2(left, top), new Vector2(width, height));
        canvas.DrawRect(bannerRect, NavyPanelColor, filled: true);

        // Any outcome other than the two victories, including a contested siege with projectiles,
        // gets the red alert colour.
        Color borderCol = siege.Outcome switch
        {
            PlanetaryWarOutcome.DirectorateVictory => CyanPrimaryColor,
            PlanetaryWarOutcome.SyndicateVictory => AmberAccentColor,
            _ => RedAlertColor
        };

        canvas.DrawRect(bannerRect, borderCol, filled: false, width: 2f);

        string headerText = siege.Outcome switch
        {
            PlanetaryWarOutcome.DirectorateVictory => "★ PLANETARY VICTORY: BELTAZA DIRECTORATE ★",
            PlanetaryWarOutcome.SyndicateVictory => "★ PLANETARY VICTORY: FRONTIER SYNDICATE ★",
            _ => "ORBITAL STRIKE IN PROGRESS // INCOMING SIEGE ORDNANCE"
        };

        // Text starts 10 px inside the banner and is centred across width − 20, so it keeps 10 px
        // margins on both sides.
        canvas.DrawString(
            font,
            bannerRect.Position + new Vector2(10f, 16f),
            headerText,
            alignment: HorizontalAlignment.Center,
            width: width - 20f,
            fontSize: 11,
            modulate: borderCol);

        // This line depends on IsVictoryDeclared, not on Outcome, so the header and the detail
        // line follow separate fields.
        string detailText = siege.IsVictoryDeclared
            ? $"WAR-CHEST CREDITS AWARDED: +{siege.WarChestCredits:N0} CREDITS"
            : $"ACTIVE SIEGE IMPACTS: {siege.ActiveSiegeProjectilesCount}";

        canvas.DrawString(
            font,
            bannerRect.Position + new Vector2(10f, 30f),
            detailText,
            alignment: HorizontalAlignment.Center,
            width: width - 20f,
            fontSize: 9,
            modulate: Colors.White);
    }
}
