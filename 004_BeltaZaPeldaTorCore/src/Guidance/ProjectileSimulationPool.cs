using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Weapons;

namespace BeltaZa.PeldaTor.Core.Guidance;

/// <summary>
/// Simulates the deterministic trajectory and flight advancement of ballistic/conventional guns.
/// Provides a pre-allocated, zero-heap, allocation-free pool of match-state ballistic projectiles.
/// </summary>
public sealed class ProjectileSimulationPool
{
    private const int DefaultPoolCapacity = 512;
    private readonly BallisticProjectile[] _pool;
    /// <summary>
    /// Length of each slot's first move in seconds; zero once the projectile has moved, or when
    /// it takes a full step.
    /// </summary>
    private readonly float[] _firstStepSeconds;
    private int _nextSpawnIndex;
    private uint _nextProjectileId = 1;

    /// <summary>
    /// Initializes the ballistic projectile pool with the specified active capacity.
    /// </summary>
    public ProjectileSimulationPool(int capacity = DefaultPoolCapacity)
    {
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(capacity, 0);
        _pool = new BallisticProjectile[capacity];
        _firstStepSeconds = new float[capacity];
    }

    /// <summary>
    /// Gets the maximum pool capacity of ballistic projectiles.
    /// </summary>
    public int Capacity => _pool.Length;

    /// <summary>
    /// Gets the matrixized view of ballistic projectiles.
    /// </summary>
    public ReadOnlySpan<BallisticProjectile> Projectiles => _pool.AsSpan();

    /// <summary>
    /// Spawns a new ballistic projectile from standard cannon parameters. The projectile carries
    /// the shooter's <paramref name="inheritedVelocity"/> on top of the muzzle speed, and its first
    /// move covers <paramref name="initialSubStepSeconds"/> instead of a whole step when positive.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public uint Spawn(
        Vector3 origin,
        Vector3 direction,
        in StandardWeaponSpec spec,
        uint shooterEntityId,
        Vector3 inheritedVelocity = default,
        float initialSubStepSeconds = 0.0f)
    {
        // Near-zero directions fall back to +Z so Normalize never produces NaN velocities.
        var normalizedDir = direction.LengthSquared() > 0.001f
            ? Vector3.Normalize(direction)
            : Vector3.UnitZ;

        var velocity = (normalizedDir * spec.ProjectileSpeed) + inheritedVelocity;
        // The id counter is independent of the slot and is not reset by Clear, so ids stay unique
        // across clears until the uint wraps.
        var projectileId = _nextProjectileId++;

        // With the pool full, the slot at the cursor is overwritten even though it still holds a
        // live projectile.
        var index = FindAvailableSlot();
        _pool[index] = new BallisticProjectile(
            ProjectileId: projectileId,
            ShooterEntityId: shooterEntityId,
            Position: origin,
            Velocity: velocity,
            RemainingLifetimeSeconds: spec.ProjectileLifetimeSeconds,
            Damage: spec.Damage,
            PierceRating: spec.PierceRating,
            AccuracyRating: spec.AccuracyRating,
            IsActive: true,
            DamageType: spec.DamageType,
            IsShieldPenetrating: spec.IsShieldPenetrating);
        _firstStepSeconds[index] = MathF.Max(0.0f, initialSubStepSeconds);

        return projectileId;
    }

    /// <summary>
    /// Advances all active projectiles in the pool by the specified deltaTime.
    /// </summary>
    public void StepTick(float fixedDeltaTimeSeconds)
    {
        for (var i = 0; i < _pool.Length; i++)
        {
            // Works through a ref so each update writes back into the array with no copies of the
            // pool.
            ref var projectile = ref _pool[i];
            if (!projectile.IsActive)
            {
                continue;
            }

            // A projectile fired partway through a tick makes its first move over the rest of that
            // tick only.
            var stepSeconds = _firstStepSeconds[i] > 0.0f ? _firstStepSeconds[i] : fixedDeltaTimeSeconds;
            _firstStepSeconds[i] = 0.0f;

            var remainingLifetime = projectile.RemainingLifetimeSeconds - stepSeconds;
            // Expiry is checked before moving, so a projectile does not advance on the tick its
            // lifetime runs out; e.g. 0.01 s left with dt 0.016 deactivates it in place.
            if (remainingLifetime <= 0.0f)
            {
                projectile = projectile with
                {
                    IsActive = false,
                    RemainingLifetimeSeconds = 0.0f
                };
                continue;
            }

            var newPosition = projectile.Position + projectile.Velocity * stepSeconds;
            projectile = projectile with
            {
                Position = newPosition,
                RemainingLifetimeSeconds = remainingLifetime
            };
        }
    }

    /// <summary>
    /// Deactivates a projectile at the specified index.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public void Deactivate(int index)
    {
        // Out-of-range indices are ignored without an error, so stale indices are harmless.
        if (index >= 0 && index < _pool.Length)
        {
            _pool[index] = _pool[index] with { IsActive = false };
        }
    }

    /// <summary>
    /// Clears all projectiles in the pool back to default state.
    /// </summary>
    public void Clear()
    {
        for (var i = 0; i < _pool.Length; i++)
        {
            // Resetting to default also clears IsActive, so every slot becomes free.
            _pool[i] = default;
            _firstStepSeconds[i] = 0.0f;
        }

        // Resetting the cursor makes spawning after a clear start from slot 0 again.
        _nextSpawnIndex = 0;
    }

    /// <summary>
    /// Finds the next inactive slot, or recycles the slot at the spawn cursor when all are active.
    /// </summary>
    private int FindAvailableSlot()
    {
        for (var offset = 0; offset < _pool.Length; offset++)
        {
            var index = (_nextSpawnIndex + offset) % _pool.Length;
            if (!_pool[index].IsActive)
            {
                _nextSpawnIndex = (index + 1) % _pool.Length;
                return index;
            }
        }

        var recycledIndex = _nextSpawnIndex;
        _nextSpawnIndex = (_nextSpawnIndex + 1) % _pool.Length;
        return recycledIndex;
    }
}
