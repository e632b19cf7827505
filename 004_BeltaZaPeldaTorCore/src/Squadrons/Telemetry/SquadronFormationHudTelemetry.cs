using BeltaZa.PeldaTor.Core.Formations;

namespace BeltaZa.PeldaTor.Core.Squadrons.Telemetry;

/// <summary>
/// Read-only formation snapshot for the entity-agnostic HUD orchestration layer.
/// </summary>
public readonly record struct SquadronFormationHudTelemetry(
    string SquadronName,
    string SquadronTag,
    FormationKind ActiveFormation,
    float CoherenceRatio,
    FormationBuffModifiers Buffs,
    int WingmanCount,
    int InFormationCount)
{
    /// <summary>Default zero-state returned to entity-agnostic HUD consumers before wiring.</summary>
    public static readonly SquadronFormationHudTelemetry Solo = new(
        SquadronName: string.Empty,
        SquadronTag: string.Empty,
        ActiveFormation: FormationKind.None,
        CoherenceRatio: 0f,
        Buffs: FormationBuffModifiers.Neutral,
        WingmanCount: 0,
        InFormationCount: 0);

    /// <summary>True when at least one formation aura is currently active.</summary>
    public bool HasActiveBuffs => ActiveFormation != FormationKind.None && CoherenceRatio >= 0.5f;
}
