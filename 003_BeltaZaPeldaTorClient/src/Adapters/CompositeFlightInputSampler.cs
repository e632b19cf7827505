/*
 * Reads the engine's global input state once per call and packs it into a FlightInput stamped with
 * the given tick. Pitch and yaw go through AnalogAxisMapper using the deadzone, saturation,
 * exponent and invert settings held in the fields. Throttle, strafe and the button flags are read
 * directly from keys, mouse buttons and joypad 0.
 */
using BeltaZa.PeldaTor.Core.Kinematics;
using Godot;
using System.Numerics;
using BeltaZa.Framework.Math;
using Vector2 = System.Numerics.Vector2;

namespace BeltaZa.PeldaTor.Client.Adapters;

/// <summary>
/// Flight input sampler that combines keyboard, mouse and gamepad input into one
/// FlightInput per tick.
/// </summary>
public sealed class CompositeFlightInputSampler : IFlightInputSampler
{
    private ControllerProfileKind _activeProfile = ControllerProfileKind.KeyboardMouse;
    private float _innerDeadzone = 0.08f;
    private float _outerSaturation = 0.95f;
    private float _sensitivityExponent = 1.6f;
    private bool _invertPitch = false;

    public ControllerProfileKind ActiveProfile
    {
        get => _activeProfile;
        set => _activeProfile = value;
    }

    public float InnerDeadzone
    {
        get => _innerDeadzone;
        // Out-of-range values are clamped rather than rejected: setting 0.5 stores 0.4, and
        // setting -0.1 stores 0.
        set => _innerDeadzone = System.Math.Clamp(value, 0.0f, 0.4f);
    }

    public float OuterSaturation
    {
        get => _outerSaturation;
        // Clamped to 0.6–1.0, so a value of 0.5 is stored as 0.6.
        set => _outerSaturation = System.Math.Clamp(value, 0.6f, 1.0f);
    }

    public float SensitivityExponent
    {
        get => _sensitivityExponent;
        // Clamped to 1.0–3.0, so the exponent can never flatten or reverse the response curve.
        set => _sensitivityExponent = System.Math.Clamp(value, 1.0f, 3.0f);
    }

    public bool InvertPitch
    {
        get => _invertPitch;
        set => _invertPitch = value;
    }

    /// <summary>
    /// Each call re-reads live input, so two calls in the same frame with different ticks return
    /// the same values under different tick numbers.
    /// </summary>
    public FlightInput SampleInput(uint tick)
    {
        // 1. Raw analog signals
        float yawAxis = Input.GetAxis("ui_left", "ui_right");

        // 2. Pass through AnalogAxisMapper (inner deadzone, outer saturation, sensitivity exponent)
        float pitch = AnalogAxisMapper.MapAxis(-Input.GetAxis("ui_up", "ui_down"), _innerDeadzone, _outerSaturation, _sensitivityExponent, invert: _invertPitch);
        // Only pitch honours InvertPitch; yaw is always mapped uninverted. The pitch axis is
        // negated before mapping so that pressing up gives a positive value.
        float yaw = AnalogAxisMapper.MapAxis(yawAxis, _innerDeadzone, _outerSaturation, _sensitivityExponent, invert: false);

        // Keyboard throttle is -1, 0 or +1, and holding W and S together cancels to 0.
        float throttleSlider = 0f;
        if (Input.IsKeyPressed(Key.W)) throttleSlider += 1.0f;
        if (Input.IsKeyPressed(Key.S)) throttleSlider -= 1.0f;
        
        float vAxis = Input.GetAxis("brake", "accelerate");
        // An analog brake/accelerate reading beyond 0.05 replaces the keyboard value instead of
        // adding to it. For example, W held (1.0) with the axis at -0.3 yields -0.3.
        if (System.Math.Abs(vAxis) > 0.05f) throttleSlider = vAxis;

        float strafeAxis = 0f;
        if (Input.IsKeyPressed(Key.E)) strafeAxis += 1.0f;
        if (Input.IsKeyPressed(Key.Q)) strafeAxis -= 1.0f;

        // Joypad buttons are read from device 0 only.
        bool boost = Input.IsKeyPressed(Key.Space) || Input.IsJoyButtonPressed(0, JoyButton.A);
        bool brake = Input.IsKeyPressed(Key.Shift) || Input.IsJoyButtonPressed(0, JoyButton.B);
        bool primaryFire = Input.IsMouseButtonPressed(MouseButton.Left) || Input.IsJoyButtonPressed(0, JoyButton.RightShoulder);
        bool secondaryLock = Input.IsMouseButtonPressed(MouseButton.Right) || Input.IsJoyButtonPressed(0, JoyButton.LeftShoulder);
        bool ping = Input.IsKeyPressed(Key.Alt) || Input.IsMouseButtonPressed(MouseButton.Middle);

        Vector2 programmedFlight = new Vector2(yaw, pitch);
        
        // The aim direction is the flight vector scaled to three quarters, so yaw 1 and pitch 0.5
        // give (0.75, 0.375).
        Vector2 sniperDir = programmedFlight * 0.75f;

        // The arguments are positional, so their order must match the FlightInput constructor
        // exactly.
        return new FlightInput(
            tick,
            sniperDir,
            programmedFlight,
            throttleSlider,
            pitch,
            yaw,
            strafeAxis,
            boost,
            brake,
            primaryFire,
            secondaryLock,
            ping
        );
    }
}
