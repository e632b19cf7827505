/*
 * Simulates one mothership's combat state: phase, a shared shield pool, hull and up to 12
 * subsystems. Initialize must run before anything else. Each damage entry point rejects hits
 * during meltdown or destruction and friendly hits. An accepted hit changes shield, hull or
 * subsystem health, then asks MothershipPhaseResolver for the next phase. StepTick either counts
 * the meltdown down to destruction or regenerates the shield. Position is only changed from
 * outside through SetWorldTransform.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.CapitalShips;

public sealed class MothershipSimulator
{
    private const int MaxSubsystems = 12;
    private const float DeltaTimeSec = 0.016666668f;
    /// <summary>
    /// 180 ticks, which is three seconds at the 60 Hz tick length.
    /// </summary>
    private const uint MeltdownDurationTicks = 60u * 3u;

    private readonly MothershipSubsystemState[] _subsystems = new MothershipSubsystemState[MaxSubsystems];

    private MothershipConfig _config;
    private MothershipPhaseKind _phase;
    private Vector3 _worldPosition;
    private Quaternion _worldOrientation;
    private float _currentShield;
    private float _currentHull;
    private int _subsystemCount;
    private uint _meltdownTicks;

    public MothershipPhaseKind Phase => _phase;
    public float CurrentShield => _currentShield;
    public float CurrentHull => _currentHull;
    public int SubsystemCount => _subsystemCount;
    /// <summary>
    /// Exposes only the populated subsystems, never unused array slots.
    /// </summary>
    public ReadOnlySpan<MothershipSubsystemState> Subsystems => _subsystems.AsSpan(0, _subsystemCount);
    public Vector3 WorldPosition => _worldPosition;
    public Quaternion WorldOrientation => _worldOrientation;

    public void SetWorldTransform(Vector3 position, Quaternion orientation)
    {
        _worldPosition = position;
        _worldOrientation = orientation;
    }

    public void Initialize(
        in MothershipConfig config,
        Vector3 worldPosition,
        Quaternion worldOrientation)
    {
        _config = config;
        _worldPosition = worldPosition;
        _worldOrientation = worldOrientation;
        _phase = MothershipPhaseKind.OuterShieldActive;
        // Each Initialize starts a fresh fight in OuterShieldActive with full shield and hull and
        // a cleared meltdown counter.
        _currentShield = config.MaxShieldPoints;
        _currentHull = config.MaxHullPoints;
        _meltdownTicks = 0u;

        ReadOnlySpan<MothershipSubsystemState> configs = config.SubsystemConfigs.Span;
        // Configs beyond the twelfth are dropped. The value-type states are copied into the
        // internal array, so damage never alters the config's own data.
        _subsystemCount = Math.Min(configs.Length, MaxSubsystems);
        for (int i = 0; i < _subsystemCount; i++)
        {
            _subsystems[i] = configs[i];
        }
    }

    public void StepTick()
    {
        if (_phase == MothershipPhaseKind.Destroyed)
        {
            return;
        }

        // While in meltdown, the shield does not regenerate. The phase becomes Destroyed on the
        // 180th meltdown tick.
        if (_phase == MothershipPhaseKind.CriticalMeltdown)
        {
            _meltdownTicks++;
            if (_meltdownTicks >= MeltdownDurationTicks)
            {
                _phase = MothershipPhaseKind.Destroyed;
            }
            return;
        }

        StepShieldRegeneration();
    }

    public bool ApplyDamageToSubsystem(
        uint subsystemId,
        float rawDamage,
        ZoneFaction attackingFaction)
    {
        if (_phase is MothershipPhaseKind.CriticalMeltdown or MothershipPhaseKind.Destroyed)
        {
            return false;
        }

        if (attackingFaction == _config.Faction || rawDamage <= 0.0f)
        {
            return false;
        }

        int index = FindSubsystemIndex(subsystemId);
        if (index < 0)
        {
            return false;
        }

        ref MothershipSubsystemState subsystem = ref _subsystems[index];
        // Already-destroyed subsystems, and those the resolver marks invulnerable for the current
        // phase, kind and shield level, reject the hit.
        if (subsystem.IsDestroyed || MothershipPhaseResolver.IsSubsystemInvulnerable(_phase, subsystem.Kind, _currentShield))
        {
            return false;
        }

        float mitigated = MothershipPhaseResolver.CalculateMitigatedDamage(
            rawDamage,
            subsystem.DefenseRating);

        // In phase 1, a hit on a shield dome drains the shared shield pool first. For example,
        // with 500 shield and 800 mitigated damage, the shield drops to 0 and the dome takes 300.
        if (_phase == MothershipPhaseKind.OuterShieldActive
            && subsystem.Kind == MothershipSubsystemKind.ShieldGeneratorDome
            && _currentShield > 0.0f)
        {
            float shieldAbsorb = Math.Min(_currentShield, mitigated);
            _currentShield -= shieldAbsorb;
            mitigated -= shieldAbsorb;
        }

        subsystem = subsystem.WithHealth(subsystem.CurrentHealth - mitigated);

        // Destroying a dome zeroes the shield pool at once, even if shield points remained.
        if (subsystem.Kind == MothershipSubsystemKind.ShieldGeneratorDome && subsystem.IsDestroyed)
        {
            _currentShield = 0.0f;
        }

        // The phase is re-evaluated after every accepted hit, so one hit can move the fight into
        // its next phase.
        EvaluatePhaseProgression();
        return true;
    }

    public bool ApplyDamageToHull(
        float rawDamage,
        ZoneFaction attackingFaction)
    {
        if (_phase is MothershipPhaseKind.CriticalMeltdown or MothershipPhaseKind.Destroyed)
        {
            return false;
        }

        if (attackingFaction == _config.Faction || rawDamage <= 0.0f)
        {
            return false;
        }

        // The shield soaks hull damage first, and any overflow reaches the hull, floored at zero.
        // For example, 100 shield and 250 damage leave 0 shield and take 150 from the hull.
        if (_currentShield > 0.0f)
        {
            float shieldAbsorb = Math.Min(_currentShield, rawDamage);
            _currentShield -= shieldAbsorb;
            float hullDamage = rawDamage - shieldAbsorb;
            if (hullDamage > 0.0f)
                _currentHull = Math.Max(0.0f, _currentHull - hullDamage);
        }
        else
        {
            _currentHull = Math.Max(0.0f, _currentHull - rawDamage);
        }

        EvaluatePhaseProgression();
        return true;
    }

    public bool EvaluatePointDefense(
        Vector3 targetWorldPosition,
        out float damageInflicted)
    {
        damageInflicted = 0.0f;

        if (_phase is MothershipPhaseKind.CriticalMeltdown or MothershipPhaseKind.Destroyed)
        {
            return false;
        }

        float distance = Vector3.Distance(_worldPosition, targetWorldPosition);
        if (distance > _config.PointDefenseRangeMeters)
        {
            return false;
        }

        int activeFlakCount = MothershipPhaseResolver.CountActive(
            Subsystems,
            MothershipSubsystemKind.PointDefenseFlakBattery);

        if (activeFlakCount == 0)
        {
            return false;
        }

        // Per-tick damage scales with the number of living flak batteries. For example, 3
        // batteries at 120 per second deal 3 × 2 = 6 per tick.
        damageInflicted = activeFlakCount * (_config.PointDefenseDamagePerSec * DeltaTimeSec);
        return true;
    }

    public MothershipHudTelemetry GetHudTelemetry() => MothershipPhaseResolver.BuildTelemetry(
            in _config,
            _phase,
            _currentShield,
            _currentHull,
            Subsystems);

    /// <summary>
    /// Regenerates rate/60 per tick, capped at MaxShieldPoints, but only while the shield is below
    /// max and at least one shield dome survives.
    /// </summary>
    private void StepShieldRegeneration()
    {
        if (_currentShield >= _config.MaxShieldPoints)
        {
            return;
        }

        bool hasActiveDome = MothershipPhaseResolver.CountActive(
            Subsystems,
            MothershipSubsystemKind.ShieldGeneratorDome) > 0;

        if (!hasActiveDome)
        {
            return;
        }

        float recharge = _config.ShieldRechargeRatePerSec * DeltaTimeSec;
        _currentShield = Math.Clamp(_currentShield + recharge, 0.0f, _config.MaxShieldPoints);
    }

    private void EvaluatePhaseProgression()
    {
        MothershipPhaseKind nextPhase = MothershipPhaseResolver.EvaluateNextPhase(
            _phase,
            _currentShield,
            Subsystems);

        if (nextPhase == _phase)
        {
            return;
        }

        _phase = nextPhase;
        // Entering meltdown forces the hull to zero, whatever hull remained.
        if (_phase == MothershipPhaseKind.CriticalMeltdown)
        {
            _currentHull = 0.0f;
        }
    }

    /// <summary>
    /// Linear search over the populated subsystems. A duplicate id resolves to its first
    /// occurrence, and an unknown id returns -1.
    /// </summary>
    private int FindSubsystemIndex(uint id)
    {
        for (int i = 0; i < _subsystemCount; i++)
        {
            if (_subsystems[i].SubsystemId == id)
            {
                return i;
            }
        }

        return -1;
    }
}
