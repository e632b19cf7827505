/*
 * A full-screen Godot control that turns multi-finger touch input into flight controls: a floating
 * steering stick on the left, two fire buttons, a throttle slider and several system buttons.
 * Touch-down events are routed by screen zone, and each one claims the finger's index for one
 * control. Drags update only the steering or throttle finger, and touch-up releases whatever that
 * index held. Callers read the result through CurrentTouchState, while one-shot requests stay set
 * until ConsumeOneShotActions clears them. Hit positions and drawing both come from
 * VirtualTouchRigPainter, so the touch zones line up with what is drawn.
 */
using System;
using BeltaZa.PeldaTor.Core.Control;
using Godot;

namespace BeltaZa.PeldaTor.Client.Hud;

public partial class VirtualTouchFlightRigNode : Control
{
    /// <summary>
    /// Finger index owning each control, or -1 when no finger holds it. A finger claims at most one
    /// control because ProcessTouchDown returns after its first match.
    /// </summary>
    private int _steeringTouchId = -1;
    private int _throttleTouchId = -1;
    private int _primaryTouchId = -1;
    private int _secondaryTouchId = -1;
    private int _freeLookTouchId = -1;

    private Vector2 _stickOrigin = Vector2.Zero;
    private Vector2 _stickNubPos = Vector2.Zero;
    /// <summary>
    /// Each component lies in -1..1, computed as drag delta divided by the stick radius; Y grows
    /// downward in screen space.
    /// </summary>
    private System.Numerics.Vector2 _steeringNormalized = System.Numerics.Vector2.Zero;

    private bool _isCruiseHeld;
    private bool _isBoostHeld;
    private bool _isBrakeHeld;
    private bool _isPrimaryHeld;
    private bool _isSecondaryHeld;
    private bool _isFreeLookHeld;
    private bool _isRollLeft;
    private bool _isRollRight;
    /// <summary>
    /// One-shot flags are set on touch-down and never cleared by touch-up; only
    /// ConsumeOneShotActions resets them.
    /// </summary>
    private bool _isSiegeRequested;
    private bool _isRoleSwapRequested;
    private bool _isNavRequested;

    /// <summary>
    /// Time and position of the previous left-zone touch-down, compared by CheckLeftDoubleTapRoll.
    /// </summary>
    private ulong _lastLeftTapTimeMsec = 0;
    private Vector2 _lastLeftTapPos = Vector2.Zero;

    // --- Public Accessors ---
    public VirtualTouchState CurrentTouchState => new VirtualTouchState(
        IsActive: _steeringTouchId != -1 || _throttleTouchId != -1 || _primaryTouchId != -1 || _secondaryTouchId != -1 || _isFreeLookHeld,
        SteeringOffsetNormalized: _steeringNormalized,
        IsAfterburnerHeld: _isBoostHeld,
        IsAirBrakeHeld: _isBrakeHeld,
        IsPrimaryFireHeld: _isPrimaryHeld,
        IsSecondaryFireHeld: _isSecondaryHeld,
        IsFreeLookHeld: _isFreeLookHeld,
        IsRollLeftHeld: _isRollLeft,
        IsRollRightHeld: _isRollRight,
        IsThrottleForwardHeld: _isCruiseHeld,
        IsThrottleReverseHeld: _isBrakeHeld,
        IsSiegeToggleRequested: _isSiegeRequested,
        IsRoleSwapRequested: _isRoleSwapRequested,
        IsNavMenuRequested: _isNavRequested
    );

    public override void _Ready()
    {
        MouseFilter = MouseFilterEnum.Pass; // Do not block other GUI touches unexpectedly
        SetAnchorsPreset(LayoutPreset.FullRect);
        ResetStickOrigin();
        // Starts visible only on mobile feature tags; UpdateVisibility can override this later.
        Visible = IsMobilePlatform();
    }

    public override void _Notification(int what)
    {
        if (what == NotificationResized)
        {
            // Recomputes the resting stick position from the new viewport size.
            ResetStickOrigin();
            QueueRedraw();
        }
    }

    private void ResetStickOrigin()
    {
        var size = GetViewportRect().Size;
        // For a 1920x1080 viewport: X = max(160, 288) = 288 and Y = 1080 - max(170, 270) = 810.
        // For 800x600: X = 160 and Y = 600 - 170 = 430.
        _stickOrigin = new Vector2(
            Mathf.Max(160f, size.X * 0.15f), // Responsive offset keeping it within bounds of safe touch zone
            size.Y - Mathf.Max(170f, size.Y * 0.25f)
        );
        _stickNubPos = _stickOrigin;
    }

