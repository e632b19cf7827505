/*
 * Paints a squadron roster tray onto a CanvasItem using the built-in 2D draw calls: a header panel
 * with the squadron title and formation status, one card per wingman with shield and hull bars,
 * and a centered callout banner. The methods share only the static colour palette below and keep
 * no other state. Each panel draws its filled navy background first and its outline and text
 * afterwards, so later calls paint over earlier ones.
 */
using System;
using System.Globalization;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Formations;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Squadrons.Comms;
using BeltaZa.PeldaTor.Core.Squadrons.Telemetry;
using Godot;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Draws the Retro-Futurist tactical cyan Squadron Roster Tray
/// with wingman role letters, distances, dual shield/hull bars,
/// target indicators, active formation state, and high-priority callout banners.
/// </summary>
public static class SquadronTrayCanvasPainter
{
    private static readonly Color NavyPanelColor = new(0.039f, 0.078f, 0.141f, 0.88f);
    private static readonly Color CyanPrimaryColor = new(0.0f, 0.941f, 1.0f, 0.95f);
    private static readonly Color CyanMutedColor = new(0.0f, 0.941f, 1.0f, 0.35f);
    private static readonly Color AmberAccentColor = new(1.0f, 0.72f, 0.18f, 0.95f);
    private static readonly Color GreenCoherenceColor = new(0.20f, 0.95f, 0.40f, 0.95f);

    private static void DrawHeaderAndFormation(CanvasItem canvas, Font font, Vector2 origin, in SquadronFormationHudTelemetry formation)
    {
        // Null or empty tag and name fall back to defaults, so an empty formation still shows
        // "[SQD] TACTICAL FLIGHT ELEMENT".
        var tag = string.IsNullOrEmpty(formation.SquadronTag) ? "SQD" : formation.SquadronTag;
        var name = string.IsNullOrEmpty(formation.SquadronName) ? "TACTICAL FLIGHT ELEMENT" : formation.SquadronName;
        var title = "[" + tag + "] " + name;

        // The header is a 320x42 panel; the fill goes down before the 1px border so the border
        // stays visible.
        var headerRect = new Rect2(origin, new Vector2(320f, 42f));
        canvas.DrawRect(headerRect, NavyPanelColor, filled: true);
        canvas.DrawRect(headerRect, CyanPrimaryColor, filled: false, width: 1.0f);

        canvas.DrawString(
            font,
            origin + new Vector2(10f, 16f),
            title,
            HorizontalAlignment.Left,
            -1.0f,
            12,
            CyanPrimaryColor);

        // With no active formation the second header line shows a muted free-flight label and no
        // buff text.
        if (formation.ActiveFormation != FormationKind.None)
        {
            // Invariant culture keeps the percentage format independent of the user's locale; a
            // CoherenceRatio of 0.874 becomes 87.4 and prints as "87%" with F0.
            var formTitle = string.Create(CultureInfo.InvariantCulture, $"FORM: {formation.ActiveFormation} [{(formation.CoherenceRatio * 100f):F0}%]");
            // Green signals that formation buffs are active; amber means the formation is held
            // without them.
            var titleColor = formation.HasActiveBuffs ? GreenCoherenceColor : AmberAccentColor;

            canvas.DrawString(
                font,
                origin + new Vector2(10f, 32f),
                formTitle,
                HorizontalAlignment.Left,
                -1.0f,
                11,
                titleColor);

            // The buff text is right-aligned in a 130px box starting at x=180, so it ends at
            // x=310, inside the 320px panel.
            var buffs = GetFormationBuffText(formation.ActiveFormation);
            canvas.DrawString(
                font,
                origin + new Vector2(180f, 32f),
                buffs,
                HorizontalAlignment.Right,
                width: 130f,
                fontSize: 10,
                modulate: CyanPrimaryColor);
        }
        else
        {
            canvas.DrawString(
                font,
                origin + new Vector2(10f, 32f),
                "FORMATION: SPREAD / FREE-FLIGHT",
                HorizontalAlignment.Left,
                -1.0f,
                11,
                CyanMutedColor);
        }
    }

