using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Represents a pure readonly record struct capturing threat assessment data
/// to instruct the client renderer to draw correct visual nameplate identity cues.
/// </summary>
public readonly record struct ThreatEvaluation(
    RgbaColor IdentityColor,
    RgbaColor LevelBracketColor,
    int LevelDifference,
    bool IsLethalThreat,
    string ThreatPrefix);