    // --- Input Handling Functions ---
    public override void _Input(InputEvent @event)
    {
        // When the rig is hidden, new touches and drags are ignored, but a finger that lifts still
        // releases whatever it held.
        if (!Visible && @event is not InputEventScreenTouch { Pressed: false }) return;

        if (@event is InputEventScreenTouch touch)
        {
            HandleScreenTouch(touch);
        }
        else if (@event is InputEventScreenDrag drag)
        {
            HandleScreenDrag(drag);
        }
    }

    private void HandleScreenTouch(InputEventScreenTouch touch)
    {
        var size = GetViewportRect().Size;

        if (touch.Pressed)
        {
            ProcessTouchDown(touch, size);
        }
        else
        {
            ProcessTouchUp(touch);
        }

        // Redraws after every touch, including releases that matched no control.
        QueueRedraw();
    }

    private void ProcessTouchDown(InputEventScreenTouch touch, Vector2 size)
    {
        // Zones are tested in priority order and the first hit wins, so overlapping zones resolve
        // to the earlier control.
        var pos = touch.Position;

        // 1. Check if in left side zone -> Activate Steering Stick
        if (pos.X < size.X * 0.4f && pos.Y > size.Y * 0.35f)
        {
            // Runs before the origin moves, so the roll side is judged against the previous stick
            // origin.
            CheckLeftDoubleTapRoll(in pos);
            _steeringTouchId = touch.Index;
            // The stick floats: its origin jumps to where the finger lands in the left 40% of the
            // screen, below the top 35%.
            _stickOrigin = pos;
            _stickNubPos = pos;
            _steeringNormalized = System.Numerics.Vector2.Zero;
            return;
        }

        // 2. Fire weapons/beams
        if (pos.DistanceTo(VirtualTouchRigPainter.GetPrimaryFirePos(in size)) <= 90f)
        {
            _primaryTouchId = touch.Index;
            _isPrimaryHeld = true;
            return;
        }

        if (pos.DistanceTo(VirtualTouchRigPainter.GetSecondaryFirePos(in size)) <= 76f)
        {
            _secondaryTouchId = touch.Index;
            _isSecondaryHeld = true;
            return;
        }

        // 3. Engine Slider
        var sliderRect = VirtualTouchRigPainter.GetThrottleSliderRect(in size);
        // The hit area extends 10 px beyond the slider on every side.
        if (sliderRect.Grow(10.0f).HasPoint(pos))
        {
            _throttleTouchId = touch.Index;
            // Uses the same evaluation as throttle drags, so the flags depend only on the finger's
            // Y within the slider.
            var state = VirtualTouchRigPainter.EvaluateThrottle(pos.Y, in sliderRect);
            _isBoostHeld = state.Boost;
            _isCruiseHeld = state.Cruise;
            _isBrakeHeld = state.Brake;
            return;
        }

        // 4. System Triggers
        if (pos.DistanceTo(VirtualTouchRigPainter.GetFreeLookPos(in size)) <= 56f)
        {
            _freeLookTouchId = touch.Index;
            _isFreeLookHeld = true;
            return;
        }

        if (pos.DistanceTo(VirtualTouchRigPainter.GetSiegePos(in size)) <= 56f)
        {
            // Button presses in this group record no finger index, so lifting that finger changes
            // nothing.
            _isSiegeRequested = true;
            return;
        }

        if (pos.DistanceTo(VirtualTouchRigPainter.GetRolePos(in size)) <= 56f)
        {
            _isRoleSwapRequested = true;
            return;
        }

        if (pos.DistanceTo(VirtualTouchRigPainter.GetNavPos(in size)) <= 56f)
        {
            _isNavRequested = true;
        }
    }

