using BeltaZa.PeldaTor.Core.Collisions;
using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Explosion event describing a successful micromissile detonation.
/// </summary>
/// <param name="ShellId">ID of the detonated shell.</param>
/// <param name="CasterEntityId">Entity ID of the firing player.</param>
/// <param name="DetonationPosition">Exact coordinates where the explosion occurred (epicenter).</param>
/// <param name="BlastRadiusMeters">Lethal blast radius.</param>
/// <param name="MaxDamage">Maximum base damage at epicenter.</param>
/// <param name="WasPrematureObstacleDetonation">True if detonation occurred prematurely due to a static obstacle collision.</param>
public readonly record struct AoeDetonationEvent(
    uint ShellId,
    uint CasterEntityId,
    Vector3 DetonationPosition,
    float BlastRadiusMeters,
    float MaxDamage,
    bool WasPrematureObstacleDetonation
);

/// <summary>
/// Pure deterministic Area-of-Effect (AoE) Micromissile Ordnance simulator.
/// Simulates micromissiles flying toward target coordinates, continuous collision sweeps,
/// and proximity target fusing.
/// 
/// Architectural alignment:
/// - GC Zero: Maintains fixed-capacity pool inside a pre-allocated readonly array.
/// </summary>
public sealed class AoeOrdnanceSimulator
{
    private const int DefaultCapacity = 32;

    private readonly AoeOrdnanceShell[] _shells;
    private int _nextSpawnIndex;
    private uint _nextShellId = 1u;

    public AoeOrdnanceSimulator(int capacity = DefaultCapacity)
    {
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(capacity, 0);
        _shells = new AoeOrdnanceShell[capacity];
    }

    /// <summary>
    /// Read-only view of the shell pool.
    /// </summary>
    public ReadOnlySpan<AoeOrdnanceShell> Shells => _shells.AsSpan();

    /// <summary>
    /// Spawns a fresh micromissile ordnance targeting an exact coordinate.
    /// </summary>
    /// <param name="origin">World spawn location (ship position).</param>
    /// <param name="targetPosition">Target coordinates selected by cursor ring.</param>
    /// <param name="casterEntityId">Entity ID of the firing pilot.</param>
    /// <param name="flightSpeed">Flight speed in meters per second (e.g. 240 m/s).</param>
    /// <param name="blastRadius">Blast radius in meters (e.g. 40 m).</param>
    /// <param name="maxDamage">Peak structural damage (e.g. 650).</param>
    /// <param name="ordnanceRadius">Projectile collision hitbox radius.</param>
    /// <param name="lifetimeSeconds">Flight lifetime timeout in seconds (e.g. 8.0 s).</param>
    /// <returns>Returns the allocated ShellId of the new micromissile.</returns>
    public uint Spawn(
        Vector3 origin,
        Vector3 targetPosition,
        uint casterEntityId,
        float flightSpeed = 240.0f,
        float blastRadius = 40.0f,
        float maxDamage = 650.0f,
        float ordnanceRadius = 1.2f,
        float lifetimeSeconds = 8.0f)
    {
        Vector3 diff = targetPosition - origin;
        // Under about 0.03 m between origin and target the direction would be unstable, so the
        // shell flies along +Z instead; the fuse below then fires at once on the target.
        Vector3 direction = diff.LengthSquared() > 1e-3f ? Vector3.Normalize(diff) : Vector3.UnitZ;
        Vector3 velocity = direction * flightSpeed;

        // Ids start at 1 and grow by one per spawn; after 2^32 spawns the counter wraps and ids
        // repeat.
        uint shellId = _nextShellId++;
        // When every slot is active this returns a live slot, and the new shell overwrites it
        // without any detonation event.
        int slot = FindAvailableSlot();

        _shells[slot] = new AoeOrdnanceShell(
            ShellId: shellId,
            CasterEntityId: casterEntityId,
            Position: origin,
            Velocity: velocity,
            DesignatedTarget: targetPosition,
            BlastRadiusMeters: blastRadius,
            MaxDamage: maxDamage,
            OrdnanceCollisionRadius: ordnanceRadius,
            RemainingLifetimeSeconds: lifetimeSeconds,
            IsActive: true
        );

        return shellId;
    }

