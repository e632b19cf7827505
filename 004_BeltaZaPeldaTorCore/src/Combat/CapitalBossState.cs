/*
 * Keeps a capital boss's pose and its sixteen subsystem parts in a fixed array, which the
 * constructor fills with a set layout of thrusters, shield, missile battery, flak turrets, vents
 * and reactor. Mobility multipliers, hull totals and the destruction bitmask are all recomputed
 * from the parts' current HP on each read, with nothing cached. Ray hits go through
 * TryHitSubsystem, which damages the nearest intact part via BossSubSystemPart.WithDamage.
 * ToPersistentState and ApplyPersistentState move only per-part HP in and out of a
 * PersistentBossState.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Persistence;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Represents the authoritative server state of a multi-subsystem mega-boss Capital Ship.
/// Tracks position, orientation and velocity, and derives mobility and vulnerability
/// from which subsystems have been destroyed.
/// </summary>
public sealed class CapitalBossState
{
    /// <summary>
    /// The array index of each part matches its PartId, and the index properties below rely on it:
    /// 0–1 thrusters, 2 shield, 3 missile battery, 4–11 flak, 12–14 vents, 15 reactor. With 16
    /// parts, every bit of the destruction mask fits in a ulong.
    /// </summary>
    public const int SubsystemCount = 16;
    public const float BaseCruiseSpeed = 40f;
    public const float BaseTurnRateRad = 0.20f;

    /// <summary>
    /// Parts are readonly record structs, so every change replaces a whole slot with a modified
    /// copy.
    /// </summary>
    private readonly BossSubSystemPart[] _parts = new BossSubSystemPart[SubsystemCount];

    public CapitalBossState(uint bossEntityId, Vector3 position, Quaternion orientation)
    {
        BossEntityId = bossEntityId;
        Position = position;
        Orientation = orientation;
        InitializeDefaultSubsystems();
    }

    public uint BossEntityId { get; }
    public Vector3 Position { get; set; }
    public Quaternion Orientation { get; set; }
    public Vector3 Velocity { get; set; }

    /// <summary>
    /// Gives callers a read-only view of the live array, so any slot replaced by a later hit or
    /// restore shows up through it.
    /// </summary>
    public ReadOnlySpan<BossSubSystemPart> SubSystems => _parts;

    /// <summary>
    /// True when both port and starboard main thrusters are destroyed.
    /// </summary>
    public bool AreBothThrustersDestroyed => _parts[0].IsDestroyed && _parts[1].IsDestroyed;

    /// <summary>
    /// True when the dorsal shield projector is destroyed.
    /// </summary>
    public bool IsShieldProjectorDestroyed => _parts[2].IsDestroyed;

    /// <summary>
    /// True when the ventral missile battery is destroyed.
    /// </summary>
    public bool IsMissileBatteryDestroyed => _parts[3].IsDestroyed;

    /// <summary>
    /// True when the central reactor core is destroyed.
    /// </summary>
    public bool IsReactorCoreDestroyed => _parts[15].IsDestroyed;

    /// <summary>
    /// Calculates the current speed multiplier based on intact thrusters.
    /// Both thrusters destroyed = 0.4f, single = 0.7f, both intact = 1.0f.
    /// </summary>
    public float EffectiveSpeedMultiplier
    {
        get
        {
            // The both-destroyed case is checked first; otherwise the single-thruster test would
            // also match it and return 0.7.
            if (AreBothThrustersDestroyed) return 0.4f;
            if (_parts[0].IsDestroyed || _parts[1].IsDestroyed) return 0.7f;
            return 1.0f;
        }
    }

    /// <summary>
    /// Calculates the current turn rate multiplier based on thruster health.
    /// </summary>
    public float EffectiveTurnRateMultiplier
    {
        get
        {
            // Losing one thruster leaves the turn rate unchanged; only losing both lowers it.
            return AreBothThrustersDestroyed ? 0.4f : 1.0f;
        }
    }

    public float TotalCurrentHull
    {
        get
        {
            float sum = 0f;
            for (int i = 0; i < SubsystemCount; i++) sum += _parts[i].CurrentHp;
            return sum;
        }
    }

    public float TotalMaxHull
    {
        get
        {
            float sum = 0f;
            for (int i = 0; i < SubsystemCount; i++) sum += _parts[i].MaxHp;
            return sum;
        }
    }

    /// <summary>
    /// Full health gives 1. The default max total is 112000, so losing only the reactor (25000)
    /// gives 87000 / 112000 ≈ 0.78.
    /// </summary>
    public float HullIntegrityRatio => TotalMaxHull > 0 ? TotalCurrentHull / TotalMaxHull : 0f;

    public ulong SubsystemDestructionBitmask
    {
        get
        {
            ulong mask = 0UL;
            for (int i = 0; i < SubsystemCount; i++)
            {
                // Bit i is set when part i has HP at or below zero; for example, with both
                // thrusters destroyed the mask is 3.
                if (_parts[i].IsDestroyed) mask |= (1UL << i);
            }
            return mask;
        }
    }

    /// <summary>
    /// Damages the closest intact subsystem part hit by a ray against its world-space bounds.
    /// </summary>
    public bool TryHitSubsystem(
        Vector3 rayOrigin,
        Vector3 rayDirection,
        float damage,
        out byte hitPartId,
        out bool wasDestroyed)
    {
        hitPartId = 0;
        wasDestroyed = false;
        // Hits are ranked by the ray parameter t. Destroyed parts are skipped, so a ray passes
        // through wreckage to an intact part behind it.
        float closestDistance = float.MaxValue;
        int closestIndex = -1;
        float t = 0f;

        for (int i = 0; i < SubsystemCount; i++)
        {
            if (_parts[i].IsDestroyed) continue;

            // Local boxes are moved into world space on each call from the current Position and
            // Orientation, so the hit geometry follows the boss as it moves.
            var worldBounds = _parts[i].LocalBounds.TransformBy(Position, Orientation);
            if (worldBounds.IntersectsRay(rayOrigin, rayDirection, out t))
            {
                // The strict comparison means that on a tie, the part with the lower index keeps
                // the hit.
                if (t < closestDistance)
                {
                    closestDistance = t;
                    closestIndex = i;
                }
            }
        }

        if (closestIndex < 0) return false;

        hitPartId = (byte)closestIndex;
        // A flak turret with defense 120 loses 30 points of damage: 50 damage removes 20 HP, and
        // 10 damage is raised to the minimum of 1. HP never drops below 0.
        _parts[closestIndex] = _parts[closestIndex].WithDamage(damage);
        // The part was intact before this hit, so true means this very hit destroyed it.
        wasDestroyed = _parts[closestIndex].IsDestroyed;
        return true;
    }

    /// <summary>
    /// Exports the current state as a persistent boss snapshot.
    /// </summary>
    public PersistentBossState ToPersistentState(int currentPhase, long lockoutTimestamp = 0L)
    {
        var hpArray = new float[SubsystemCount];
        // Only HP is copied out; the bitmask passed alongside is derived from the same HP values.
        for (int i = 0; i < SubsystemCount; i++) hpArray[i] = _parts[i].CurrentHp;

        return new PersistentBossState(
            BossEntityId,
            currentPhase,
            SubsystemDestructionBitmask,
            hpArray,
            lockoutTimestamp);
    }

    /// <summary>
    /// Restores boss state from persistent data payload.
    /// </summary>
    public void ApplyPersistentState(PersistentBossState state)
    {
        // A null state leaves all parts as they are.
        if (state is null) return;
        // A shorter HP list restores only the leading parts, and extra entries are ignored.
        // Negative values are clamped to 0; MaxHp, bounds and defense keep their defaults, and the
        // phase, bitmask and lockout fields are not read.
        for (int i = 0; i < SubsystemCount && i < state.SubsystemHp.Count; i++)
        {
            _parts[i] = _parts[i] with { CurrentHp = Math.Max(0f, state.SubsystemHp[i]) };
        }
    }

    private void InitializeDefaultSubsystems()
    {
        _parts[0] = new BossSubSystemPart(
            0,
            BossSubSystemType.PortMainThruster,
            new OrientedBoundingBox(new Vector3(-18f, 0f, 75f), new Vector3(6f, 6f, 12f), Quaternion.Identity),
            8000f, 8000f, 150f);

        _parts[1] = new BossSubSystemPart(
            1,
            BossSubSystemType.StarboardMainThruster,
            new OrientedBoundingBox(new Vector3(18f, 0f, 75f), new Vector3(6f, 6f, 12f), Quaternion.Identity),
            8000f, 8000f, 150f);

        _parts[2] = new BossSubSystemPart(
            2,
            BossSubSystemType.DorsalShieldProjector,
            new OrientedBoundingBox(new Vector3(0f, 15f, -10f), new Vector3(8f, 6f, 8f), Quaternion.Identity),
            12000f, 12000f, 200f);

        _parts[3] = new BossSubSystemPart(
            3,
            BossSubSystemType.VentralMissileBattery,
            new OrientedBoundingBox(new Vector3(0f, -12f, 10f), new Vector3(10f, 5f, 12f), Quaternion.Identity),
            9000f, 9000f, 180f);

        // Fills slots 4–11, between the missile battery and the vents.
        InitFlakTurrets();

        _parts[12] = new BossSubSystemPart(
            12,
            BossSubSystemType.ThermalExhaustVent1,
            new OrientedBoundingBox(new Vector3(-12f, 10f, 5f), new Vector3(5f, 3f, 5f), Quaternion.Identity),
            6000f, 6000f, 80f);

        _parts[13] = new BossSubSystemPart(
            13,
            BossSubSystemType.ThermalExhaustVent2,
            new OrientedBoundingBox(new Vector3(12f, 10f, 5f), new Vector3(5f, 3f, 5f), Quaternion.Identity),
            6000f, 6000f, 80f);

        _parts[14] = new BossSubSystemPart(
            14,
            BossSubSystemType.ThermalExhaustVent3,
            new OrientedBoundingBox(new Vector3(0f, 10f, 30f), new Vector3(6f, 3f, 6f), Quaternion.Identity),
            6000f, 6000f, 80f);

        _parts[15] = new BossSubSystemPart(
            15,
            BossSubSystemType.CentralReactorCore,
            new OrientedBoundingBox(new Vector3(0f, 0f, 0f), new Vector3(12f, 10f, 20f), Quaternion.Identity),
            25000f, 25000f, 250f);
    }

    private void InitFlakTurrets()
    {
        var positions = new Vector3[]
        {
            new Vector3(-22f, 5f, -40f),
            new Vector3(22f, 5f, -40f),
            new Vector3(-25f, 4f, -10f),
            new Vector3(25f, 4f, -10f),
            new Vector3(-25f, 4f, 20f),
            new Vector3(25f, 4f, 20f),
            new Vector3(-20f, 5f, 50f),
            new Vector3(20f, 5f, 50f)
        };

        // Turret i goes into slot 4+i at positions[i]; for example, i = 0 gives slot 4 at (-22, 5,
        // -40). The positions alternate between negative and positive x.
        for (int i = 0; i < 8; i++)
        {
            // Assumes BroadsideFlakTurret1 through BroadsideFlakTurret8 are consecutive enum values.
            var subType = (BossSubSystemType)((int)BossSubSystemType.BroadsideFlakTurret1 + i);
            _parts[4 + i] = new BossSubSystemPart(
                (byte)(4 + i),
                subType,
                new OrientedBoundingBox(positions[i], new Vector3(4f, 4f, 4f), Quaternion.Identity),
                4000f, 4000f, 120f);
        }
    }
}
