using System;
using System.Runtime.CompilerServices;
using Godot;
using BeltaZa.PeldaTor.Core.Control;

namespace BeltaZa.PeldaTor.Client.Adapters;

/// <summary>
/// Classifies Godot physical input events into framework logical devices:
/// <see cref="InputDeviceType.KeyboardMouse"/>, <see cref="InputDeviceType.GenericGamepad"/>,
/// <see cref="InputDeviceType.PlayStation"/>, <see cref="InputDeviceType.NintendoSwitch"/>,
/// or <see cref="InputDeviceType.Xbox"/> by inspecting the reported joypad device name.
/// </summary>
public static class InputDeviceDetector
{
    /// <summary>
    /// Small stick drift below 0.25 does not switch the active device.
    /// </summary>
    private const float JoyMotionDeadzone = 0.25f;

    /// <summary>
    /// Inspects a Godot physical input event and resolves the logical device it originated from.
    /// Preserves <paramref name="fallbackDevice"/> when the event does not represent an explicit control input.
    /// </summary>
    public static InputDeviceType DetectFromEvent(InputEvent? @event, InputDeviceType fallbackDevice)
    {
        if (@event == null)
        {
            return fallbackDevice;
        }

        // Keyboard and mouse take priority because explicit mouse input indicates cursor-device intent.
        if (@event is InputEventKey or InputEventMouseButton or InputEventMouseMotion)
        {
            return InputDeviceType.KeyboardMouse;
        }

        // Any joypad button switches devices, without a deadzone.
        if (@event is InputEventJoypadButton joyButton)
        {
            return ClassifyJoypad(joyButton.Device);
        }

        if (@event is InputEventJoypadMotion joyMotion && MathF.Abs(joyMotion.AxisValue) >= JoyMotionDeadzone)
        {
            return ClassifyJoypad(joyMotion.Device);
        }

        // Events of other types, and stick motion under the deadzone, keep the current device.
        return fallbackDevice;
    }

    /// <summary>
    /// Classifies a connected Godot joypad device index into a logical controller profile.
    /// </summary>
    public static InputDeviceType ClassifyJoypad(int deviceIndex)
    {
        string name = Godot.Input.GetJoyName(deviceIndex);
        // A pad that reports no name is treated as an Xbox controller, not a generic one.
        if (string.IsNullOrWhiteSpace(name))
        {
            return InputDeviceType.Xbox;
        }

        // Checks are ordered. A name matching several brands takes the first match, so PlayStation
        // terms win over Switch and Xbox terms.
        if (name.Contains("DualSense", StringComparison.OrdinalIgnoreCase)
            || name.Contains("DualShock", StringComparison.OrdinalIgnoreCase)
            || name.Contains("PS4", StringComparison.OrdinalIgnoreCase)
            || name.Contains("PS5", StringComparison.OrdinalIgnoreCase)
            || name.Contains("PlayStation", StringComparison.OrdinalIgnoreCase)
            || name.Contains("Sony", StringComparison.OrdinalIgnoreCase))
        {
            return InputDeviceType.PlayStation;
        }

        if (name.Contains("Switch", StringComparison.OrdinalIgnoreCase)
            || name.Contains("Joy-Con", StringComparison.OrdinalIgnoreCase)
            || name.Contains("Nintendo", StringComparison.OrdinalIgnoreCase))
        {
            return InputDeviceType.NintendoSwitch;
        }

        if (name.Contains("Xbox", StringComparison.OrdinalIgnoreCase)
            || name.Contains("XInput", StringComparison.OrdinalIgnoreCase)
            || name.Contains("Microsoft", StringComparison.OrdinalIgnoreCase))
        {
            return InputDeviceType.Xbox;
        }

        // A named pad with no known brand term becomes generic.
        return InputDeviceType.GenericGamepad;
    }
}
