using System;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Territory;

/// <summary>
/// Data-oriented authoritative aggregate snapshot representing global strategic dominance metrics,
/// absolute zone counters, logistics attack percentages, and individual territory telemetry vectors.
/// </summary>
/// <param name="TotalDirectorateZones">Absolute count of zones controlled by the Directorate.</param>
/// <param name="TotalSyndicateZones">Absolute count of zones controlled by the Syndicate.</param>
/// <param name="TotalContestedZones">Absolute count of zones actively contested (clashing or attacking).</param>
/// <param name="GlobalFrontlinePressure">Authoritative combined ratio (0.0 to 1.0) of frontline assault intensity.</param>
/// <param name="GlobalConflictStatus">High-contrast summary text string of the present warfare state.</param>
/// <param name="Nodes">Immutable authoritative memory buffer of individual territory states.</param>
public readonly record struct GlobalConflictMapTelemetry(
    int TotalDirectorateZones,
    int TotalSyndicateZones,
    int TotalContestedZones,
    float GlobalFrontlinePressure,
    string GlobalConflictStatus,
    ReadOnlyMemory<TerritoryNodeState> Nodes)
{
    /// <summary>
    /// Zero-allocation uninitialized telemetry vectors model.
    /// </summary>
    public static readonly GlobalConflictMapTelemetry Empty = new(
        TotalDirectorateZones: 0,
        TotalSyndicateZones: 0,
        TotalContestedZones: 0,
        GlobalFrontlinePressure: 0f,
        GlobalConflictStatus: string.Empty,
        Nodes: ReadOnlyMemory<TerritoryNodeState>.Empty);
}
