/*
 * Draws a full-screen heads-up display from the latest telemetry snapshot handed in by its owner.
 * UpdateTelemetry stores the snapshot, marks it present and queues a redraw. _Draw reads only that
 * stored copy, so nothing appears until the first update arrives. _Draw paints, in order, the
 * centre steering rings, the velocity pip and the aim reticle, then lock brackets when a locked
 * target is on screen, then the bottom-left status panel and the top-right radar. Later elements
 * are drawn over earlier ones.
 */
using System.Globalization;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Core.Control;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Zones;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Dual-frame tactical HUD drawn procedurally: steering rings, velocity pip, aim reticle,
/// missile lock brackets, boost / heat / shield bars and the active frame readout.
/// </summary>
public partial class TacticalOsHudNode : Godot.Control
{
    /// <summary>
    /// Shared palette: the three cyans have the same RGB and differ only in alpha (0.95, 0.28,
    /// 0.42), so the scene shows through the muted strokes and the panel fill.
    /// </summary>
    private static readonly Color NavyPanelColor = new(0.039f, 0.078f, 0.141f, 0.88f);
    private static readonly Color CyanPrimaryColor = new(0.000f, 0.941f, 1.000f, 0.95f);
    private static readonly Color CyanMutedColor = new(0.000f, 0.941f, 1.000f, 0.28f);
    private static readonly Color CyanDeadzoneColor = new(0.000f, 0.941f, 1.000f, 0.42f);
    private static readonly Color AfterburnerAmberColor = new(1.000f, 0.720f, 0.180f, 0.95f);

    /// <summary>
    /// Holds the last snapshot given to UpdateTelemetry. It is only meaningful once _hasTelemetry
    /// is true, because before that it is the default value.
    /// </summary>
    private TacticalHudTelemetry _telemetry;
    private bool _hasTelemetry;

    public override void _Ready()
    {
        // Ignore stops this full-screen overlay from intercepting pointer input meant for whatever
        // lies beneath it.
        MouseFilter = Godot.Control.MouseFilterEnum.Ignore;
    }

    /// <summary>
    /// The parameter arrives by readonly reference. QueueRedraw schedules _Draw for a later frame
    /// instead of drawing now, so several updates within one frame still produce one redraw.
    /// </summary>
    public void UpdateTelemetry(in TacticalHudTelemetry telemetry)
    {
        _telemetry = telemetry;
        _hasTelemetry = true;
        QueueRedraw();
    }

