#nullable enable

using System;
using System.Collections.Generic;
using System.Numerics;
using BeltaZa.PeldaTor.Client.Audio;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Core.Audio;
using BeltaZa.PeldaTor.Core.Guidance;

namespace BeltaZa.PeldaTor.Client.Combat;

public static partial class BattleCombatOrchestrator
{
    /// <summary>Radar engagement match radius limit in meters.</summary>
    public const float MaxRadarEngagementRadiusMeters = 1400.0f;

    /// <summary>Inbound missile alert duration threat distance threshold in meters.</summary>
    public const float InboundMissileAlertDistanceMeters = 500.0f;

    /// <summary>
    /// Runs one music telemetry step. It quietly does nothing when the director, rig or drone list
    /// is null, so the director keeps its last telemetry.
    /// </summary>
    public static void StepBattleState(
        DynamicBgmDirectorNode bgmDirector,
        OryxCradleFlightRigController rig,
        IReadOnlyList<TargetDroneViewNode> drones,
        TargetDummyDroneNode? dummy,
        ReadOnlySpan<GuidedMissile> enemyMissiles)
    {
        // dummy is allowed to be null and enemyMissiles may be empty, so neither is checked here.
        if (bgmDirector is null || rig is null || drones is null)
        {
            return;
        }

        Vector3 playerPos = rig.TickRunner.CurrentState.Position;

        // 1. Count hostiles actively acquired within engagement radius
        int hostileCount = CountHostilesInRange(playerPos, drones, dummy);

        // 2. Evaluate incoming threat alert priority
        ThreatAlertKind alertKind = ResolveDominantThreat(rig, enemyMissiles, playerPos);

        // 3. Detect Boss/Elite presence
        bool isBossPhase = DetectBossOrEliteActive(drones);

        // 4. Retrieve player health metrics
        float shieldRatio = rig.PlayerVitals.ShieldRatio;
        float hullRatio = rig.PlayerVitals.HullRatio;

        // 5. Pass combat telemetry to the music director
        bgmDirector.UpdateCombatTelemetry(hostileCount, alertKind, shieldRatio, hullRatio, isBossPhase);
    }

    /// <summary>
    /// Only active candidates within 1400 m count, and the boundary is inclusive. The optional
    /// dummy adds at most one.
    /// </summary>
    private static int CountHostilesInRange(Vector3 playerPos, IReadOnlyList<TargetDroneViewNode> drones, TargetDummyDroneNode? dummy)
    {
        int count = 0;

        // Count standard target drones
        for (int i = 0; i < drones.Count; i++)
        {
            var drone = drones[i];
            if (drone.Candidate.IsActive)
            {
                // Vector3 here is System.Numerics, not Godot's, so the positions come from the
                // simulation state rather than scene nodes.
                if (Vector3.Distance(drone.Candidate.Position, playerPos) <= MaxRadarEngagementRadiusMeters)
                {
                    count++;
                }
            }
        }

        // Count the target dummy if present
        if (dummy is not null && dummy.Candidate.IsActive)
        {
            if (Vector3.Distance(dummy.Candidate.Position, playerPos) <= MaxRadarEngagementRadiusMeters)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Picks the strongest alert: an active enemy missile within 500 m (inclusive) is inbound,
    /// any other active one means a lock was acquired on the player, and with no missile in the
    /// air an empty shield is reported. Spoofed missiles chase decoys and raise no alert.
    /// </summary>
    private static ThreatAlertKind ResolveDominantThreat(OryxCradleFlightRigController rig, ReadOnlySpan<GuidedMissile> enemyMissiles, Vector3 playerPos)
    {
        bool hasTrackingMissile = false;
        for (int i = 0; i < enemyMissiles.Length; i++)
        {
            var missile = enemyMissiles[i];
            if (!missile.IsActive || missile.IsSpoofed)
            {
                continue;
            }

            if (Vector3.Distance(missile.Position, playerPos) <= InboundMissileAlertDistanceMeters)
            {
                return ThreatAlertKind.MissileInbound;
            }

            hasTrackingMissile = true;
        }

        if (hasTrackingMissile)
        {
            return ThreatAlertKind.MissileLockAcquired;
        }

        return rig.PlayerVitals.ShieldPoints <= 0f ? ThreatAlertKind.ShieldDepleted : ThreatAlertKind.None;
    }

    /// <summary>
    /// Returns true as soon as any active elite drone is found. The dummy is never considered.
    /// </summary>
    private static bool DetectBossOrEliteActive(IReadOnlyList<TargetDroneViewNode> drones)
    {
        for (int i = 0; i < drones.Count; i++)
        {
            var drone = drones[i];
            if (drone.Candidate.IsActive && drone.EliteModifier.IsElite)
            {
                return true;
            }
        }

        return false;
    }
}
