/*
 * Builds the HUD telemetry for one frame and hands it to the HUD node. Radar telemetry is
 * assembled first from the craft's yaw, position, bounds, boundary evaluation and nav points, then
 * passed into TacticalHudPresenter.ComputeTelemetry with the rig controller's input, weapon, radar
 * lock, vitals and combat statistics. The vitals and auto-aim cone fields of the result are then
 * replaced through a record `with` copy before it is pushed to the node.
 */
using System;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Control;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Radar;
using BeltaZa.PeldaTor.Core.Weapons;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Client.Nodes
{
    /// <summary>
    /// Compiles beautiful terminal HUD telemetry parameters for rendering.
    /// </summary>
    internal static class UniverseSessionHudUpdater
    {
        /// <summary>
        /// The lock position, on-screen flag and range are passed through to the presenter as
        /// given, and the flight state and bounds come in by readonly reference.
        /// </summary>
        public static void RefreshHud(
            TacticalOsHudNode hudNode,
            OryxCradleFlightRigController rigController,
            in FlightKinematics state,
            in AirspaceBounds currentBounds,
            in AirspaceBoundaryEvaluation boundaryEval,
            TacticalRadarNavPoint[] navPoints,
            System.Numerics.Vector2 viewportSize,
            InputDeviceType activeDevice,
            System.Numerics.Vector2 lockedScreenPos,
            bool hasLockedOnScreen,
            float lockedRangeMeters)
        {
            // With a null HUD node or rig controller nothing is computed or sent to the node.
            if (hudNode == null || rigController == null)
            {
                return;
            }

            // Yaw is taken from the orientation quaternion using atan2(2(yw+xz), 1−2(x²+y²)), the
            // yaw about Y of a Y-up frame whose forward is −Z, giving radians in [−π, π]. An
            // identity quaternion gives 0.
            float currentYaw = MathF.Atan2(2f * (state.Orientation.Y * state.Orientation.W + state.Orientation.X * state.Orientation.Z),
                1f - 2f * (state.Orientation.X * state.Orientation.X + state.Orientation.Y * state.Orientation.Y));

            // The heading is the yaw unchanged; e.g. a quarter turn about Y (y = w = 0.7071) gives
            // atan2(1, 0) = π/2. The radar range is a fixed 5000 m here.
            var radarTelemetry = new TacticalRadarTelemetry(
                CompassHeadingRad: currentYaw,
                CraftPosition: state.Position,
                RadarRangeMeters: 5000.0f,
                ActiveBounds: currentBounds,
                BoundaryState: boundaryEval.State,
                DistanceToBoundaryMeters: boundaryEval.DistanceToBoundaryMeters,
                NavPoints: navPoints
            );

            // Heat ratio and lock progress are derived from the rig's current weapon and radar
            // specs at call time; the presenter's vitals and cone values are replaced right after.
            var telemetry = TacticalHudPresenter.ComputeTelemetry(
                in state,
                rigController.Chassis.LocomotionStrategy.HullProfile,
                rigController.InputAdapter.LastCursorSample,
                rigController.InputAdapter.FreeLookState,
                viewportSize,
                rigController.InputAdapter.CursorConfig,
                rigController.Chassis.TacticalContext,
                radarTelemetry,
                activeDevice,
                weaponHeatRatio: rigController.WeaponState.GetHeatRatio(rigController.WeaponSpec),
                isWeaponOverheated: rigController.WeaponState.IsOverheated,
                radarLockState: rigController.RadarState.CurrentState,
                radarLockProgress: rigController.RadarState.GetLockProgress(rigController.RadarSpec),
                lockedTargetScreenPixels: lockedScreenPos,
                hasLockedTargetOnScreen: hasLockedOnScreen,
                lockedTargetRangeMeters: lockedRangeMeters,
                shieldRatio: rigController.PlayerVitals.ShieldRatio,
                hullRatio: rigController.PlayerVitals.HullRatio,
                burstDps: rigController.CombatAnalytics.BurstDps,
                aggregateDps: rigController.CombatAnalytics.AggregateDps,
                hitRatio: rigController.CombatAnalytics.HitRatio
            );

            // The vitals cluster and auto-aim cone read the rig's own vitals, boost energy and
            // primary weapon spec.
            telemetry = telemetry with
            {
                Vitals = PilotVitalsTelemetry.FromState(
                    rigController.PlayerVitals,
                    state.SpecificEnergy,
                    rigController.Chassis.LocomotionStrategy.HullProfile.MaxSpecificEnergy,
                    0f,
                    0f),
                AutoAimConeAngleRad = rigController.WeaponSpec.AutoAimAngleRad
            };

            // Receives the final record, with the rig's vitals, boost energy and auto-aim angle
            // applied.
            hudNode.UpdateTelemetry(in telemetry);
        }
    }
}
