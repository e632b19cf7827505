using Godot;
using BeltaZa.PeldaTor.Client.Camera;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Presentation wrapper containing physical Godot 3D nodes representing the visual frame chassis.
/// </summary>
public readonly record struct PlayerFrameVisualRig(
    Node3D FrameHullRoot,
    Node3D IFrameVisualRoot,
    Node3D AFrameVisualRoot,
    Node3D AFrameTurretRoot,
    Camera3D ChaseCamera,
    FlightCameraGameFeelRig CameraGameFeel);