    public override void _Draw()
    {
        // Before the first UpdateTelemetry call the control draws nothing.
        if (!_hasTelemetry)
        {
            return;
        }

        // Positions are worked out from the viewport size but drawn in this control's local space.
        // They line up with the screen only while the control covers the viewport from its
        // top-left corner.
        var viewportSize = GetViewportRect().Size;
        var center = viewportSize * 0.5f;

        // The inner ring marks the steering deadzone. Both ring radii come from telemetry already
        // in pixels, and the larger ring gets more segments (96 against 64) so it stays smooth.
        DrawArc(
            center,
            _telemetry.InnerDeadzoneRadiusPixels,
            0f,
            Mathf.Tau,
            64,
            CyanDeadzoneColor,
            1.5f,
            true);

        DrawArc(
            center,
            _telemetry.OuterSteeringRingRadiusPixels,
            0f,
            Mathf.Tau,
            96,
            CyanMutedColor,
            1.5f,
            true);

        // A fixed 12 px crosshair marks the exact screen centre.
        DrawLine(center + new Vector2(-6f, 0f), center + new Vector2(6f, 0f), CyanDeadzoneColor, 1.5f);
        DrawLine(center + new Vector2(0f, -6f), center + new Vector2(0f, 6f), CyanDeadzoneColor, 1.5f);

        // The normalised pip is scaled by the outer ring radius. With a 200 px ring, (0.5, -0.2)
        // lands 100 px right of centre and 40 px above it, since screen Y grows downward.
        var velocityPip = center + new Vector2(
            _telemetry.VelocityVectorPipNormalized.X * _telemetry.OuterSteeringRingRadiusPixels,
            _telemetry.VelocityVectorPipNormalized.Y * _telemetry.OuterSteeringRingRadiusPixels);

        // The pip is a 7 px circle with 5 px ticks to the left, right and top; there is no bottom
        // tick.
        DrawArc(velocityPip, 7f, 0f, Mathf.Tau, 24, CyanPrimaryColor, 1.5f, true);
        DrawLine(velocityPip + new Vector2(-12f, 0f), velocityPip + new Vector2(-7f, 0f), CyanPrimaryColor, 1.5f);
        DrawLine(velocityPip + new Vector2(7f, 0f), velocityPip + new Vector2(12f, 0f), CyanPrimaryColor, 1.5f);
        DrawLine(velocityPip + new Vector2(0f, -12f), velocityPip + new Vector2(0f, -7f), CyanPrimaryColor, 1.5f);

        // Unlike the pip, the reticle position is already in screen pixels, so it is used without
        // scaling.
        var aimReticle = new Vector2(
            _telemetry.AimReticlePositionPixels.X,
            _telemetry.AimReticlePositionPixels.Y);

        // The tether from the centre to the reticle appears only once the cursor has left the
        // deadzone.
        if (!_telemetry.IsInsideInnerDeadzone)
        {
            DrawLine(center, aimReticle, CyanMutedColor, 1.25f, true);
        }

        // The reticle is cyan inside the deadzone and amber outside it.
        DrawHornedReticle(aimReticle, _telemetry.IsInsideInnerDeadzone ? CyanPrimaryColor : AfterburnerAmberColor);

        if (_telemetry.HasLockedTargetOnScreen)
        {
            DrawMissileLockReticle();
        }

        DrawTelemetryHudPanel(viewportSize);
        DrawTacticalRadar(viewportSize);
    }

    /// <summary>
    /// Draws four L-shaped corners of a 48 px box around the target's screen position, each arm 8
    /// px long. The box is amber when fully locked and cyan otherwise. A locked target also gets a
    /// range label, and a target being locked gets a progress arc; any other lock state shows the
    /// corners only.
    /// </summary>
    private void DrawMissileLockReticle()
    {
        var lockCenter = new Vector2(
            _telemetry.LockedTargetScreenPixels.X,
            _telemetry.LockedTargetScreenPixels.Y);

        var isLocked = _telemetry.RadarLockState == BeltaZa.PeldaTor.Core.Radar.RadarLockState.Locked;
        var lockColor = isLocked ? AfterburnerAmberColor : CyanPrimaryColor;

        DrawLine(lockCenter + new Vector2(-24f, -24f), lockCenter + new Vector2(-16f, -24f), lockColor, 2f);
        DrawLine(lockCenter + new Vector2(-24f, -24f), lockCenter + new Vector2(-24f, -16f), lockColor, 2f);

        DrawLine(lockCenter + new Vector2(24f, -24f), lockCenter + new Vector2(16f, -24f), lockColor, 2f);
        DrawLine(lockCenter + new Vector2(24f, -24f), lockCenter + new Vector2(24f, -16f), lockColor, 2f);

        DrawLine(lockCenter + new Vector2(-24f, 24f), lockCenter + new Vector2(-16f, 24f), lockColor, 2f);
        DrawLine(lockCenter + new Vector2(-24f, 24f), lockCenter + new Vector2(-24f, 16f), lockColor, 2f);

        DrawLine(lockCenter + new Vector2(24f, 24f), lockCenter + new Vector2(16f, 24f), lockColor, 2f);
        DrawLine(lockCenter + new Vector2(24f, 24f), lockCenter + new Vector2(24f, 16f), lockColor, 2f);

        var font = ThemeDB.FallbackFont;
        if (isLocked)
        {
            // The range is rounded to whole metres and drawn 38 px below the box centre, which is
            // 14 px under the lower corners.
            var lockLabel = $"LOCK // {_telemetry.LockedTargetRangeMeters:F0}M";
            DrawString(font, lockCenter + new Vector2(-24f, 38f), lockLabel, HorizontalAlignment.Left, -1, 11, AfterburnerAmberColor);
        }
        else if (_telemetry.RadarLockState == BeltaZa.PeldaTor.Core.Radar.RadarLockState.Locking)
        {
            // The arc starts at the top (-π/2) and sweeps clockwise on screen by progress × 2π. A
            // progress of 0.25 covers 12 to 3 o'clock, and 1 closes the ring.
            DrawArc(lockCenter, 28f, -Mathf.Pi * 0.5f, -Mathf.Pi * 0.5f + _telemetry.RadarLockProgress * Mathf.Tau, 24, CyanPrimaryColor, 2f);
        }
    }

