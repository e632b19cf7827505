using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Radar;
using BeltaZa.PeldaTor.Core.Weapons;

namespace BeltaZa.PeldaTor.Core.Guidance;

/// <summary>
/// Simulates the deterministic tracking behavior and flight path steering control of homing missiles.
/// Allocation-free matrix loop for locking steering vectors to target position vectors.
/// </summary>
public sealed class MissileGuidanceStepper
{
    private const int DefaultMissileCapacity = 128;
    private readonly GuidedMissile[] _missiles;
    private int _nextSpawnIndex;
    private uint _nextMissileId = 1;

    /// <summary>
    /// Initializes the guided missile pool mapped to pre-allocated storage.
    /// </summary>
    public MissileGuidanceStepper(int capacity = DefaultMissileCapacity)
    {
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(capacity, 0);
        _missiles = new GuidedMissile[capacity];
    }

    /// <summary>
    /// Gets the matrixized view of tracking missiles.
    /// </summary>
    public ReadOnlySpan<GuidedMissile> Missiles => _missiles.AsSpan();

    /// <summary>
    /// Spawns a new target-tracking missile.
    /// </summary>
    public uint Spawn(
        Vector3 origin,
        Vector3 initialDirection,
        uint shooterId,
        uint targetId,
        float damage = 280f,
        float pierce = 350f,
        float accuracy = 800f,
        float speed = 320f,
        float maxTurnRateRad = 3.5f,
        float proximityRadius = 8f,
        float lifetimeSeconds = 6.0f,
        DamageKind damageType = DamageKind.Explosive,
        bool isShieldPenetrating = false)
    {
        // A direction shorter than about 0.03 cannot be normalized reliably, so the missile falls
        // back to flying along +Z instead of producing NaN.
        var normalizedDir = initialDirection.LengthSquared() > 0.001f
            ? Vector3.Normalize(initialDirection)
            : Vector3.UnitZ;

        var velocity = normalizedDir * speed;
        // Ids come from a counter separate from the slot index, so a recycled slot gets a fresh id
        // and a stale id passed to Deactivate matches nothing; the counter wraps after
        // uint.MaxValue spawns and can then reach 0.
        var missileId = _nextMissileId++;

        // When every slot is active this overwrites a live missile without notice; callers holding
        // its id will find Deactivate returns false.
        var index = FindAvailableSlot();
        _missiles[index] = new GuidedMissile(
            MissileId: missileId,
            ShooterEntityId: shooterId,
            TargetEntityId: targetId,
            Position: origin,
            Velocity: velocity,
            Speed: speed,
            MaxTurnRateRadPerSec: maxTurnRateRad,
            ProximityFuseRadius: proximityRadius,
            Damage: damage,
            PierceRating: pierce,
            AccuracyRating: accuracy,
            RemainingLifetimeSeconds: lifetimeSeconds,
            IsActive: true,
            IsSpoofed: false,
            DamageType: damageType,
            IsShieldPenetrating: isShieldPenetrating);

        return missileId;
    }

    /// <summary>
    /// Advances every active missile by one fixed tick: lifetime countdown, steering toward its
    /// target among <paramref name="targets"/>, then the move. A missile whose proximity fuse
    /// reaches its target is reported in <paramref name="hitMissileIds"/> and
    /// <paramref name="victimEntityIds"/> (same index); it stays active, since damage and
    /// deactivation belong to the collision step.
    /// </summary>
    /// <param name="fixedDeltaTimeSeconds">Fixed tick duration in seconds.</param>
    /// <param name="targets">Candidates the missiles may be guided toward, matched by entity id.</param>
    /// <param name="hitCount">Number of entries written to both spans; never more than the shorter span.</param>
    /// <param name="hitMissileIds">Receives the ids of missiles inside their fuse radius.</param>
    /// <param name="victimEntityIds">Receives the entity id of each reported missile's target.</param>
    public void StepTick(
        float fixedDeltaTimeSeconds,
        ReadOnlySpan<TargetCandidate> targets,
        out int hitCount,
        Span<uint> hitMissileIds,
        Span<uint> victimEntityIds)
    {
        hitCount = 0;
        int maxHits = Math.Min(hitMissileIds.Length, victimEntityIds.Length);

        for (var i = 0; i < _missiles.Length; i++)
        {
            ref var missile = ref _missiles[i];
            if (!missile.IsActive)
            {
                continue;
            }

            // Expiry is checked before moving, as for ballistic projectiles: a missile does not
            // advance on the tick its lifetime runs out.
            var remainingLifetime = missile.RemainingLifetimeSeconds - fixedDeltaTimeSeconds;
            if (remainingLifetime <= 0.0f)
            {
                missile = missile with
                {
                    IsActive = false,
                    RemainingLifetimeSeconds = 0.0f
                };
                continue;
            }

            // A spoofed missile, or one whose target is gone or was never set, flies on along its
            // current velocity.
            var velocity = missile.Velocity;
            TargetCandidate target = default;
            var hasTarget = !missile.IsSpoofed && TryFindTarget(targets, missile.TargetEntityId, out target);
            if (hasTarget)
            {
                velocity = SteerTowardsTarget(
                    missile.Position,
                    velocity,
                    target.Position,
                    missile.Speed,
                    missile.MaxTurnRateRadPerSec,
                    fixedDeltaTimeSeconds);
            }

            var newPosition = missile.Position + velocity * fixedDeltaTimeSeconds;
            missile = missile with
            {
                Position = newPosition,
                Velocity = velocity,
                RemainingLifetimeSeconds = remainingLifetime
            };

            if (hasTarget && hitCount < maxHits)
            {
                var fuseRadius = missile.ProximityFuseRadius;
                if ((target.Position - newPosition).LengthSquared() <= fuseRadius * fuseRadius)
                {
                    hitMissileIds[hitCount] = missile.MissileId;
                    victimEntityIds[hitCount] = target.EntityId;
                    hitCount++;
                }
            }
        }
    }

