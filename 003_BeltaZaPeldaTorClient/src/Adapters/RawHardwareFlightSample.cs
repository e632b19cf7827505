using System.Numerics;

namespace BeltaZa.PeldaTor.Client.Adapters;

/// <summary>A minimal, immutable hardware snapshot produced by the Godot presentation layer.
/// Core gameplay code consumes this data through I/O-free adapters; it never reads Godot
/// autoloads or scene-tree nodes directly.</summary>
/// <param name="CursorPositionPixels">Latest cursor coordinates in viewport pixel space.</param>
/// <param name="MouseDeltaPixels">Accumulated mouse movement since the last adapter sample.</param>
/// <param name="ViewportSizePixels">Current physical viewport dimensions in pixels.</param>
/// <param name="IsThrottleForwardHeld">Whether the primary throttle-up input is active.</param>
/// <param name="IsThrottleReverseHeld">Whether the primary throttle-down input is active.</param>
/// <param name="IsPitchUpHeld">Whether pitch-up input is active.</param>
/// <param name="IsPitchDownHeld">Whether pitch-down input is active.</param>
/// <param name="IsYawLeftHeld">Whether yaw-left input is active.</param>
/// <param name="IsYawRightHeld">Whether yaw-right input is active.</param>
/// <param name="IsRollLeftHeld">Whether roll-left input is active.</param>
/// <param name="IsRollRightHeld">Whether roll-right input is active.</param>
/// <param name="IsAfterburnerHeld">Whether afterburner input is active.</param>
/// <param name="IsAirBrakeHeld">Whether air-brake input is active.</param>
/// <param name="IsPrimaryFireHeld">Whether the primary weapon input is active.</param>
/// <param name="IsSecondaryFireHeld">Whether the secondary weapon input is active.</param>
/// <param name="IsFreeLookHeld">Whether free-look press state is active.</param>
public readonly record struct RawHardwareFlightSample(
    Vector2 CursorPositionPixels,
    Vector2 MouseDeltaPixels,
    Vector2 ViewportSizePixels,
    bool IsThrottleForwardHeld,
    bool IsThrottleReverseHeld,
    bool IsPitchUpHeld,
    bool IsPitchDownHeld,
    bool IsYawLeftHeld,
    bool IsYawRightHeld,
    bool IsRollLeftHeld,
    bool IsRollRightHeld,
    bool IsAfterburnerHeld,
    bool IsAirBrakeHeld,
    bool IsPrimaryFireHeld,
    bool IsSecondaryFireHeld,
    bool IsFreeLookHeld);
