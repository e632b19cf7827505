// Stand-in for the Godot engine (not the engine's code): input events, the key/button/axis
// enums, and the Input singleton whose polled state the SceneTree's host feeds.
namespace Godot;

public enum Key
{
    Space = 32,
    Key0 = 48, Key1 = 49, Key2 = 50, Key3 = 51, Key4 = 52, Key5 = 53, Key6 = 54, Key7 = 55, Key8 = 56, Key9 = 57,
    A = 65, B = 66, C = 67, D = 68, E = 69, F = 70, G = 71, H = 72, I = 73, J = 74, K = 75, L = 76, M = 77,
    N = 78, O = 79, P = 80, Q = 81, R = 82, S = 83, T = 84, U = 85, V = 86, W = 87, X = 88, Y = 89, Z = 90,
    Escape = 4194305, Tab = 4194306, Backspace = 4194308, Enter = 4194309,
    Left = 4194319, Up = 4194320, Right = 4194321, Down = 4194322, Shift = 4194325, Ctrl = 4194326, Alt = 4194328,
    F1 = 4194332, F2 = 4194333, F3 = 4194334, F4 = 4194335, F5 = 4194336, F6 = 4194337,
    F7 = 4194338, F8 = 4194339, F9 = 4194340, F10 = 4194341, F11 = 4194342, F12 = 4194343,
}

public enum MouseButton { Left = 1, Right = 2, Middle = 3 }

public enum JoyButton
{
    A = 0, B = 1, X = 2, Y = 3, Back = 4, Guide = 5, Start = 6, LeftStick = 7, RightStick = 8,
    LeftShoulder = 9, RightShoulder = 10, DpadUp = 11, DpadDown = 12, DpadLeft = 13, DpadRight = 14,
}

public enum JoyAxis { LeftX = 0, LeftY = 1, RightX = 2, RightY = 3, TriggerLeft = 4, TriggerRight = 5 }

public class InputEvent : Resource
{
    public int Device { get; set; }

    internal InputEvent Copy() => (InputEvent)MemberwiseClone();
}

public class InputEventFromWindow : InputEvent { }

public class InputEventWithModifiers : InputEventFromWindow { }

public class InputEventKey : InputEventWithModifiers
{
    public bool Pressed { get; set; }
    public bool Echo { get; set; }
    public Key Keycode { get; set; }
    public Key PhysicalKeycode { get; set; }
}

public class InputEventMouse : InputEventWithModifiers
{
    public Vector2 Position { get; set; }
}

public class InputEventMouseButton : InputEventMouse
{
    public bool Pressed { get; set; }
    public MouseButton ButtonIndex { get; set; }
}

public class InputEventMouseMotion : InputEventMouse
{
    public Vector2 Relative { get; set; }
}

public class InputEventScreenTouch : InputEventFromWindow
{
    public int Index { get; set; }
    public bool Pressed { get; set; }
    public Vector2 Position { get; set; }
}

public class InputEventScreenDrag : InputEventFromWindow
{
    public int Index { get; set; }
    public Vector2 Position { get; set; }
}

public class InputEventJoypadButton : InputEvent
{
    public bool Pressed { get; set; }
    public JoyButton ButtonIndex { get; set; }
}

public class InputEventJoypadMotion : InputEvent
{
    public JoyAxis Axis { get; set; }
    public float AxisValue { get; set; }
}

public static class Input
{
    /// <summary>
    /// Only two of Godot's mouse modes are defined here, and setting MouseMode only stores the
    /// value; Godot also has hidden and confined modes and really hides or captures the cursor.
    /// </summary>
    public enum MouseModeEnum { Visible = 0, Captured = 2 }

    private const float UiDeadzone = 0.5f;
    private static readonly HashSet<Key> Keys = new();
    private static readonly HashSet<Key> PhysicalKeys = new();
    private static readonly HashSet<MouseButton> MouseButtons = new();
    private static readonly HashSet<(int, JoyButton)> JoyButtons = new();
    private static readonly Dictionary<(int, JoyAxis), float> JoyAxes = new();
    private static readonly HashSet<string> ReportedActions = new();
    internal static Vector2 MousePosition;

