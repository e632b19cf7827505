using System;

namespace BeltaZa.PeldaTor.Core.Warfare.CapitalShips;

public readonly record struct MothershipHudTelemetry(
    String ClassName,
    Zones.ZoneFaction Faction,
    MothershipPhaseKind Phase,
    Single ShieldRatio,
    Single HullRatio,
    Single BridgeCoreRatio,
    Int32 ActiveSubsystemsCount,
    Int32 TotalSubsystemsCount,
    Boolean IsPointDefenseActive,
    String StatusMessage
)
{
    /// <summary>
    /// Blank telemetry with zero ratios and counts, for when no mothership is present; its phase is
    /// only a placeholder.
    /// </summary>
    public static readonly MothershipHudTelemetry Inactive = new MothershipHudTelemetry(
        String.Empty, Zones.ZoneFaction.Neutral, MothershipPhaseKind.OuterShieldActive, 0f, 0f, 0f, 0, 0, false, String.Empty);
}

public static class MothershipPhaseResolver
{
    public static Boolean IsSubsystemInvulnerable(MothershipPhaseKind phase, MothershipSubsystemKind kind, Single currentShield)
    {
        // Inner core is ONLY attackable during CoreVulnerable phase.
        if (kind == MothershipSubsystemKind.CommandBridgeCore)
        {
            return phase != MothershipPhaseKind.CoreVulnerable;
        }

        // During OuterShieldActive, all external modules except the shield generator dome are shielded if shield pool > 0.
        if (phase == MothershipPhaseKind.OuterShieldActive)
        {
            // A tiny positive threshold rather than zero, so float leftovers from recharge or
            // damage do not keep modules shielded.
            return kind != MothershipSubsystemKind.ShieldGeneratorDome && currentShield > 0.001f;
        }

        // Any other phase leaves every non-core module open to damage.
        return false;
    }

    public static Single CalculateMitigatedDamage(Single rawDamage, Single defenseRating)
    {
        // Armor removes a quarter of its rating, and every hit deals at least 1, e.g. 100 raw
        // against 200 defense gives 50, and 40 against 200 gives 1.
        return Math.Max(1.0f, rawDamage - (defenseRating * 0.25f));
    }

    /// <summary>
    /// Counts the subsystems of the given kind that are not destroyed.
    /// </summary>
    public static Int32 CountActive(ReadOnlySpan<MothershipSubsystemState> subsystems, MothershipSubsystemKind kind)
    {
        Int32 count = 0;
        for (Int32 i = 0; i < subsystems.Length; i++)
        {
            if (subsystems[i].Kind == kind && !subsystems[i].IsDestroyed)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Moves the siege forward, never back: the shield falling to the same 0.001 threshold that
    /// shields the modules opens the subsystem siege, losing every cooling radiator exposes the
    /// core, and losing the bridge core starts the meltdown. Several steps can pass in one call.
    /// Meltdown and destruction are left to the simulator's countdown.
    /// </summary>
    public static MothershipPhaseKind EvaluateNextPhase(
        MothershipPhaseKind phase,
        Single currentShield,
        ReadOnlySpan<MothershipSubsystemState> subsystems)
    {
        if (phase == MothershipPhaseKind.OuterShieldActive && currentShield <= 0.001f)
        {
            phase = MothershipPhaseKind.SubsystemSiege;
        }

        if (phase == MothershipPhaseKind.SubsystemSiege
            && CountActive(subsystems, MothershipSubsystemKind.CoolingRadiator) == 0)
        {
            phase = MothershipPhaseKind.CoreVulnerable;
        }

        if (phase == MothershipPhaseKind.CoreVulnerable
            && CountActive(subsystems, MothershipSubsystemKind.CommandBridgeCore) == 0)
        {
            phase = MothershipPhaseKind.CriticalMeltdown;
        }

        return phase;
    }

    /// <summary>
    /// Builds the HUD card: pool ratios are clamped to 0..1 and read 0 for a zero maximum, the
    /// core ratio is that of the first bridge core (0 without one), and point defense counts as
    /// active while a flak battery stands and the ship is not melting down or destroyed.
    /// </summary>
    public static MothershipHudTelemetry BuildTelemetry(
        in MothershipConfig config,
        MothershipPhaseKind phase,
        Single currentShield,
        Single currentHull,
        ReadOnlySpan<MothershipSubsystemState> subsystems)
    {
        Single shieldRatio = config.MaxShieldPoints > 0.0f ? Math.Clamp(currentShield / config.MaxShieldPoints, 0.0f, 1.0f) : 0.0f;
        Single hullRatio = config.MaxHullPoints > 0.0f ? Math.Clamp(currentHull / config.MaxHullPoints, 0.0f, 1.0f) : 0.0f;

        Single bridgeCoreRatio = 0.0f;
        Boolean hasBridgeCore = false;
        Int32 activeCount = 0;
        for (Int32 i = 0; i < subsystems.Length; i++)
        {
            if (!subsystems[i].IsDestroyed)
            {
                activeCount++;
            }

            if (!hasBridgeCore && subsystems[i].Kind == MothershipSubsystemKind.CommandBridgeCore)
            {
                bridgeCoreRatio = subsystems[i].HealthRatio;
                hasBridgeCore = true;
            }
        }

        Boolean isPointDefenseActive = phase is not (MothershipPhaseKind.CriticalMeltdown or MothershipPhaseKind.Destroyed)
            && CountActive(subsystems, MothershipSubsystemKind.PointDefenseFlakBattery) > 0;

        return new MothershipHudTelemetry(
            ClassName: config.ClassName,
            Faction: config.Faction,
            Phase: phase,
            ShieldRatio: shieldRatio,
            HullRatio: hullRatio,
            BridgeCoreRatio: bridgeCoreRatio,
            ActiveSubsystemsCount: activeCount,
            TotalSubsystemsCount: subsystems.Length,
            IsPointDefenseActive: isPointDefenseActive,
            StatusMessage: MothershipStatusFormatter.FormatPhaseMessage(phase));
    }
}
