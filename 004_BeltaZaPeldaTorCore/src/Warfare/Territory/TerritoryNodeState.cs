using System;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Territory;

/// <summary>
/// Tracks the state of a single universe outpost zone within the dynamic macro-warfare matrix.
/// </summary>
public readonly record struct TerritoryNodeState(
    uint ZoneId,
    ZoneFaction ControllingFaction,
    OutpostControlState ControlState,
    float DirectorateInfluenceRatio,
    float SyndicateInfluenceRatio,
    int ActiveConvoys,
    int ActivePatrolFighters,
    bool IsFrontlineBorder)
{
    /// <summary>
    /// 1 when both ratios are equal, 0 when one side has everything. Example: 0.65/0.35 gives 0.70.
    /// </summary>
    public float FrontlinePressure => Math.Clamp(1.0f - Math.Abs(DirectorateInfluenceRatio - SyndicateInfluenceRatio), 0.0f, 1.0f);
}
