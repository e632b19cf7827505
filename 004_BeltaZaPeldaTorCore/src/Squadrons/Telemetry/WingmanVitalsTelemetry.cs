using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.Squadrons.Telemetry;

/// <summary>
/// Vitals snapshot for a single squadron wingman as observed by a given pilot's client.
/// Pure data — no logic — so HUD/UI layers can bind without depending on squadron internals.
/// </summary>
public readonly record struct WingmanVitalsTelemetry(
    uint PilotId,
    string Callsign,
    FrameRole Role,
    float ShieldRatio,
    float HullRatio,
    float DistanceMeters,
    uint TargetEntityId = 0u,
    bool IsInFormation = false,
    bool IsOnline = true);
