using System;

namespace BeltaZa.PeldaTor.Core.Frames;

using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames.Strategies;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Simulation;


/// <summary>
/// Immutable snapshot of a frame's tactical role, active state, locomotion domain and orientations,
/// with the bombing sight (impact point, reticle flag, bombs left) and support tether (flag, target
/// id) that those states write.
/// </summary>
public readonly record struct FrameTacticalContext(
    FrameRole Role,
    TacticalStateKind ActiveStateKind,
    LocomotionDomain ActiveDomain,
    Quaternion TurretWorldOrientation,
    bool HasEvasiveImmunityFrames,
    float StateRemainingSeconds,
    Quaternion FlightPathOrientation = default,
    Vector3 BombingImpactPointWorld = default,
    bool IsBombingReticleProjected = false,
    int BombingSalvoRemaining = 0,
    bool IsTetherActive = false,
    uint TetherTargetEntityId = 0)
{
    /// <summary>
    /// Both orientations are normalized from the same input, so a fresh frame starts with its
    /// turret and flight path aligned, in aerial normal flight with no state time left.
    /// </summary>
    public static FrameTacticalContext CreateDefault(FrameRole role, Quaternion initialOrientation) =>
        new(
            Role: role,
            ActiveStateKind: TacticalStateKind.NormalFlight,
            ActiveDomain: LocomotionDomain.Aerial,
            TurretWorldOrientation: Quaternion.Normalize(initialOrientation),
            HasEvasiveImmunityFrames: false,
            StateRemainingSeconds: 0f,
            FlightPathOrientation: Quaternion.Normalize(initialOrientation));
}