    private void ProcessTouchUp(InputEventScreenTouch touch)
    {
        // Only the first control matching the index is released; an unmatched index is ignored.
        if (touch.Index == _steeringTouchId)
        {
            _steeringTouchId = -1;
            _stickNubPos = _stickOrigin;
            _steeringNormalized = System.Numerics.Vector2.Zero;
            // Roll flags belong to the steering finger and end when it lifts.
            _isRollLeft = _isRollRight = false;
            return;
        }

        if (touch.Index == _throttleTouchId)
        {
            _throttleTouchId = -1;
            _isBoostHeld = _isCruiseHeld = _isBrakeHeld = false;
            return;
        }

        if (touch.Index == _primaryTouchId)
        {
            _primaryTouchId = -1;
            _isPrimaryHeld = false;
            return;
        }

        if (touch.Index == _secondaryTouchId)
        {
            _secondaryTouchId = -1;
            _isSecondaryHeld = false;
            return;
        }

        if (touch.Index == _freeLookTouchId)
        {
            _freeLookTouchId = -1;
            _isFreeLookHeld = false;
        }
    }

    private void HandleScreenDrag(InputEventScreenDrag drag)
    {
        // Drags from fingers that claimed no control, or a button, are ignored.
        if (drag.Index == _steeringTouchId)
        {
            Vector2 delta = drag.Position - _stickOrigin;
            const float MAX_RADIUS = 135.0f;

            // Clamps the nub to the radius. A delta of (270, 0) becomes (135, 0), giving (1, 0); a
            // delta of (67.5, -67.5) stays and gives (0.5, -0.5).
            if (delta.Length() > MAX_RADIUS)
            {
                delta = delta.Normalized() * MAX_RADIUS;
            }

            _stickNubPos = _stickOrigin + delta;
            _steeringNormalized = new System.Numerics.Vector2(delta.X / MAX_RADIUS, delta.Y / MAX_RADIUS);
            QueueRedraw();
        }
        else if (drag.Index == _throttleTouchId)
        {
            // Slider geometry is recomputed from the current viewport, matching the touch-down
            // path.
            var size = GetViewportRect().Size;
            var sliderRect = VirtualTouchRigPainter.GetThrottleSliderRect(in size);
            var state = VirtualTouchRigPainter.EvaluateThrottle(drag.Position.Y, in sliderRect);
            _isBoostHeld = state.Boost;
            _isCruiseHeld = state.Cruise;
            _isBrakeHeld = state.Brake;
            QueueRedraw();
        }
    }

    private void CheckLeftDoubleTapRoll(in Vector2 pos)
    {
        var now = Time.GetTicksMsec();
        // A double tap means two left-zone touch-downs within 320 ms and 140 px. Example: the
        // origin and last tap are at (300, 800), and a new tap comes 150 ms later at (250, 810).
        // The distance is about 51, and 250 < 300, so this selects roll left.
        if (now - _lastLeftTapTimeMsec < 320)
        {
            if (pos.DistanceTo(_lastLeftTapPos) < 140.0f)
            {
                _isRollLeft = pos.X < _stickOrigin.X;
                _isRollRight = !_isRollLeft;
            }
        }

        // Always recorded, so a third quick tap is compared against the second.
        _lastLeftTapTimeMsec = now;
        _lastLeftTapPos = pos;
    }

    public void ConsumeOneShotActions()
    {
        // Callers should invoke this after reading CurrentTouchState; otherwise the requests
        // remain true across reads.
        _isSiegeRequested = _isRoleSwapRequested = _isNavRequested = false;
    }

    public void UpdateVisibility(InputDeviceType activeDevice, bool isUiOpen = false)
    {
        bool shouldBeVisible = IsMobilePlatform() || activeDevice == InputDeviceType.MobileTouch;
        // An open UI or an explicit non-touch device hides the rig even on mobile. Otherwise it
        // shows on a mobile platform or when touch is active.
        if (isUiOpen || activeDevice is InputDeviceType.KeyboardMouse or InputDeviceType.Xbox or InputDeviceType.PlayStation or InputDeviceType.NintendoSwitch)
        {
            Visible = false;
            return;
        }

        Visible = shouldBeVisible;
    }

    /// <summary>
    /// True if any of the three Godot feature tags is present.
    /// </summary>
    private static bool IsMobilePlatform() => OS.HasFeature("mobile") || OS.HasFeature("android") || OS.HasFeature("ios");

    // --- Rendering ---
    public override void _Draw()
    {
        // The state is built once and passed by reference so the painter sees one consistent
        // snapshot.
        var state = CurrentTouchState;
        VirtualTouchRigPainter.DrawRig(
            canvas: this,
            viewportSize: GetViewportRect().Size,
            stickOrigin: _stickOrigin,
            stickNubPos: _stickNubPos,
            isSteeringActive: _steeringTouchId != -1,
            state: in state
        );
    }
}
