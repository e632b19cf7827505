using System;
using Godot;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Draws small translucent motion-blur streaks flying radially outward from center.
/// </summary>
public static class SpeedLinesCanvasPainter
{
    private const int StreakCount = 24;
    private const float TwoPi = 6.2831855f;

    /// <summary>
    /// Paints dynamic radial background motion-blur streaks.
    /// </summary>
    public static void DrawSpeedLines(Control canvas, Vector2 viewportSize, in TacticalHudTelemetry telemetry)
    {
        // Intensity at or below 0.01 draws nothing, and a null canvas is ignored rather than
        // thrown.
        if (canvas is null || telemetry.SpeedLinesIntensity <= 0.01f)
        {
            return;
        }

        Vector2 center = viewportSize * 0.5f;
        float maxRadius = center.Length();
        float intensity = telemetry.SpeedLinesIntensity;

        // Map retro cyan color palette
        Color lineColor = new Color(0f, 0.941f, 1f, 0.40f * intensity);
        Color innerBandColor = new Color(1f, 1f, 1f, 0.65f * intensity);

        for (int i = 0; i < StreakCount; i++)
        {
            // The extra i × 0.13 rad offset breaks the even spacing so streaks do not look like a
            // regular star; streak 23 turns about 3 rad further than even spacing.
            float angle = i * (TwoPi / StreakCount) + (i * 0.13f);
            float cos = MathF.Cos(angle);
            float sin = MathF.Sin(angle);

            var radial = new Vector2(cos, sin);

            // Streak start and end radii
            float startRadius = maxRadius * (0.38f + 0.16f * MathF.Sin(i * 3.7f));
            // Length grows linearly with intensity; at intensity 1 a streak spans 38% of the
            // half-diagonal.
            float streakLength = maxRadius * 0.38f * intensity;

            var startPoint = center + radial * startRadius;
            var endPoint = center + radial * (startRadius + streakLength);

            // Draw streak body
            canvas.DrawLine(startPoint, endPoint, lineColor, width: 2.0f, antialiased: false);

            // Bright inner core line inside the body (Retro-Futurist)
            var innerEdge = startPoint + radial * (streakLength * 0.30f);
            canvas.DrawLine(innerEdge, endPoint, innerBandColor, width: 1.0f, antialiased: false);
        }
    }
}
