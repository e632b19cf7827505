using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Fixed-capacity owner storage array of deployed decoy clouds using absolute zero heap alloc pools.
/// Manages alive ticks, countdown cooldown timers, and missile search interception queries.
/// </summary>
public sealed class DecoyDispenserController
{
    /// <summary>
    /// Fixed slot count: at most 16 clouds can be alive at once, and a deploy fails when all are
    /// active.
    /// </summary>
    private const int MaxDecoyCapacity = 16;

    /// <summary>
    /// Inactive slots hold default values; a slot is only counted as occupied while IsActive is
    /// true.
    /// </summary>
    private readonly ActiveDecoyCloud[] _clouds = new ActiveDecoyCloud[MaxDecoyCapacity];
    /// <summary>
    /// Starts at 1 so that 0 can mean "no decoy" in the out parameters.
    /// </summary>
    private uint _nextDecoyId = 1;
    private float _cooldownTimerSeconds;

    /// <summary>Time remaining in seconds until the decoy dispenser becomes ready to fire again.</summary>
    public float CooldownRemainingSeconds => _cooldownTimerSeconds;

    /// <summary>True if the aircraft decoy launcher is fully charged and ready to deploy.</summary>
    public bool IsReady => _cooldownTimerSeconds <= 0f;

    /// <summary>Read-only sequence span of all slots. Check <see cref="ActiveDecoyCloud.IsActive"/> to filter.</summary>
    public ReadOnlySpan<ActiveDecoyCloud> Clouds => _clouds.AsSpan();

    /// <summary>Pilot pulls the trigger to deploy a decoy cloud behind the aircraft.</summary>
    /// <returns>True if deployment was successful (cooldown ready and storage slot available).</returns>
    public bool TryDeployDecoy(
        in DecoyCountermeasureSpec spec,
        Vector3 aircraftPosition,
        Vector3 aircraftVelocity,
        byte factionId,
        out uint deployedDecoyId)
    {
        deployedDecoyId = 0;

        // Checked before the slot search, so a cooldown failure never consumes a slot or an ID.
        if (_cooldownTimerSeconds > 0f)
        {
            return false; // Hardware cooling / recharging
        }

        // Find a free slot
        int freeIndex = -1;
        // The first inactive slot wins, so freed slots are reused lowest index first.
        for (int i = 0; i < _clouds.Length; i++)
        {
            if (!_clouds[i].IsActive)
            {
                freeIndex = i;
                break;
            }
        }

        if (freeIndex < 0)
        {
            return false; // Storage pile overflowed ceiling
        }

        // Spawn decoy cloud at the aircraft, drifting slower than it so it falls behind like wake turbulence
        deployedDecoyId = _nextDecoyId++;
        // The cloud starts with 40% of the aircraft velocity: at 200 m/s the cloud drifts at 80
        // m/s and falls behind.
        Vector3 driftVelocity = aircraftVelocity * 0.4f;

        _clouds[freeIndex] = new ActiveDecoyCloud(
            DecoyId: deployedDecoyId,
            Position: aircraftPosition,
            Velocity: driftVelocity,
            RemainingDurationSeconds: spec.CloudDurationSeconds,
            SeductionRadiusMeters: spec.SeductionRadiusMeters,
            FactionId: factionId,
            IsActive: true);

        // Cooldown restarts only after a successful deploy.
        _cooldownTimerSeconds = spec.CooldownSeconds;
        return true;
    }

    /// <summary>
    /// Standard temporal pulse step. Updates cooldown clocks and advances position of active cloud slots.
    /// </summary>
    public void StepTick(float dt)
    {
        // Tick cooldown timer down
        if (_cooldownTimerSeconds > 0f)
        {
            // Floored at zero so IsReady becomes true once the timer runs out, and the property
            // never reads negative.
            _cooldownTimerSeconds = MathF.Max(0f, _cooldownTimerSeconds - dt);
        }

        // Step physical clouds
        for (int i = 0; i < _clouds.Length; i++)
        {
            ref ActiveDecoyCloud cloud = ref _clouds[i];
            if (!cloud.IsActive)
            {
                continue;
            }

            float newRemain = cloud.RemainingDurationSeconds - dt;
            // The small epsilon clears clouds that would otherwise linger with a near-zero
            // remaining time because of float rounding.
            if (newRemain <= 0.0001f)
            {
                // Resetting to default frees the slot for TryDeployDecoy, since IsActive becomes
                // false.
                cloud = default; // Absolute lifetime expired: clear the active slot
                continue;
            }

            // Integrate position
            Vector3 nextPos = cloud.Position + (cloud.Velocity * dt);

            // Dampen drift velocity (simulate air resistance)
            Vector3 nextVel = cloud.Velocity * MathF.Max(0f, 1.0f - (dt * 2.0f));

            // Register mutated state
            ref ActiveDecoyCloud writeRef = ref cloud;
            // Position is integrated with the old velocity, then damped. At dt 0.1 the velocity
            // keeps 80%, and any dt of 0.5 or more zeroes it.
            ActiveDecoyCloud copy = cloud with
            {
                Position = nextPos,
                Velocity = nextVel,
                RemainingDurationSeconds = newRemain
            };
            // Writing back through the ref updates the array slot in place.
            writeRef = copy;
        }
    }

    /// <summary>
    /// Queries if an incoming radar-guided threat has been seduced by an active decoy cloud.
    /// </summary>
    /// <param name="missilePosition">Position of the enemy ordnance.</param>
    /// <param name="targetFactionId">The faction ID of the intended target (decoy must match faction).</param>
    /// <param name="seducedDecoyId">Output ID of the intercepting cloud if interception triggered.</param>
    /// <returns>True if missile is seduced and looking at decoy area.</returns>
    public bool IsMissileSeduced(Vector3 missilePosition, byte targetFactionId, out uint seducedDecoyId)
    {
        seducedDecoyId = 0;

        for (int i = 0; i < _clouds.Length; i++)
        {
            ref readonly ActiveDecoyCloud cloud = ref _clouds[i];
            // Only clouds of the target's own faction can seduce a missile aimed at it.
            if (!cloud.IsActive || cloud.FactionId != targetFactionId)
            {
                continue;
            }

            // Squared distances avoid a square root. A 150 m radius compares against 22500.
            float distToCloud = (cloud.Position - missilePosition).LengthSquared();
            if (distToCloud <= (cloud.SeductionRadiusMeters * cloud.SeductionRadiusMeters))
            {
                // The first matching slot in array order is reported, even if another cloud is
                // closer.
                seducedDecoyId = cloud.DecoyId;
                return true;
            }
        }

        return false;
    }

    /// <summary>Resets storage arrays and cooldowns to pristine slate.</summary>
    public void Reset()
    {
        _cooldownTimerSeconds = 0f;
        // Clears every slot to default, so all clouds become inactive. The decoy ID counter is not
        // reset.
        Array.Clear(_clouds);
    }
}
