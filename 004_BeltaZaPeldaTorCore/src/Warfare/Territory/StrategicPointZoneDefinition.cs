using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Territory;

/// <summary>
/// Describes the immutable configuration properties of a Strategic Point / Outpost.
/// </summary>
/// <param name="OutpostId">Unique numeric identifier.</param>
/// <param name="OutpostName">Display name string.</param>
/// <param name="ZoneId">Associated spatial zone cell ID on the server.</param>
/// <param name="CorePosition">World space 3D position coordinate.</param>
/// <param name="MaxShield">Maximum shield points.</param>
/// <param name="MaxHull">Maximum structural hull points.</param>
/// <param name="InitialOwner">Initial controlling faction.</param>
/// <param name="PeaceDurationSeconds">Peacetime duration in seconds before siege warning.</param>
/// <param name="WarningDurationSeconds">Warning notice phase duration in seconds before active siege.</param>
/// <param name="SiegeDurationSeconds">Active siege encounter duration in seconds.</param>
public readonly record struct StrategicPointZoneDefinition(
    uint OutpostId,
    string OutpostName,
    uint ZoneId,
    Vector3 CorePosition,
    float MaxShield,
    float MaxHull,
    ZoneFaction InitialOwner,
    uint PeaceDurationSeconds = 7200,
    uint WarningDurationSeconds = 300,
    uint SiegeDurationSeconds = 1800);
