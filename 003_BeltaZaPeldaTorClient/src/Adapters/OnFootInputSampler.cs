/*
 * Polls the keyboard and joypad 0 once per call and builds an OnFootInput. The only state kept
 * between calls is whether jump was held last time, which turns a held button into a single press.
 * Callers should therefore sample once per frame.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.OnFoot;
using Godot;
using Vector2 = System.Numerics.Vector2;

namespace BeltaZa.PeldaTor.Client.Adapters;

public sealed class OnFootInputSampler
{
    private bool _jumpHeldLastSample;
    private const float StickDeadzone = 0.15f;

    public OnFootInput Sample(float cameraYawRad, bool isMenuOpen = false)
    {
        bool jumpHeld = Input.IsPhysicalKeyPressed(Key.Space) || Input.IsJoyButtonPressed(0, JoyButton.A);
        bool jump = jumpHeld && !_jumpHeldLastSample;
        // The edge state is updated before the menu check. A jump held while a menu is open will
        // not fire on the first sample after the menu closes.
        _jumpHeldLastSample = jumpHeld;

        if (isMenuOpen)
        {
            return OnFootInput.Neutral(cameraYawRad);
        }

        return new OnFootInput(
            Move: SampleMove(),
            CameraYawRad: cameraYawRad,
            WantsSprint: Input.IsPhysicalKeyPressed(Key.Shift) || Input.IsJoyButtonPressed(0, JoyButton.LeftStick),
            WantsWalk: Input.IsPhysicalKeyPressed(Key.Alt),
            WantsCrouch: Input.IsPhysicalKeyPressed(Key.C) || Input.IsPhysicalKeyPressed(Key.Ctrl) || Input.IsJoyButtonPressed(0, JoyButton.B),
            JumpPressed: jump
        );
    }

    private static Vector2 SampleMove()
    {
        float joyX = Input.GetJoyAxis(0, JoyAxis.LeftX);
        float joyY = -Input.GetJoyAxis(0, JoyAxis.LeftY);

        // The stick wins if either axis exceeds 0.15. Otherwise keys give -1, 0 or 1 per axis, so
        // W+D yields (1, 1), which is not normalised.
        if (MathF.Abs(joyX) > StickDeadzone || MathF.Abs(joyY) > StickDeadzone)
        {
            return new Vector2(joyX, joyY);
        }

        float x = (Input.IsPhysicalKeyPressed(Key.D) ? 1f : 0f) - (Input.IsPhysicalKeyPressed(Key.A) ? 1f : 0f);
        float y = (Input.IsPhysicalKeyPressed(Key.W) ? 1f : 0f) - (Input.IsPhysicalKeyPressed(Key.S) ? 1f : 0f);
        return new Vector2(x, y);
    }
}
