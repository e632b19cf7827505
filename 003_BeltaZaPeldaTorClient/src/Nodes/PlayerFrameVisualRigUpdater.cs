/*
 * Copies the simulated state into Godot nodes: it converts System.Numerics position and
 * orientations to Godot types, places the hull, shows one of two frame visuals by role and aims
 * the turret for AssaultHybrid. It then places the chase camera on a tether from a pivot and pulls
 * it in so it stays above the ground. Each node is skipped on its own if null.
 */
using Godot;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Godot sync helper for pushing simulated flight state into visible nodes.
/// </summary>
internal static class PlayerFrameVisualRigUpdater
{
    public static void Sync(in PlayerFrameVisualRig visualRig, OryxCradleFlightRigController rigController, in FlightKinematics state, System.Numerics.Quaternion cameraOrientation)
    {
        Vector3 position = new(state.Position.X, state.Position.Y, state.Position.Z);
        // Normalized so small drift in the simulated quaternion does not skew the node's basis.
        Quaternion bodyOrientation = new Quaternion(
            state.Orientation.X,
            state.Orientation.Y,
            state.Orientation.Z,
            state.Orientation.W).Normalized();

        if (visualRig.FrameHullRoot != null)
        {
            visualRig.FrameHullRoot.GlobalPosition = position;
            visualRig.FrameHullRoot.Quaternion = bodyOrientation;
        }

        if (rigController != null)
        {
            var isAFrame = rigController.Chassis.CurrentRole == FrameRole.AssaultHybrid;
            if (visualRig.IFrameVisualRoot != null)
            {
                visualRig.IFrameVisualRoot.Visible = !isAFrame;
            }
            if (visualRig.AFrameVisualRoot != null)
            {
                visualRig.AFrameVisualRoot.Visible = isAFrame;
            }

            if (isAFrame && visualRig.AFrameTurretRoot != null)
            {
                var turretWorldOrientation = rigController.Chassis.TacticalContext.TurretWorldOrientation;
                Quaternion turretOrientation = new Quaternion(turretWorldOrientation.X, turretWorldOrientation.Y, turretWorldOrientation.Z, turretWorldOrientation.W).Normalized();
                // The turret mount sits 0.95 m up and 0.4 m along -Z in the hull's frame, rotated
                // into world space by the body orientation.
                Vector3 turretPos = position + bodyOrientation * new Vector3(0f, 0.95f, -0.4f);
                visualRig.AFrameTurretRoot.GlobalTransform = new Transform3D(new Basis(turretOrientation), turretPos);
            }
        }

        if (visualRig.ChaseCamera != null)
        {
            Quaternion camRotation = new Quaternion(
                cameraOrientation.X,
                cameraOrientation.Y,
                cameraOrientation.Z,
                cameraOrientation.W).Normalized();

            // GroundSiege swaps the pivot to a point above the turret and uses a shorter tether
            // (8.5 m back rather than 14.5 m).
            bool isTrackMode = rigController != null && rigController.Chassis.TacticalContext.ActiveStateKind == TacticalStateKind.GroundSiege;

            Vector3 upWorld = camRotation * Vector3.Up;
            // The null-forgiving use is covered because isTrackMode is true only when
            // rigController is non-null.
            Vector3 playerPivot = isTrackMode
                ? position + (new Quaternion(rigController!.Chassis.TacticalContext.TurretWorldOrientation.X, rigController.Chassis.TacticalContext.TurretWorldOrientation.Y, rigController.Chassis.TacticalContext.TurretWorldOrientation.Z, rigController.Chassis.TacticalContext.TurretWorldOrientation.W).Normalized() * new Vector3(0f, 1.4f, -0.4f))
                : position + (upWorld * 1.8f);

            Vector3 localTetherOffset = isTrackMode 
                ? new Vector3(0f, 1.2f, 8.5f)
                : new Vector3(0f, 2.0f, 14.5f);

            Vector3 targetLookAtCenter = playerPivot + camRotation * localTetherOffset;

            // Uses the last contact height when grounded, otherwise the fixed -19 surface.
            float surfaceY = (rigController != null && rigController.Chassis.LastGroundContact.IsGrounded)
                ? rigController.Chassis.LastGroundContact.GroundHeightMeters
                : -19f; // Runway surface (-19.0)

            float minCameraHeight = surfaceY + 0.6f; // Camera must stay at least 0.6m above surface

            // Example with surface -19 (floor -18.4): pivot Y 0, target Y -30 gives t = 18.4 / 30
            // ≈ 0.61, pulling the camera to Y -18.4. If the pivot is below the floor, t bottoms at
            // 0.2 and Max lifts Y to the floor.
            if (targetLookAtCenter.Y < minCameraHeight) {
                // Compute blend factor to keep camera locked at height margin without dropping into floor
                float deltaCam = playerPivot.Y - targetLookAtCenter.Y;
                if (deltaCam > 0.001f) {
                    float deltaBoundary = playerPivot.Y - minCameraHeight;
                    float t = System.Math.Clamp(deltaBoundary / deltaCam, 0.2f, 1.0f);
                    targetLookAtCenter = playerPivot + (targetLookAtCenter - playerPivot) * t;
                }
                targetLookAtCenter.Y = System.MathF.Max(targetLookAtCenter.Y, minCameraHeight);
            }

            visualRig.ChaseCamera.GlobalPosition = targetLookAtCenter;
            visualRig.ChaseCamera.Quaternion = camRotation;
        }
    }
}
