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
}
