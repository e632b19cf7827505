/*
 * Turns the radar-locked target into HUD telemetry for one frame. The locked entity id from the
 * rig's radar state is matched first against the dummy, then against the visible drones, and the
 * match's world position is projected to the screen through the camera. When the target is in
 * front of the camera, the method also reports range from the camera. It then asks the ballistics
 * solver for an intercept point, using the ship's current kinematics, the target velocity and the
 * weapon's projectile speed, and projects that point as the lead marker.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Core.Config;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.PvE;
using Godot;

namespace BeltaZa.PeldaTor.Client.Combat;

/// <summary>
/// Static helper to resolve locked target coordinates, distances, and predicted lead indicators.
/// Encapsulates vector conversions and ballistic utilities to keep OryxCradleFlightRigController clean.
/// </summary>
public static class TargetScreenTelemetryResolver
{
    /// <summary>
    /// Computes visual coordinates, predicted interception points, and locked target state.
    /// </summary>
    public static void Resolve(
        Camera3D camera,
        OryxCradleFlightRigController rig,
        TargetDummyDroneNode? dummy,
        IReadOnlyList<TargetDroneViewNode> drones,
        out System.Numerics.Vector2 screenPos,
        out bool hasLock,
        out float range,
        out System.Numerics.Vector2 leadScreenPos,
        out bool hasLead,
        out float lockedShieldRatio,
        out float lockedHullRatio,
        out bool hasLockedVitals,
        out string lockedTargetName)
    {
        ArgumentNullException.ThrowIfNull(camera);
        ArgumentNullException.ThrowIfNull(rig);
        ArgumentNullException.ThrowIfNull(drones);

        // All outputs are reset before any early return, so callers get a consistent "no lock"
        // result whenever the method bails out.
        screenPos = System.Numerics.Vector2.Zero;
        leadScreenPos = System.Numerics.Vector2.Zero;
        hasLock = false;
        hasLead = false;
        range = 0f;
        lockedShieldRatio = 0f;
        lockedHullRatio = 0f;
        hasLockedVitals = false;
        lockedTargetName = string.Empty;

        // An id of 0 means nothing is locked.
        uint lockedId = rig.RadarState.LockedTargetEntityId;
        if (lockedId == 0U)
        {
            return;
        }

        Godot.Vector3 dLockPos = Godot.Vector3.Zero;
        // lockVel stays zero when the dummy is the target, so the intercept is solved as if the
        // target were stationary; only drones supply a velocity.
        System.Numerics.Vector3 lockVel = System.Numerics.Vector3.Zero;
        bool foundTarget = false;

        // Check Dummy Target
        if (dummy != null && lockedId == dummy.EntityId && dummy.Visible)
        {
            dLockPos = dummy.GlobalPosition;
            lockedShieldRatio = dummy.Vitals.ShieldRatio;
            lockedHullRatio = dummy.Vitals.HullRatio;
            hasLockedVitals = true;
            lockedTargetName = "TARGET DUMMY // MK-I";
            foundTarget = true;
        }
        else
        {
            // Check procedural drones
            for (int i = 0; i < drones.Count; i++)
            {
                TargetDroneViewNode drone = drones[i];
                // A drone whose id matches but that is hidden is skipped, and the first visible
                // match ends the search.
                if (drone.EntityId == lockedId && drone.Visible)
                {
                    dLockPos = drone.GlobalPosition;
                    lockVel = drone.Candidate.Velocity;
                    lockedShieldRatio = drone.Vitals.ShieldRatio;
                    lockedHullRatio = drone.Vitals.HullRatio;
                    hasLockedVitals = true;
                    lockedTargetName = FormatTargetName(drone);
                    foundTarget = true;
                    break;
                }
            }
        }

        // Vitals and name are already filled at this point, so a target behind the camera still
        // reports hasLockedVitals true while hasLock stays false.
        if (!foundTarget)
        {
            return;
        }

        // 1. Resolve standard target lock reticle
        if (!camera.IsPositionBehind(dLockPos))
        {
            // Projection happens only after the behind-camera check, so points behind the camera
            // never produce a reticle.
            Godot.Vector2 sePos = camera.UnprojectPosition(dLockPos);
            screenPos = new System.Numerics.Vector2(sePos.X, sePos.Y);
            hasLock = true;

            Godot.Vector3 camPos = camera.GlobalPosition;
            // Range is measured from the camera position, not from the ship's simulated position.
            range = camPos.DistanceTo(dLockPos);

            // 2. Solve ballistic intercept coordinates using PredictiveBallisticsSolver
            FlightKinematics shipState = rig.TickRunner.CurrentState;
            System.Numerics.Vector3 dPosNum = new(dLockPos.X, dLockPos.Y, dLockPos.Z);

            // When the solver returns false, hasLead stays false. An intercept that lies behind
            // the camera is dropped the same way. The solver's other outputs are discarded.
            if (BeltaZa.Framework.Math.PredictiveBallisticsSolver.TryCalculateIntercept(
                    shipState.Position,
                    shipState.LinearVelocity,
                    dPosNum,
                    lockVel,
                    rig.WeaponSpec.ProjectileSpeed,
                    out _,
                    out System.Numerics.Vector3 interceptNum,
                    out _))
            {
                Godot.Vector3 interceptWorld = new(interceptNum.X, interceptNum.Y, interceptNum.Z);
                if (!camera.IsPositionBehind(interceptWorld))
                {
                    Godot.Vector2 leadPos = camera.UnprojectPosition(interceptWorld);
                    leadScreenPos = new System.Numerics.Vector2(leadPos.X, leadPos.Y);
                    hasLead = true;
                }
            }
        }
    }

    /// <summary>
    /// Formats the target display name string.
    /// </summary>
    private static string FormatTargetName(TargetDroneViewNode drone)
    {
        // Elite kinds add a prefix to the name. For example, a level 7 ShinyGold drone becomes
        // "[SHINY] <ARCHETYPE> [LV.7]", with the archetype name in upper case.
        return drone.EliteModifier.Kind switch
        {
            EliteModifierKind.ShinyGold => $"[SHINY] {drone.Archetype.ToString().ToUpperInvariant()} [LV.{drone.Level}]",
            EliteModifierKind.SpectralViolet => $"[VOID] {drone.Archetype.ToString().ToUpperInvariant()} [LV.{drone.Level}]",
            _ => $"{drone.Archetype.ToString().ToUpperInvariant()} [LV.{drone.Level}]"
        };
    }
}
