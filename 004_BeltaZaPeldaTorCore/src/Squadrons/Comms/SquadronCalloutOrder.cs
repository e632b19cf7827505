using BeltaZa.PeldaTor.Core.Formations;

namespace BeltaZa.PeldaTor.Core.Squadrons.Comms;

/// <summary>
/// Tactical callout broadcast, typically issued by the squadron leader (or a wingman in
/// distress) and consumed by the command-log/comms overlay.
/// </summary>
public readonly record struct SquadronCalloutOrder(
    ulong TimestampUtc,
    uint SenderPilotId,
    string SenderCallsign,
    SquadronCalloutKind Kind,
    uint TargetEntityId = 0u,
    FormationKind Formation = FormationKind.None)
{
    /// <summary>Pre-rendered banner text suitable for direct append to a command log buffer.</summary>
    public string BannerText { get; init; } = ComputeBanner(SenderCallsign, Kind, TargetEntityId, Formation);

    /// <summary>Returns the cached banner text without allocating.</summary>
    public string FormatOrderBanner() => BannerText;

    /// <summary>
    /// Runs once, in the initializer of the BannerText property. A `with` copy that changes Kind,
    /// SenderCallsign, TargetEntityId or Formation keeps the old banner unless BannerText is set
    /// again.
    /// </summary>
    private static string ComputeBanner(string callsign, SquadronCalloutKind kind, uint targetId, FormationKind formation)
    {
        // A default(SquadronCalloutOrder) has a null callsign, and this keeps it from breaking the
        // banner. It renders as "[]".
        var safeCallsign = callsign ?? string.Empty;
        // Any Kind not listed here yields an empty banner, never null.
        return kind switch
        {
            SquadronCalloutKind.FormUp         => $"[{safeCallsign}] ORDER: FORM UP ON LEADER // {formation.ToString().ToUpperInvariant()}",
            SquadronCalloutKind.BreakFormation => $"[{safeCallsign}] ORDER: BREAK FORMATION // EVASIVE SPREAD",
            SquadronCalloutKind.FocusTarget    => $"[{safeCallsign}] PRIORITY FIRE: TARGET [{targetId}]",
            SquadronCalloutKind.NeedAssistance => $"[{safeCallsign}] DISTRESS: ASSISTANCE REQUIRED // COVER MY SIX",
            SquadronCalloutKind.ReturnToBase   => $"[{safeCallsign}] ORDER: DISENGAGE // RETURN TO BASE",
            SquadronCalloutKind.EngageEnemies  => $"[{safeCallsign}] ORDER: WEAPONS FREE // ENGAGE AT WILL",
            _                                  => string.Empty,
        };
    }
}
