/*
 * Runs one support tether, a link from a source ship that drains its energy each tick to repair a
 * target's shield and hull. The only state is the target id and an active flag. StepTether does
 * nothing until TryConnectTether succeeds, and it changes the caller's target vitals and source
 * energy through ref. Connecting needs 300 m or less, but the link breaks only beyond 350 m, so a
 * tether made at up to 300 m can stretch 50 m further. It is also cut when source energy runs out
 * or the target dies.
 */
using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Compact POD status layout representing physical support tether progress.
/// </summary>
public readonly record struct TetherStepResult(
    bool IsActive,
    uint TargetEntityId,
    float DistanceMeters,
    float ShieldRepaired,
    float HullRepaired,
    float EnergyConsumed,
    bool WasSevered);

/// <summary>
/// Support tether coordinator tracking distance limits,
/// energy drain, and target hull/shield repair restoration over server ticks.
/// </summary>
public sealed class SupportTetherCoordinator
{
    public const float MaxConnectRangeMeters = 300f;
    public const float BreakDistanceMeters = 350f;
    public const float DefaultShieldRepairRatePerSec = 150f;
    public const float DefaultHullRepairRatePerSec = 50f;
    public const float DefaultEnergyDrainRatePerSec = 18f;

    private uint _targetEntityId;
    private bool _isTetherActive;

    public SupportTetherCoordinator()
    {
        Reset();
    }

    public bool IsTetherActive => _isTetherActive;

    public uint TargetEntityId => _targetEntityId;

    public bool TryConnectTether(uint targetEntityId, Vector3 sourcePosition, Vector3 targetPosition)
    {
        // Id 0 is the "no target" value DisconnectTether stores, so it is refused; connecting
        // while active simply replaces the current target.
        if (targetEntityId == 0)
        {
            return false;
        }

        float dist = Vector3.Distance(sourcePosition, targetPosition);
        if (dist > MaxConnectRangeMeters)
        {
            return false;
        }

        _targetEntityId = targetEntityId;
        _isTetherActive = true;
        return true;
    }

    public void DisconnectTether()
    {
        _isTetherActive = false;
        _targetEntityId = 0;
    }

    public TetherStepResult StepTether(
        Vector3 sourcePosition,
        Vector3 targetPosition,
        ref FrameVitalsState targetVitals,
        ref float sourceEnergy,
        float fixedDeltaTimeSeconds)
    {
        if (!_isTetherActive)
        {
            // An inactive tether returns a zeroed result with WasSevered false, so only a live
            // link breaking reports severing.
            return new TetherStepResult(false, 0, 0f, 0f, 0f, 0f, false);
        }

        float dist = Vector3.Distance(sourcePosition, targetPosition);
        bool isBroken = dist > BreakDistanceMeters || sourceEnergy <= 0.001f;

        if (isBroken || !targetVitals.IsAlive)
        {
            // The id is captured first because DisconnectTether clears it to 0.
            uint severedTargetId = _targetEntityId;
            DisconnectTether();
            return new TetherStepResult(false, severedTargetId, dist, 0f, 0f, 0f, true);
        }

        // Calculate requested energy based on support drain rate and dt
        float energyRequested = DefaultEnergyDrainRatePerSec * fixedDeltaTimeSeconds;
        // At dt 1/60 the request is 0.3 energy; with only 0.15 left, 0.15 is consumed and
        // repairScale becomes 0.5, halving this tick's repair.
        float energyConsumed = MathF.Min(sourceEnergy, energyRequested);

        // Calculate repair scaling factor based on actual distributed energy
        float repairScale = energyRequested > 0.0001f ? (energyConsumed / energyRequested) : 1.0f;

        sourceEnergy = MathF.Max(0f, sourceEnergy - energyConsumed);

        // At full scale and dt 1/60 this yields 2.5 shield and about 0.83 hull per tick.
        float shieldRepairAmount = DefaultShieldRepairRatePerSec * fixedDeltaTimeSeconds * repairScale;
        float hullRepairAmount = DefaultHullRepairRatePerSec * fixedDeltaTimeSeconds * repairScale;

        float prevShield = targetVitals.ShieldPoints;
        float prevHull = targetVitals.HullIntegrity;

        float newShield = MathF.Min(targetVitals.MaxShieldPoints, targetVitals.ShieldPoints + shieldRepairAmount);
        float newHull = MathF.Min(targetVitals.MaxHullIntegrity, targetVitals.HullIntegrity + hullRepairAmount);

        // Reported amounts are actual gains after clamping to the maximums, so a full target
        // reports 0 while energy is still drained.
        float shieldRepaired = newShield - prevShield;
        float hullRepaired = newHull - prevHull;

        targetVitals = targetVitals with { ShieldPoints = newShield, HullIntegrity = newHull };

        return new TetherStepResult(
            true,
            _targetEntityId,
            dist,
            shieldRepaired,
            hullRepaired,
            energyConsumed,
            false);
    }

    public void Reset()
    {
        _isTetherActive = false;
        _targetEntityId = 0;
    }
}