    /// <summary>
    /// Uses the same corner-bracket shape as the lock box, scaled to 28 px with 7 px arms, plus a
    /// solid centre dot of radius 2.2.
    /// </summary>
    private void DrawHornedReticle(Vector2 center, Color color)
    {
        DrawLine(center + new Vector2(-14f, -14f), center + new Vector2(-7f, -14f), color, 2f);
        DrawLine(center + new Vector2(-14f, -14f), center + new Vector2(-14f, -7f), color, 2f);

        DrawLine(center + new Vector2(14f, -14f), center + new Vector2(7f, -14f), color, 2f);
        DrawLine(center + new Vector2(14f, -14f), center + new Vector2(14f, -7f), color, 2f);

        DrawLine(center + new Vector2(-14f, 14f), center + new Vector2(-7f, 14f), color, 2f);
        DrawLine(center + new Vector2(-14f, 14f), center + new Vector2(-14f, 7f), color, 2f);

        DrawLine(center + new Vector2(14f, 14f), center + new Vector2(7f, 14f), color, 2f);
        DrawLine(center + new Vector2(14f, 14f), center + new Vector2(14f, 7f), color, 2f);

        DrawCircle(center, 2.2f, color);
    }

    /// <summary>
    /// The panel is 400×192 px with its top 220 px above the viewport bottom, leaving 28 px margins
    /// at the bottom and left. Each text row and bar sits at a fixed offset from the panel origin,
    /// so moving a row means moving the bar drawn under it as well.
    /// </summary>
    private void DrawTelemetryHudPanel(Vector2 viewportSize)
    {
        var panelRect = new Rect2(new Vector2(28f, viewportSize.Y - 220f), new Vector2(400f, 192f));
        // The fill goes first, so the outline is drawn on top of it.
        DrawRect(panelRect, NavyPanelColor, filled: true);
        DrawRect(panelRect, CyanPrimaryColor, filled: false, width: 1.5f);

        var font = ThemeDB.FallbackFont;

        // Only AssaultHybrid gets the A-frame title; every other role falls through to the I-frame
        // title.
        var roleCode = _telemetry.ActiveFrameRole == FrameRole.AssaultHybrid ? "A-FRAME [VX-04 BASTION]" : "I-FRAME [VX-01 TALON]";
        var aimSuffix = _telemetry.IsFreeLookActive ? " // FREE-LOOK" : string.Empty;
        var titleLine = $"BELTAZA OS // {roleCode}{aimSuffix}";
        DrawString(font, panelRect.Position + new Vector2(14f, 22f), titleLine, HorizontalAlignment.Left, -1, 15, CyanPrimaryColor);

        string speedLine;
        // The hover wording is used only for a speed of at most 0.05 m/s in the Aerial domain. A
        // craft at rest in any other domain takes the numeric branch.
        if (_telemetry.SpeedMetersPerSec <= 0.05f && _telemetry.ActiveLocomotionDomain == LocomotionDomain.Aerial)
        {
             speedLine = "AIRSPEED:    0.0 m/s [HOVER]";
        }
        else
        {
            // Invariant culture keeps the decimal point a dot in every locale. The ,6 alignment
            // pads each number to six characters, so the line keeps its width as speed changes.
            speedLine = string.Create(
                CultureInfo.InvariantCulture,
                $"AIRSPEED: {_telemetry.SpeedMetersPerSec,6:F1} m/s ({_telemetry.SpeedKilometersPerHour,6:F0} km/h)");
        }
        DrawString(font, panelRect.Position + new Vector2(14f, 42f), speedLine, HorizontalAlignment.Left, -1, 15, Colors.White);

        // The throttle track spans the panel's 372 px inner width, and the fill is the ratio times
        // 372, so a ratio of 0.5 fills 186 px.
        var throttleTrack = new Rect2(
            panelRect.Position + new Vector2(14f, 48f),
            new Vector2(372f, 7f));
        var throttleFill = new Rect2(
            throttleTrack.Position,
            new Vector2(372f * _telemetry.ThrottleRatio, 7f));

        DrawRect(throttleTrack, CyanMutedColor, filled: true);
        DrawRect(throttleFill, CyanPrimaryColor, filled: true);

        // Overheating turns the whole boost/heat text row amber, not only the heat figure.
        var heatColor = _telemetry.IsStandardWeaponOverheated ? AfterburnerAmberColor : CyanPrimaryColor;
        var boostHeatLine = string.Create(
            CultureInfo.InvariantCulture,
            $"BOOST: {_telemetry.BoostEnergyRatio * 100f,5:F0}% | 1X1 HEAT: {_telemetry.StandardWeaponHeatRatio * 100f,5:F0}%{(_telemetry.IsStandardWeaponOverheated ? " [OVERHEAT]" : string.Empty)}");

        DrawString(font, panelRect.Position + new Vector2(14f, 72f), boostHeatLine, HorizontalAlignment.Left, -1, 15, heatColor);

        // Boost and heat share one row as two 180 px tracks, at 14–194 and 206–386, with a 12 px
        // gap between them.
        var boostTrack = new Rect2(panelRect.Position + new Vector2(14f, 78f), new Vector2(180f, 7f));
        var boostFill = new Rect2(boostTrack.Position, new Vector2(180f * _telemetry.BoostEnergyRatio, 7f));
        DrawRect(boostTrack, CyanMutedColor, filled: true);
        DrawRect(boostFill, AfterburnerAmberColor, filled: true);

        var heatTrack = new Rect2(panelRect.Position + new Vector2(206f, 78f), new Vector2(180f, 7f));
        var heatFill = new Rect2(heatTrack.Position, new Vector2(180f * _telemetry.StandardWeaponHeatRatio, 7f));
        DrawRect(heatTrack, CyanMutedColor, filled: true);
        // The heat fill switches to crimson while the weapon is overheated.
        DrawRect(heatFill, _telemetry.IsStandardWeaponOverheated ? Colors.Crimson : CyanPrimaryColor, filled: true);

        // Enum values such as the domain print by their names.
        var defenseLine = string.Create(
            CultureInfo.InvariantCulture,
            $"SHD: {_telemetry.ShieldRatio * 100f,5:F0}% | HUL: {_telemetry.HullRatio * 100f,5:F0}% | DOMAIN: {_telemetry.ActiveLocomotionDomain}");

        DrawString(font, panelRect.Position + new Vector2(14f, 108f), defenseLine, HorizontalAlignment.Left, -1, 13, AfterburnerAmberColor);

        var modeLine = string.Create(
            CultureInfo.InvariantCulture,
            $"STATE: {_telemetry.ActiveTacticalState}{(_telemetry.HasEvasiveImmunityFrames ? " [I-FRAMES]" : string.Empty)} | RADAR: {_telemetry.RadarLockState}");

        DrawString(font, panelRect.Position + new Vector2(14f, 128f), modeLine, HorizontalAlignment.Left, -1, 12, CyanPrimaryColor);

        // Percentages multiply a ratio by 100 before formatting, so a hit ratio of 0.372 prints as
        // "  37%" under the width-4 alignment.
        var statsLine = string.Create(
            CultureInfo.InvariantCulture,
            $"BURST DPS: {_telemetry.BurstDps,5:F0} | 10s AVG: {_telemetry.AggregateDps,5:F0} | ACC: {_telemetry.HitRatio * 100f,4:F0}%");

        DrawString(font, panelRect.Position + new Vector2(14f, 148f), statsLine, HorizontalAlignment.Left, -1, 12, Colors.White);

        // The boost and swap hints follow the active input device, while the fire hint is fixed
        // text.
        var boostGlyph = InputGlyphCatalog.GetGlyphLabel(TacticalInputAction.ThrottleBoost, _telemetry.ActiveDevice);
        var hotSwapGlyph = InputGlyphCatalog.GetGlyphLabel(TacticalInputAction.ToggleFrameRole, _telemetry.ActiveDevice);
        var controlsLine = $"FIRE: [LMB/RMB] | BOOST [{boostGlyph}] | SWAP [{hotSwapGlyph}]";

        DrawString(font, panelRect.Position + new Vector2(14f, 168f), controlsLine, HorizontalAlignment.Left, -1, 11, CyanMutedColor);
    }

