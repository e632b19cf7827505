using System;
using Godot;
using BeltaZa.PeldaTor.Core.Control;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Pure, headless-safe renderer split to compute hitboxes and paint the steering stick,
/// throttle slider and capital-class operational controls.
/// </summary>
public static class VirtualTouchRigPainter
{
    /// <summary>Outer active circle boundary radius (135 px).</summary>
    public const float StickRadius = 135f;

    /// <summary>Inner steering thumbstick radius (42 px).</summary>
    public const float NubRadius = 42f;

    /// <summary>Primary fire button radius (82 px).</summary>
    public const float FireButtonRadius = 82f;

    /// <summary>Lock button radius (68 px).</summary>
    public const float LockButtonRadius = 68f;

    /// <summary>Utility toggle button radius (48 px).</summary>
    public const float UtilityButtonRadius = 48f;

    // =========================================================================
    // & CAPITAL-CLASS OPERATIONAL COORDINATE MAP
    // =========================================================================

    /// <summary>Primary fire button coordinate (Bottom Right).</summary>
    public static Vector2 GetPrimaryFirePos(in Vector2 s) => new Vector2(s.X - 250f, s.Y - 140f);

    /// <summary>Secondary fire button coordinate (Middle Right).</summary>
    public static Vector2 GetSecondaryFirePos(in Vector2 s) => new Vector2(s.X - 260f, s.Y - 320f);

    /// <summary>Free-Look toggle coordinate (top row, rightmost).</summary>
    public static Vector2 GetFreeLookPos(in Vector2 s) => new Vector2(s.X - 70f, 65f);

    /// <summary>Siege Mode toggle coordinate (top row, second from right).</summary>
    public static Vector2 GetSiegePos(in Vector2 s) => new Vector2(s.X - 180f, 65f);

    /// <summary>Subsystem Role Switch cycle coordinate (top row, third from right).</summary>
    public static Vector2 GetRolePos(in Vector2 s) => new Vector2(s.X - 290f, 65f);

    /// <summary>NAV view cycle coordinate (top row, fourth from right).</summary>
    public static Vector2 GetNavPos(in Vector2 s) => new Vector2(s.X - 400f, 65f);

    /// <summary>Throttle slider rectangle (Right edge, above the bottom).</summary>
    public static Rect2 GetThrottleSliderRect(in Vector2 s) => new Rect2(s.X - 120f, s.Y - 420f, 105f, 360f);

    /// <summary>
    /// Evaluates discrete zone hits for the throttle slider.
    /// Allocation-free arithmetic evaluation.
    /// </summary>
    public static (bool Boost, bool Cruise, bool Brake) EvaluateThrottle(float touchY, in Rect2 sliderRect)
    {
        // Maps the touch to 0..1 from the slider's top edge, clamped so touches above or below the
        // rect still land in a zone. With the 360 px slider, a touch 100 px below the top gives
        // 100 / 360 ≈ 0.278, which is afterburner.
        float normY = Math.Clamp((touchY - sliderRect.Position.Y) / sliderRect.Size.Y, 0f, 1f);
        // The 0.28 and 0.68 cut points must match the painted bands in DrawRig (0.28, +0.4,
        // +0.32), or the zone a touch hits will differ from the zone it appears to hit.
        bool isAfterburner = normY < 0.28f;
        // The three flags are mutually exclusive and cover the whole 0..1 range, so exactly one is
        // always true.
        bool isCruise = normY >= 0.28f && normY < 0.68f;
        bool isReverse = normY >= 0.68f;
        return (isAfterburner, isCruise, isReverse);
    }

