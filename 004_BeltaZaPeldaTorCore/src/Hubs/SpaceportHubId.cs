using System;

namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Unique identifier for a playable spaceport hub.
/// </summary>
public readonly record struct SpaceportHubId(uint Value) : IComparable<SpaceportHubId>
{
    /// <summary>AeroBase Apex Naval Station — BeltaZa Directorate Capital Carrier.</summary>
    public static readonly SpaceportHubId AeroBaseApex = new(10);

    /// <summary>Rustworks Foundry Frontier Outpost — Frontier Syndicate Fortified Base.</summary>
    public static readonly SpaceportHubId RustworksFoundry = new(20);

    /// <summary>Freeport Citadel Neutral Sanctuary — Neutral Trade Hub.</summary>
    public static readonly SpaceportHubId FreeportCitadel = new(30);

    /// <summary>
    /// Zero is used by no catalog hub, so lookups with this id return false.
    /// </summary>
    public static readonly SpaceportHubId None = new(0);

    /// <summary>
    /// Named counterparts to the cast operators below.
    /// </summary>
    public static SpaceportHubId FromUInt32(uint value) => new(value);
    public uint ToUInt32() => Value;

    public int CompareTo(SpaceportHubId other) => Value.CompareTo(other.Value);

    /// <summary>
    /// Formats as "Hub:10" for AeroBaseApex.
    /// </summary>
    public override string ToString() => $"Hub:{Value}";

    /// <summary>
    /// Explicit so that a plain uint is not silently taken as a hub id; the widening back to uint
    /// is implicit because it loses nothing.
    /// </summary>
    public static explicit operator SpaceportHubId(uint value) => new(value);
    public static implicit operator uint(SpaceportHubId id) => id.Value;

    /// <summary>
    /// Orders by raw value, agreeing with CompareTo.
    /// </summary>
    public static bool operator <(SpaceportHubId left, SpaceportHubId right) => left.Value < right.Value;
    public static bool operator <=(SpaceportHubId left, SpaceportHubId right) => left.Value <= right.Value;
    public static bool operator >(SpaceportHubId left, SpaceportHubId right) => left.Value > right.Value;
    public static bool operator >=(SpaceportHubId left, SpaceportHubId right) => left.Value >= right.Value;
}
