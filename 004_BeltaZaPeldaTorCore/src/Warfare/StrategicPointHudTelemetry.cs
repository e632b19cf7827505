/*
 * Read-only snapshot of a strategic point for the HUD: battle state, controlling faction, shield
 * and hull as ratios, seconds left, emitter counts and a status text.
 */
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare;

public readonly record struct StrategicPointHudTelemetry(
    bool IsActive,
    StrategicPointStateKind State,
    ZoneFaction ControllingFaction,
    float ShieldRatio,
    float HullRatio,
    int RemainingSeconds,
    int ActiveEmitters,
    int TotalEmitters,
    string StatusMessage
)
{
    /// <summary>
    /// Shown when no battle runs: Dormant, Neutral, all ratios and counts zero and an empty
    /// message, except that TotalEmitters stays 4 rather than 0.
    /// </summary>
    public static readonly StrategicPointHudTelemetry Inactive = new(
        IsActive: false,
        State: StrategicPointStateKind.Dormant,
        ControllingFaction: ZoneFaction.Neutral,
        ShieldRatio: 0f,
        HullRatio: 0f,
        RemainingSeconds: 0,
        ActiveEmitters: 0,
        TotalEmitters: 4,
        StatusMessage: string.Empty
    );
}