    /// <summary>
    /// Top-right radar: the craft sits at the center with its heading up, nav points within the
    /// radar range are plotted at scale and those beyond it are pinned to the rim. Below the disc
    /// the heading and the airspace boundary status are printed.
    /// </summary>
    private void DrawTacticalRadar(Vector2 viewportSize)
    {
        var radar = _telemetry.Radar;
        const float radarRadius = 100f;
        // The disc is 200 px across and inset 28 px from the top and right edges of the viewport.
        var radarCenter = new Vector2(viewportSize.X - 28f - radarRadius, 28f + radarRadius);

        DrawCircle(radarCenter, radarRadius, NavyPanelColor);
        DrawArc(radarCenter, radarRadius, 0f, Mathf.Tau, 64, CyanPrimaryColor, 1.5f, true);
        // The inner ring marks half the radar range.
        DrawArc(radarCenter, radarRadius * 0.5f, 0f, Mathf.Tau, 48, CyanMutedColor, 1f, true);
        DrawLine(radarCenter + new Vector2(-radarRadius, 0f), radarCenter + new Vector2(radarRadius, 0f), CyanMutedColor, 1f);
        DrawLine(radarCenter + new Vector2(0f, -radarRadius), radarCenter + new Vector2(0f, radarRadius), CyanMutedColor, 1f);

        // The craft marker points up, the direction of travel.
        DrawLine(radarCenter + new Vector2(0f, -7f), radarCenter + new Vector2(-5f, 5f), CyanPrimaryColor, 1.5f);
        DrawLine(radarCenter + new Vector2(0f, -7f), radarCenter + new Vector2(5f, 5f), CyanPrimaryColor, 1.5f);

        var font = ThemeDB.FallbackFont;
        // The default telemetry carries a zero range; the floor of 1 m keeps the scale finite.
        float rangeMeters = Mathf.Max(1f, radar.RadarRangeMeters);
        // For example, a 2000 m range gives 0.05 px per metre, so a point 500 m away lands 25 px
        // from the centre.
        float pixelsPerMeter = radarRadius / rangeMeters;

        // The heading is a yaw about +Y with forward along -Z, so the craft's right is
        // (cos, 0, -sin) and its forward (-sin, 0, -cos) in world space.
        float cosHeading = Mathf.Cos(radar.CompassHeadingRad);
        float sinHeading = Mathf.Sin(radar.CompassHeadingRad);

        var navPoints = radar.NavPoints.Span;
        for (int i = 0; i < navPoints.Length; i++)
        {
            var navPoint = navPoints[i];
            float dx = navPoint.WorldPosition.X - radar.CraftPosition.X;
            float dz = navPoint.WorldPosition.Z - radar.CraftPosition.Z;
            // These lines project the horizontal offset onto the craft's right and forward axes.
            // Height is ignored, so the distance is also horizontal only. At heading 0, a point
            // 100 m along -Z gives right 0 and forward 100.
            float right = dx * cosHeading - dz * sinHeading;
            float forward = -dx * sinHeading - dz * cosHeading;
            float distanceMeters = System.MathF.Sqrt(dx * dx + dz * dz);

            // Forward is negated because screen Y grows downward, which puts points ahead above
            // the centre. With a 1000 m range, the point 100 m ahead sits 10 px up.
            var offset = new Vector2(right, -forward) * pixelsPerMeter;
            bool isBeyondRange = distanceMeters > rangeMeters;
            // The test uses the horizontal distance, so a point exactly at the range stays at
            // scale and lands on the rim.
            if (isBeyondRange)
            {
                // Pinned to the rim, so the direction still shows.
                offset = offset.Normalized() * radarRadius;
            }

            var blipPos = radarCenter + offset;
            var blipColor = navPoint.IsWarpGate ? AfterburnerAmberColor : CyanPrimaryColor;
            if (navPoint.IsWarpGate)
            {
                // Gates are drawn as diamonds, other points as dots; a point past the range is an
                // outline only.
                DrawLine(blipPos + new Vector2(0f, -5f), blipPos + new Vector2(5f, 0f), blipColor, 1.5f);
                DrawLine(blipPos + new Vector2(5f, 0f), blipPos + new Vector2(0f, 5f), blipColor, 1.5f);
                DrawLine(blipPos + new Vector2(0f, 5f), blipPos + new Vector2(-5f, 0f), blipColor, 1.5f);
                DrawLine(blipPos + new Vector2(-5f, 0f), blipPos + new Vector2(0f, -5f), blipColor, 1.5f);
            }
            else if (isBeyondRange)
            {
                DrawArc(blipPos, 3f, 0f, Mathf.Tau, 12, blipColor, 1.5f);
            }
            else
            {
                DrawCircle(blipPos, 3f, blipColor);
            }

            // The label always shows the true distance, including for points pinned to the rim.
            var navLabel = string.Create(CultureInfo.InvariantCulture, $"{navPoint.Label} {distanceMeters:F0}M");
            DrawString(font, blipPos + new Vector2(7f, 4f), navLabel, HorizontalAlignment.Left, -1, 10, blipColor);
        }

        // Compass heading in degrees clockwise from the zone's -Z axis; the yaw lies in -π..π, so
        // one wrap brings it into 0..360 (and a heading of -0 prints as 000, not -000).
        float headingDegrees = (-radar.CompassHeadingRad * (180f / Mathf.Pi) + 360f) % 360f;
        // A yaw of -π/2 yields 90, printed as 090. RNG shows the floored range, so a zero range
        // reads 1M.
        var headingLine = string.Create(CultureInfo.InvariantCulture, $"HDG {headingDegrees:000} | RNG {rangeMeters:F0}M");
        DrawString(font, radarCenter + new Vector2(-radarRadius, radarRadius + 18f), headingLine, HorizontalAlignment.Left, -1, 11, CyanPrimaryColor);

        string boundaryLine;
        Color boundaryColor;
        // Violation and Warning have their own wording and colour; any other state prints as safe,
        // together with the boundary distance.
        switch (radar.BoundaryState)
        {
            case AirspaceBoundaryState.Violation:
                boundaryLine = "AIRSPACE VIOLATION // RETURN TO ZONE";
                boundaryColor = Colors.Crimson;
                break;
            case AirspaceBoundaryState.Warning:
                boundaryLine = string.Create(CultureInfo.InvariantCulture, $"BOUNDARY WARNING // {radar.DistanceToBoundaryMeters:F0}M");
                boundaryColor = AfterburnerAmberColor;
                break;
            default:
                boundaryLine = string.Create(CultureInfo.InvariantCulture, $"AIRSPACE SAFE // {radar.DistanceToBoundaryMeters:F0}M");
                boundaryColor = CyanMutedColor;
                break;
        }

        DrawString(font, radarCenter + new Vector2(-radarRadius, radarRadius + 34f), boundaryLine, HorizontalAlignment.Left, -1, 11, boundaryColor);
    }
}
