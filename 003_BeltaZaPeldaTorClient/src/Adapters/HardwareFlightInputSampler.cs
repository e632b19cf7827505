using System;
using Godot;
using BeltaZa.PeldaTor.Core.Control;

namespace BeltaZa.PeldaTor.Client.Adapters;

/// <summary>
/// Strict hardware poller reading direct OS-level hardware properties (Mouse absolute screen positions,
/// hardware physical key scan codes, left/right mouse buttons) and the first connected gamepad.
/// </summary>
public static class HardwareFlightInputSampler
{
    private const float TriggerDeadzone = 0.3f;
    private const float StickDeadzone = 0.12f;

    /// <summary>
    /// Polls hardware fibers and captures a pure value snapshot state.
    /// </summary>
    /// <param name="viewportSize">Size of the primary Godot viewport.</param>
    /// <param name="mousePos">Hardware mouse screen pixel coordinates.</param>
    /// <param name="mouseDelta">Hardware mouse screen pixel delta.</param>
    /// <param name="activeDevice">Logical device currently driving the controls.</param>
    /// <param name="isTacticalMenuOpen">When true, all flight controls are released and the cursor is centered.</param>
    /// <returns>A clean, unallocated hardware behavior state snapshot.</returns>
    public static RawHardwareFlightSample Sample(
        Godot.Vector2 viewportSize,
        Godot.Vector2 mousePos,
        System.Numerics.Vector2 mouseDelta,
        InputDeviceType activeDevice,
        bool isTacticalMenuOpen = false)
    {
        // With the menu open, the cursor is centered at half the viewport, the delta is zero and
        // all 13 buttons are false, so every control reads as released.
        if (isTacticalMenuOpen)
        {
            return new RawHardwareFlightSample(
                new System.Numerics.Vector2(viewportSize.X * 0.5f, viewportSize.Y * 0.5f),
                System.Numerics.Vector2.Zero,
                new System.Numerics.Vector2(viewportSize.X, viewportSize.Y),
                false, false, false, false, false, false, false, false, false, false, false, false, false);
        }

        // Stick axes are read only for gamepad devices. Keyboard and mouse users get the raw
        // pointer.
        if (activeDevice != InputDeviceType.KeyboardMouse)
        {
            // Left stick places the cursor around the viewport center
            float leftStickX = Input.GetJoyAxis(0, JoyAxis.LeftX);
            // Device index 0 is always polled, whichever pad produced the last event.
            float leftStickY = Input.GetJoyAxis(0, JoyAxis.LeftY);
            // The stick is deadzoned per axis. Inside the deadzone, the real mouse position is
            // kept, not snapped to center.
            if (MathF.Abs(leftStickX) > StickDeadzone || MathF.Abs(leftStickY) > StickDeadzone)
            {
                // The radius is 75% of half the viewport height. For example, a 1080-pixel height
                // gives a 405-pixel radius, and full deflection places the cursor at center ± 405
                // px on both axes.
                float cursorRadius = viewportSize.Y * 0.5f * 0.75f;
                mousePos = viewportSize * 0.5f + new Godot.Vector2(leftStickX, leftStickY) * cursorRadius;
            }

            // Right stick acts as a mouse delta source
            float rightStickX = Input.GetJoyAxis(0, JoyAxis.RightX);
            float rightStickY = Input.GetJoyAxis(0, JoyAxis.RightY);
            if (MathF.Abs(rightStickX) > StickDeadzone || MathF.Abs(rightStickY) > StickDeadzone)
            {
                // Full deflection adds 15 px per sample on top of any real mouse delta.
                mouseDelta += new System.Numerics.Vector2(rightStickX * 15.0f, rightStickY * 15.0f);
            }
        }

        bool isThrottleForwardHeld = Input.IsPhysicalKeyPressed(Key.W) || Input.IsJoyButtonPressed(0, JoyButton.DpadUp);
        bool isThrottleReverseHeld = Input.IsPhysicalKeyPressed(Key.S) || Input.IsJoyButtonPressed(0, JoyButton.DpadDown);
        // Pitch is bound to the Up and Down arrow keys. Physical keys follow keyboard position, not
        // layout.
        bool isPitchUpHeld = Input.IsPhysicalKeyPressed(Key.Up);
        bool isPitchDownHeld = Input.IsPhysicalKeyPressed(Key.Down);
        // The A and D keys and the D-pad left and right map to yaw.
        bool isYawLeftHeld = Input.IsPhysicalKeyPressed(Key.A) || Input.IsJoyButtonPressed(0, JoyButton.DpadLeft);
        bool isYawRightHeld = Input.IsPhysicalKeyPressed(Key.D) || Input.IsJoyButtonPressed(0, JoyButton.DpadRight);
        bool isRollLeftHeld = Input.IsPhysicalKeyPressed(Key.Q);
        bool isRollRightHeld = Input.IsPhysicalKeyPressed(Key.E);
        bool isAfterburnerHeld = Input.IsPhysicalKeyPressed(Key.Space) || Input.IsJoyButtonPressed(0, JoyButton.A);
        bool isAirBrakeHeld = Input.IsPhysicalKeyPressed(Key.Shift) || Input.IsJoyButtonPressed(0, JoyButton.B);
        // Triggers count as pressed only above 0.3, so a light rest pressure does not fire.
        bool isPrimaryFireHeld = Input.IsMouseButtonPressed(MouseButton.Left)
            || Input.IsJoyButtonPressed(0, JoyButton.RightShoulder)
            || Input.GetJoyAxis(0, JoyAxis.TriggerRight) > TriggerDeadzone;
        bool isSecondaryFireHeld = Input.IsMouseButtonPressed(MouseButton.Right)
            || Input.GetJoyAxis(0, JoyAxis.TriggerLeft) > TriggerDeadzone;
        bool isFreeLookHeld = Input.IsPhysicalKeyPressed(Key.Alt)
            || Input.IsMouseButtonPressed(MouseButton.Middle)
            || Input.IsJoyButtonPressed(0, JoyButton.RightStick);

        return new RawHardwareFlightSample(
            new System.Numerics.Vector2(mousePos.X, mousePos.Y),
            mouseDelta,
            new System.Numerics.Vector2(viewportSize.X, viewportSize.Y),
            isThrottleForwardHeld,
            isThrottleReverseHeld,
            isPitchUpHeld,
            isPitchDownHeld,
            isYawLeftHeld,
            isYawRightHeld,
            isRollLeftHeld,
            isRollRightHeld,
            isAfterburnerHeld,
            isAirBrakeHeld,
            isPrimaryFireHeld,
            isSecondaryFireHeld,
            isFreeLookHeld);
    }
}