    private static void DrawWingmanCard(CanvasItem canvas, Font font, Vector2 origin, in WingmanVitalsTelemetry wingman)
    {
        var cardRect = new Rect2(origin, new Vector2(320f, 36f));
        canvas.DrawRect(cardRect, NavyPanelColor, filled: true);
        canvas.DrawRect(cardRect, CyanMutedColor, filled: false, width: 0.75f);

        // Only Interceptor has a letter; every other role shows "?".
        var roleLetter = wingman.Role switch
        {
            FrameRole.Interceptor => "I",
            _ => "?",
        };

        var nameColor = wingman.IsInFormation ? GreenCoherenceColor : CyanPrimaryColor;
        // Distance is rounded to whole metres by F0, so 1234.6 prints as "1235M".
        var nameLabel = $"[{roleLetter}] {wingman.Callsign} // {wingman.DistanceMeters:F0}M";

        canvas.DrawString(
            font,
            origin + new Vector2(10f, 15f),
            nameLabel,
            HorizontalAlignment.Left,
            -1.0f,
            11,
            nameColor);

        // The two 135px bars sit side by side: shield spans x=10..145 and hull spans x=155..290
        // within the 320px card.
        var barWidth = 135f;
        var shieldTrack = new Rect2(origin + new Vector2(10f, 22f), new Vector2(barWidth, 5f));
        // Clamping keeps the fill inside its track; a ratio of 0.4 fills 54px, and values below 0
        // or above 1 draw as empty or full.
        var shieldFill = new Rect2(
            shieldTrack.Position,
            new Vector2(barWidth * Math.Clamp(wingman.ShieldRatio, 0.0f, 1.0f), 5f));

        // The muted track is drawn before the fill so the fill lies on top of it.
        canvas.DrawRect(shieldTrack, CyanMutedColor, filled: true);
        canvas.DrawRect(shieldFill, CyanPrimaryColor, filled: true);

        var hullTrack = new Rect2(origin + new Vector2(155f, 22f), new Vector2(barWidth, 5f));
        var hullFill = new Rect2(
            hullTrack.Position,
            new Vector2(barWidth * Math.Clamp(wingman.HullRatio, 0.0f, 1.0f), 5f));

        canvas.DrawRect(hullTrack, CyanMutedColor, filled: true);
        canvas.DrawRect(hullFill, AmberAccentColor, filled: true);

        // The target label is drawn only for ids above zero.
        if (wingman.TargetEntityId > 0)
        {
            var tgtLabel = $"TGT:{wingman.TargetEntityId}";
            canvas.DrawString(
                font,
                origin + new Vector2(295f, 26f),
                tgtLabel,
                HorizontalAlignment.Right,
                -1.0f,
                9,
                AmberAccentColor);
        }
    }

    private static void DrawCalloutBanner(CanvasItem canvas, Font font, Vector2 viewportSize, in SquadronCalloutOrder order)
    {
        var banner = order.BannerText;
        // An empty or null banner text draws nothing at all, not even the frame.
        if (string.IsNullOrEmpty(banner))
        {
            return;
        }

        // The 480x32 banner is centred horizontally at y=42; on a 1920px-wide viewport it spans
        // x=720..1200.
        var bannerRect = new Rect2(
            new Vector2(viewportSize.X * 0.5f - 240f, 42f),
            new Vector2(480f, 32f));

        canvas.DrawRect(bannerRect, NavyPanelColor, filled: true);
        canvas.DrawRect(bannerRect, AmberAccentColor, filled: false, width: 2.0f);

        // Starting the text at the box's left edge with a 480px width and centre alignment centres
        // it in the banner; 21px down places the baseline inside the 32px height.
        canvas.DrawString(
            font,
            bannerRect.Position + new Vector2(0f, 21f),
            banner,
            HorizontalAlignment.Center,
            width: 480f,
            fontSize: 13,
            modulate: AmberAccentColor);
    }

    private static string GetFormationBuffText(FormationKind kind)
    {
        // Formation kinds not listed here, including None, give an empty string.
        return kind switch
        {
            FormationKind.Echelon => "+15% SPD -20% BST",
            FormationKind.VicWedge => "+15% DMG SLIPSTREAM",
            FormationKind.Diamond => "+15% DEF SHIELD",
            _ => string.Empty,
        };
    }
}
