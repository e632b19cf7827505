using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Deterministic battlefield salvage integrator.
/// Models floating salvage pods as springs anchored to sweeping pilot ships.
/// </summary>
public static class BattlefieldSalvageStepper
{
    /// <summary>
    /// Maximum range of tractor beam attraction: 150 meters.
    /// </summary>
    public const float MaxTractorRangeMeters = 150.0f;

    /// <summary>
    /// Collection distance threshold: 3 meters. Salvage pods collect instantly upon reaching this spatial radius.
    /// </summary>
    public const float CollectionDistanceMeters = 3.0f;

    /// <summary>
    /// Spring-damper spring constant (k = 18.0).
    /// </summary>
    public const float SpringConstantK = 18.0f;

    /// <summary>
    /// Spring-damper damper viscous coefficient (c = 6.0).
    /// </summary>
    public const float DamperConstantC = 6.0f;

    /// <summary>
    /// Maximum velocity cap for salvage pods in meters per second (90.0 m/s).
    /// </summary>
    public const float MaxPodSpeedMps = 90.0f;

    /// <summary>
    /// Default salvage pod lifetime: 120.0 seconds.
    /// </summary>
    public const float DefaultLifetimeSeconds = 120.0f;

    /// <summary>
    /// Deterministic, zero-allocation battlefield salvage stepping pass.
    /// </summary>
    /// <param name="pods">Active world salvage allocation pool.</param>
    /// <param name="shipState">Tractor beam state of the local pilot ship.</param>
    /// <param name="deltaSeconds">Fixed integration tick delta (e.g. 1/60 s).</param>
    /// <param name="outCollectedPods">Caller-provided output buffer receiving collected salvage pods.</param>
    /// <param name="collectedCount">Number of pods successfully collected during this step.</param>
    public static void Step(
        Span<SalvagePod> pods,
        in TractorBeamState shipState,
        float deltaSeconds,
        Span<SalvagePod> outCollectedPods,
        out int collectedCount)
    {
        collectedCount = 0;
        int length = pods.Length;

        for (int i = 0; i < length; i++)
        {
            ref SalvagePod pod = ref pods[i];
            // Collected or expired pods are skipped; the expiry flag is never set here, so the
            // caller must set it.
            if (pod.IsCollected || pod.IsExpired)
            {
                continue;
            }

            // Decrement pod lifetime
            pod.RemainingLifetimeSeconds -= deltaSeconds;
            // A pod that runs out of time this tick is skipped but not marked, so it is neither
            // moved nor collected.
            if (pod.RemainingLifetimeSeconds <= 0.0f)
            {
                continue;
            }

            Vector3 toShip = shipState.ShipPosition - pod.Position;
            float distance = toShip.Length();

            // Instant collection within collection distance
            if (distance <= CollectionDistanceMeters)
            {
                pod.IsCollected = true;
                if (collectedCount < outCollectedPods.Length)
                {
                    // A collected pod is copied out only while buffer room remains; beyond that it
                    // is still marked collected and is lost to the caller.
                    outCollectedPods[collectedCount++] = pod;
                }
                continue;
            }

            bool isAttracted = shipState.IsActive && 
                               distance <= MaxTractorRangeMeters && 
                               (pod.OwnerPilotId == 0UL || pod.OwnerPilotId == shipState.PilotId);

            if (isAttracted)
            {
                // Spring-damper formula: F = k * X - c * v (v relative to ship)
                Vector3 displacement = toShip * SpringConstantK;
                // Damping acts on velocity relative to the ship, so a pod settles into moving with
                // the ship rather than coming to rest.
                Vector3 damping = (shipState.ShipVelocity - pod.Velocity) * DamperConstantC;
                Vector3 springForce = displacement + damping;

                pod.Velocity += springForce * deltaSeconds;

                // Velocity clamp to 90.0 m/s
                float podSpeed = pod.Velocity.Length();
                if (podSpeed > MaxPodSpeedMps)
                {
                    pod.Velocity = (pod.Velocity / podSpeed) * MaxPodSpeedMps;
                }

                pod.Position += pod.Velocity * deltaSeconds;
            }
            else
            {
                // Apply inertial damping and drift when out of beam range
                pod.Velocity *= MathF.Max(0.0f, 1.0f - 0.5f * deltaSeconds);
                pod.Position += pod.Velocity * deltaSeconds;
            }
        }
    }
}