    /// <summary>
    /// Clears all missiles back to the default, inactive state.
    /// </summary>
    public void Clear()
    {
        Array.Clear(_missiles);
        // The id counter is kept, so ids stay unique across clears; spawning restarts at slot 0.
        _nextSpawnIndex = 0;
    }

    /// <summary>
    /// Finds the active candidate with the given entity id; id 0 means no target.
    /// </summary>
    private static bool TryFindTarget(ReadOnlySpan<TargetCandidate> targets, uint targetEntityId, out TargetCandidate target)
    {
        if (targetEntityId != 0)
        {
            for (var i = 0; i < targets.Length; i++)
            {
                if (targets[i].IsActive && targets[i].EntityId == targetEntityId)
                {
                    target = targets[i];
                    return true;
                }
            }
        }

        target = default;
        return false;
    }

    /// <summary>
    /// Computes the new velocity vector by calculating the steering turn angle required to align
    /// the missile velocity with the direction to the target position, clamped by MaxTurnRateRadPerSec.
    /// </summary>
    private static Vector3 SteerTowardsTarget(
        Vector3 position,
        Vector3 velocity,
        Vector3 targetPosition,
        float speed,
        float maxTurnRate,
        float dt)
    {
        var toTarget = targetPosition - position;
        // Within about 0.03 units of the target there is no usable direction, so the current
        // velocity is kept unchanged.
        if (toTarget.LengthSquared() < 0.001f)
        {
            return velocity;
        }

        var desiredDir = Vector3.Normalize(toTarget);
        var currentDir = velocity.LengthSquared() > 0.001f
            ? Vector3.Normalize(velocity)
            : desiredDir;

        // Rounding can push the dot product slightly past ±1, where Acos returns NaN; the clamp
        // keeps the angle finite.
        var dot = Math.Clamp(Vector3.Dot(currentDir, desiredDir), -1.0f, 1.0f);
        var angle = MathF.Acos(dot);

        var maxTurnAngleStep = maxTurnRate * dt;
        // If the remaining angle fits within one step, snap straight onto the target line; e.g.
        // 3.5 rad/s at dt 1/60 allows about 0.058 rad per tick.
        if (angle <= maxTurnAngleStep || angle <= 0.0001f)
        {
            return desiredDir * speed;
        }

        var cross = Vector3.Cross(currentDir, desiredDir);
        // A near-zero cross product means the target is directly ahead or directly behind; for the
        // behind case an arbitrary Y axis is used to start the turn.
        if (cross.LengthSquared() < 0.0001f)
        {
            cross = Vector3.UnitY;
        }
        else
        {
            cross = Vector3.Normalize(cross);
        }

        var rotation = Quaternion.CreateFromAxisAngle(cross, maxTurnAngleStep);
        var newDir = Vector3.Transform(currentDir, rotation);
        // Renormalizing removes drift from the quaternion rotation, so the missile always travels
        // at exactly the stored speed.
        return Vector3.Normalize(newDir) * speed;
    }

    /// <summary>
    /// Finds the next inactive slot, or recycles the slot at the spawn cursor when all are active.
    /// </summary>
    private int FindAvailableSlot()
    {
        // The scan starts at the cursor so slots are handed out round-robin rather than always
        // reusing the lowest free index.
        for (var offset = 0; offset < _missiles.Length; offset++)
        {
            var index = (_nextSpawnIndex + offset) % _missiles.Length;
            if (!_missiles[index].IsActive)
            {
                _nextSpawnIndex = (index + 1) % _missiles.Length;
                return index;
            }
        }

        var recycledIndex = _nextSpawnIndex;
        _nextSpawnIndex = (_nextSpawnIndex + 1) % _missiles.Length;
        return recycledIndex;
    }

    /// <summary>
    /// Deactivates a tracking missile.
    /// </summary>
    public bool Deactivate(uint missileId)
    {
        // Linear scan over the whole pool; only an active missile with a matching id is switched
        // off, so a second call returns false.
        for (var index = 0; index < _missiles.Length; index++)
        {
            if (_missiles[index].MissileId == missileId && _missiles[index].IsActive)
            {
                _missiles[index] = _missiles[index] with { IsActive = false };
                return true;
            }
        }

        return false;
    }
}