    /// <summary>
    /// Paints the whole touch rig in one pass. Later draws sit on top, so zone fills cover the
    /// slider background and buttons go over everything before them.
    /// </summary>
    public static void DrawRig(CanvasItem canvas,
                               Vector2 viewportSize,
                               Vector2 stickOrigin,
                               Vector2 stickNubPos,
                               bool isSteeringActive,
                               in VirtualTouchState state)
    {
        ArgumentNullException.ThrowIfNull(canvas, nameof(canvas));

        // 1. Steering Stick
        canvas.DrawCircle(stickOrigin, StickRadius, new Color(0.04f, 0.08f, 0.16f, 0.45f));
        // The outer ring brightens while steering is active, so the player can see the stick has
        // taken the touch.
        canvas.DrawArc(stickOrigin, StickRadius, 0f, Mathf.Tau, 36, new Color(0f, 0.94f, 1f, isSteeringActive ? 0.9f : 0.35f), 3f);
        canvas.DrawArc(stickOrigin, StickRadius * 0.35f, 0f, Mathf.Tau, 24, new Color(0f, 0.94f, 1f, 0.25f), 1.5f);
        canvas.DrawCircle(stickNubPos, NubRadius, new Color(0f, 0.94f, 1f, isSteeringActive ? 0.95f : 0.55f));

        // 2. Throttle Slider (BOOST / CRUISE / BRAKE zones)
        var sliderRect = GetThrottleSliderRect(viewportSize);
        canvas.DrawRect(sliderRect, new Color(0.04f, 0.08f, 0.16f, 0.6f), true);
        canvas.DrawRect(sliderRect, new Color(0f, 0.94f, 1f, 0.45f), false, 2.5f);

        Color boostColor = state.IsAfterburnerHeld ? new Color(1f, 0.72f, 0.18f, 0.9f) : new Color(1f, 0.72f, 0.18f, 0.3f);
        Color cruiseColor = state.IsThrottleForwardHeld ? new Color(0f, 0.94f, 1f, 0.85f) : new Color(0f, 0.94f, 1f, 0.25f);
        Color brakeColor = state.IsThrottleReverseHeld ? new Color(1f, 0.23f, 0.19f, 0.9f) : new Color(1f, 0.23f, 0.19f, 0.3f);

        // The band heights 0.28, 0.4 and 0.32 sum to 1, so the three zones fill the slider exactly
        // without gaps or overlap.
        canvas.DrawRect(new Rect2(sliderRect.Position.X, sliderRect.Position.Y, sliderRect.Size.X, sliderRect.Size.Y * 0.28f), boostColor, true);
        canvas.DrawRect(new Rect2(sliderRect.Position.X, sliderRect.Position.Y + sliderRect.Size.Y * 0.28f, sliderRect.Size.X, sliderRect.Size.Y * 0.4f), cruiseColor, true);
        canvas.DrawRect(new Rect2(sliderRect.Position.X, sliderRect.Position.Y + sliderRect.Size.Y * 0.68f, sliderRect.Size.X, sliderRect.Size.Y * 0.32f), brakeColor, true);

        // Label offsets are fixed pixels that assume the 360 px slider height, putting each label
        // inside its band (55, 185 and 310 px). Changing the slider height means moving these too.
        canvas.DrawString(ThemeDB.FallbackFont, sliderRect.Position + new Vector2(24f, 55f), "BOOST", HorizontalAlignment.Left, -1f, 15, Colors.White);
        canvas.DrawString(ThemeDB.FallbackFont, sliderRect.Position + new Vector2(20f, 185f), "CRUISE", HorizontalAlignment.Left, -1f, 15, Colors.White);
        canvas.DrawString(ThemeDB.FallbackFont, sliderRect.Position + new Vector2(24f, 310f), "BRAKE", HorizontalAlignment.Left, -1f, 15, Colors.White);

        // 3. Action Buttons (FIRE / LOCK)
        DrawActionButton(canvas, GetPrimaryFirePos(viewportSize), FireButtonRadius, "FIRE", state.IsPrimaryFireHeld, new Color(0f, 0.94f, 1f, 1f));
        DrawActionButton(canvas, GetSecondaryFirePos(viewportSize), LockButtonRadius, "LOCK", state.IsSecondaryFireHeld, new Color(1f, 0.72f, 0.18f, 1f));

        // 4. Capital HUD Toggle Buttons (top row)
        DrawActionButton(canvas, GetFreeLookPos(viewportSize), UtilityButtonRadius, "LOOK", state.IsFreeLookHeld, new Color(0.7f, 0.75f, 0.85f, 1f));
        // SIEGE, ROLE and NAV always draw unheld, so they never show a pressed state.
        DrawActionButton(canvas, GetSiegePos(viewportSize), UtilityButtonRadius, "SIEGE", false, new Color(0.7f, 0.75f, 0.85f, 1f));
        DrawActionButton(canvas, GetRolePos(viewportSize), UtilityButtonRadius, "ROLE", false, new Color(0.7f, 0.75f, 0.85f, 1f));
        DrawActionButton(canvas, GetNavPos(viewportSize), UtilityButtonRadius, "NAV", false, new Color(0.2f, 0.85f, 1f, 1f));
    }

    private static void DrawActionButton(CanvasItem canvas,
                                         in Vector2 pos,
                                         float radius,
                                         string label,
                                         bool isHeld,
                                         in Color themeColor)
    {
        // A held button fills with its theme color. An idle one uses the same dark navy as the
        // panels, with a 0.65 alpha border.
        Color fillColor = isHeld ? new Color(themeColor.R, themeColor.G, themeColor.B, 0.55f)
                                 : new Color(0.04f, 0.08f, 0.16f, 0.55f);
        Color borderColor = isHeld ? themeColor : new Color(themeColor.R, themeColor.G, themeColor.B, 0.65f);

        canvas.DrawCircle(pos, radius, fillColor);
        
        const int ArcPoints = 32;
        canvas.DrawArc(pos, radius, 0.0f, Mathf.Tau, ArcPoints, borderColor, 2.5f);

        // The fixed -20 px offset only roughly centers short labels. The -1 width means the Center
        // alignment has no box to center in.
        canvas.DrawString(ThemeDB.FallbackFont,
                          pos + new Vector2(-20f, 6f),
                          label,
                          HorizontalAlignment.Center,
                          -1f,
                          16,
                          borderColor);
    }
}
