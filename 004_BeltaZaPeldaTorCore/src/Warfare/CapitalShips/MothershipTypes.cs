/*
 * Maps mothership phases to HUD status text and defines two immutable health records, one for
 * subsystems and one for relay pylons. Each record's WithHealth returns a copy with health clamped
 * to [0, MaxHealth] and IsDestroyed derived from the clamped value, so callers replace the stored
 * value with the result.
 */
using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Warfare.CapitalShips;

public static class MothershipStatusFormatter
{
    private const string Phase1Status = "PHASE 1: CAPITAL SHIELD BUBBLE ACTIVE";
    private const string Phase2Status = "PHASE 2: SHIELDS DOWN // TARGET RADIATORS & TURRETS";
    private const string Phase3Status = "PHASE 3: RADIATORS DESTROYED // CORE EXPOSED";
    private const string Phase4Status = "PHASE 4: CRITICAL MELTDOWN // CATASTROPHIC FAILURE";
    private const string DestroyedStatus = "CAPITAL WARSHIP DESTROYED // SECTOR SECURED";

    public static string FormatPhaseMessage(MothershipPhaseKind phase)
    {
        // Any phase value not listed below yields an empty string.
        return phase switch
        {
            MothershipPhaseKind.OuterShieldActive => Phase1Status,
            MothershipPhaseKind.SubsystemSiege => Phase2Status,
            MothershipPhaseKind.CoreVulnerable => Phase3Status,
            MothershipPhaseKind.CriticalMeltdown => Phase4Status,
            MothershipPhaseKind.Destroyed => DestroyedStatus,
            _ => string.Empty
        };
    }
}

public readonly record struct MothershipSubsystemState(
    uint SubsystemId,
    MothershipSubsystemKind Kind,
    Vector3 RelativeOffset,
    float CurrentHealth,
    float MaxHealth,
    float DefenseRating,
    bool IsDestroyed)
{
    /// <summary>
    /// The ratio is clamped to [0, 1] and is 0 when MaxHealth is not positive. For example,
    /// 250/1000 gives 0.25.
    /// </summary>
    public float HealthRatio => MaxHealth > 0.0f ? Math.Clamp(CurrentHealth / MaxHealth, 0.0f, 1.0f) : 0.0f;

    public MothershipSubsystemState WithHealth(float newHealth)
    {
        // A subsystem counts as destroyed at 0.001 health or less, so 0.0005 destroys it. A pylon,
        // by contrast, needs exactly 0 after clamping.
        float clamped = Math.Clamp(newHealth, 0.0f, MaxHealth);
        return this with
        {
            CurrentHealth = clamped,
            IsDestroyed = clamped <= 0.001f
        };
    }
}

public readonly record struct ShieldRelayPylonState(
    uint PylonId,
    Vector3 WorldPosition,
    float MaxHealth,
    float CurrentHealth,
    bool IsDestroyed)
{
    public ShieldRelayPylonState WithHealth(float health)
    {
        float clamped = Math.Clamp(health, 0.0f, MaxHealth);
        return this with
        {
            CurrentHealth = clamped,
            IsDestroyed = clamped <= 0.0f
        };
    }
}