    // The engine's default actions that the client reads (project settings add no others).
    private static readonly Dictionary<string, (Key Key, JoyButton Button, JoyAxis Axis, float Sign)> Actions = new()
    {
        ["ui_left"] = (Key.Left, JoyButton.DpadLeft, JoyAxis.LeftX, -1f),
        ["ui_right"] = (Key.Right, JoyButton.DpadRight, JoyAxis.LeftX, 1f),
        ["ui_up"] = (Key.Up, JoyButton.DpadUp, JoyAxis.LeftY, -1f),
        ["ui_down"] = (Key.Down, JoyButton.DpadDown, JoyAxis.LeftY, 1f),
    };

    public static MouseModeEnum MouseMode { get; set; }

    public static bool IsKeyPressed(Key keycode) => Keys.Contains(keycode);
    public static bool IsPhysicalKeyPressed(Key keycode) => PhysicalKeys.Contains(keycode);
    public static bool IsMouseButtonPressed(MouseButton button) => MouseButtons.Contains(button);
    public static bool IsJoyButtonPressed(int device, JoyButton button) => JoyButtons.Contains((device, button));
    public static float GetJoyAxis(int device, JoyAxis axis) => JoyAxes.TryGetValue((device, axis), out float v) ? v : 0f;

    // No joypad hardware reports a name here.
    public static string GetJoyName(int device) => "";

    public static float GetAxis(StringName negativeAction, StringName positiveAction) =>
        ActionStrength(positiveAction.Text) - ActionStrength(negativeAction.Text);

    private static float ActionStrength(string action)
    {
        if (!Actions.TryGetValue(action, out var a))
        {
            // Each unknown action name is reported only the first time it is used here, whereas
            // Godot reports the missing action on every call.
            if (ReportedActions.Add(action)) GD.PushError($"The InputMap action \"{action}\" doesn't exist.");
            return 0f;
        }
        if (Keys.Contains(a.Key) || JoyButtons.Contains((0, a.Button))) return 1f;
        float v = GetJoyAxis(0, a.Axis) * a.Sign;
        return v <= UiDeadzone ? 0f : MathF.Min(1f, (v - UiDeadzone) / (1f - UiDeadzone));
    }

    internal static void Reset()
    {
        Keys.Clear();
        PhysicalKeys.Clear();
        MouseButtons.Clear();
        JoyButtons.Clear();
        JoyAxes.Clear();
        // The cursor starts at the window's centre, where the dual-cursor steering rests.
        MousePosition = Viewport.WindowSize * 0.5f;
        MouseMode = MouseModeEnum.Visible;
    }

    // Updates the polled state from an event before it is dispatched, as the engine does.
    internal static void Parse(InputEvent ev)
    {
        switch (ev)
        {
            case InputEventKey k:
                Toggle(Keys, k.Keycode, k.Pressed);
                Toggle(PhysicalKeys, k.PhysicalKeycode, k.Pressed);
                break;
            case InputEventMouseButton mb:
                Toggle(MouseButtons, mb.ButtonIndex, mb.Pressed);
                MousePosition = mb.Position;
                break;
            case InputEventMouse m:
                MousePosition = m.Position;
                break;
            case InputEventJoypadButton jb:
                Toggle(JoyButtons, (jb.Device, jb.ButtonIndex), jb.Pressed);
                break;
            case InputEventJoypadMotion jm:
                JoyAxes[(jm.Device, jm.Axis)] = Math.Clamp(jm.AxisValue, -1f, 1f);
                break;
        }
    }

    private static void Toggle<T>(HashSet<T> set, T item, bool on)
    {
        if (on) set.Add(item);
        else set.Remove(item);
    }
}