    /// <summary>
    /// Advances all active micromissiles by one server tick.
    /// Performs continuous static collision sweeps, lifetime expiry, and proximity fuse checks.
    /// </summary>
    /// <param name="dt">Time step in seconds (e.g. 0.0166667f).</param>
    /// <param name="sensor">Static obstacle sensor for collision sweep queries.</param>
    /// <param name="detonationCount">Out parameter reporting number of detonations computed in this tick.</param>
    /// <param name="detonations">Output span where detonation events are recorded.</param>
    public void StepTick(float dt, IObstacleCollisionSensor sensor, out int detonationCount, Span<AoeDetonationEvent> detonations)
    {
        ArgumentNullException.ThrowIfNull(sensor);
        detonationCount = 0;

        // Shells are visited in slot order, so events in the output span follow slot order, not
        // spawn order.
        for (int i = 0; i < _shells.Length; i++)
        {
            ref AoeOrdnanceShell shell = ref _shells[i];
            if (!shell.IsActive)
            {
                continue;
            }

            // Step lifetime timer
            float nextLifetime = shell.RemainingLifetimeSeconds - dt;
            // A shell whose remaining lifetime drops to zero or below bursts where it stands and
            // does not move on this tick.
            if (nextLifetime <= 0.0f)
            {
                RecordDetonation(ref shell, shell.Position, wasObstacle: false, ref detonationCount, detonations);
                continue;
            }

            // Compute next working position under simple ballistic integration
            Vector3 nextPos = shell.Position + (shell.Velocity * dt);

            // Continuous static collision sweep
            ObstacleCollisionContact contact = sensor.SweepSphere(shell.Position, nextPos, shell.OrdnanceCollisionRadius);
            // The sweep comes before the fuse check, so an obstacle between the shell and its
            // target always wins and reports a premature detonation.
            if (contact.HasImpact)
            {
                RecordDetonation(ref shell, contact.ContactPoint, wasObstacle: true, ref detonationCount, detonations);
                continue;
            }

            // Proximity target fuse check
            float distSqToTarget = (nextPos - shell.DesignatedTarget).LengthSquared();
            // Fuse radius squared is one tick of travel squared plus hitbox radius squared.
            // Example: 240 m/s at dt 1/60 gives 4 m, with radius 1.2 m giving 16 + 1.44 = 17.44,
            // about 4.18 m.
            float fuseRadiusSq = (shell.Velocity.Length() * dt) * (shell.Velocity.Length() * dt) + 
                                 shell.OrdnanceCollisionRadius * shell.OrdnanceCollisionRadius;

            // The fuse tests the next position, so a shell bursts a tick before reaching the
            // point, and the blast is placed on the target rather than on the shell.
            if (distSqToTarget <= fuseRadiusSq)
            {
                // Intercepted target area; detonate directly at target cursor coordinates
                RecordDetonation(ref shell, shell.DesignatedTarget, wasObstacle: false, ref detonationCount, detonations);
                continue;
            }

            // Valid projectile advance
            shell = shell with
            {
                Position = nextPos,
                RemainingLifetimeSeconds = nextLifetime
            };
        }
    }

    /// <summary>
    /// Computes area-of-effect damage decay at distance d from epicenter using a linear decay formula.
    /// Damage formula: D(d) = MaxDamage * clamp(1.0 - (d / blastRadius), 0.25, 1.0)
    /// Clamped floor of 0.25 ensures targets caught within the outer blast perimeter receive at least a quarter of the peak damage.
    /// </summary>
    /// <param name="maxDamage">Max epicenter damage.</param>
    /// <param name="blastRadius">Lethal radius in meters.</param>
    /// <param name="distanceMeters">Distance between micromissile epicenter and targeted player ship.</param>
    /// <returns>The applied damage, rounded to nearest whole unit.</returns>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static float CalculateRadialDamage(float maxDamage, float blastRadius, float distanceMeters)
    {
        // At or past the radius damage is zero; inside it the 0.25 floor makes a sharp step from a
        // quarter of max damage to nothing at the edge.
        if (distanceMeters >= blastRadius)
        {
            return 0.0f;
        }

        float ratio = 1.0f - (distanceMeters / blastRadius);
        // Example: 650 max, radius 40, distance 35 gives ratio 0.125, clamped to 0.25, for 162.5,
        // which rounds to 162 under banker's rounding.
        float fraction = Math.Clamp(ratio, 0.25f, 1.0f);
        return MathF.Round(maxDamage * fraction);
    }

    private static void RecordDetonation(
        ref AoeOrdnanceShell shell,
        Vector3 position,
        bool wasObstacle,
        ref int detonationCount,
        Span<AoeDetonationEvent> detonations)
    {
        // When the span is full the event is dropped but the shell is still deactivated, so the
        // caller must size the span to capacity to see every burst.
        if (detonationCount < detonations.Length)
        {
            detonations[detonationCount++] = new AoeDetonationEvent(
                shell.ShellId,
                shell.CasterEntityId,
                position,
                shell.BlastRadiusMeters,
                shell.MaxDamage,
                wasObstacle
            );
        }

        shell = shell with { IsActive = false };
    }

    private int FindAvailableSlot()
    {
        for (int i = 0; i < _shells.Length; i++)
        {
            // The search starts at the slot after the last spawn, so freed slots are reused
            // round-robin rather than always from index 0.
            int index = (_nextSpawnIndex + i) % _shells.Length;
            if (!_shells[index].IsActive)
            {
                _nextSpawnIndex = (index + 1) % _shells.Length;
                return index;
            }
        }

        // Fallback for a full pool: the slot at the cursor is reused and the cursor moves on, so
        // repeated overflow spawns evict slots in rotation.
        int fallback = _nextSpawnIndex;
        _nextSpawnIndex = (_nextSpawnIndex + 1) % _shells.Length;
        return fallback;
    }

    /// <summary>
    /// Clears all active flight shells and resets pool to idle state.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < _shells.Length; i++)
        {
            // Only the active flag is cleared; shell ids keep counting so ids stay unique across
            // clears.
            _shells[i] = _shells[i] with { IsActive = false };
        }

        _nextSpawnIndex = 0;
    }
}
