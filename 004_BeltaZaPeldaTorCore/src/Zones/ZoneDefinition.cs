using System;
using System.Diagnostics.CodeAnalysis;

namespace BeltaZa.PeldaTor.Core.Zones
{
    /// <summary>
    /// Composite structure aggregating zone airspace, factions, and linkages.
    /// Immutable record authored as pure POCO metadata.
    /// </summary>
    public sealed record ZoneDefinition(
        uint ZoneId,
        string ZoneName,
        AirspaceBounds Bounds,
        ZoneFaction FactionTerritory,
        ZoneBiome Biome,
        ReadOnlyMemory<WarpGateDefinition> WarpGates,
        string PvpCorporationName = "",
        int PrototypeOwnerIndex = -1)
    {
        /// <summary>
        /// Button-sized label: the first two words of ZoneName in capitals, e.g. "Citadel Spires"
        /// gives "CITADEL SPIRES" and "Sector 42 Frontier Reactor" gives "SECTOR 42".
        /// </summary>
        public string ShortTacticalLabel
        {
            get
            {
                string[] words = ZoneName.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                return string.Join(' ', words, 0, Math.Min(2, words.Length)).ToUpperInvariant();
            }
        }

        /// <summary>
        /// Finds the gate with the given id among this zone's gates; with duplicate GateIds the
        /// earliest entry wins.
        /// </summary>
        public bool TryGetWarpGate(uint gateId, out WarpGateDefinition gate)
        {
            var gates = WarpGates.Span;
            for (int i = 0; i < gates.Length; i++)
            {
                if (gates[i].GateId == gateId)
                {
                    gate = gates[i];
                    return true;
                }
            }

            gate = default;
            return false;
        }
    }

    /// <summary>
    /// Read-only registry mapping zone identifiers to immutable definitions.
    /// Pre-allocated layout to keep hot paths allocation-free.
    /// </summary>
    public sealed class ZoneRegistry
    {
        private readonly ZoneDefinition[] _zones;

        public ZoneRegistry(ZoneDefinition[] zones)
        {
            // A null array becomes an empty registry, so every lookup fails rather than throwing.
            _zones = zones ?? Array.Empty<ZoneDefinition>();
        }

        public int Count => _zones.Length;

        public bool TryGetZone(uint zoneId, [NotNullWhen(true)] out ZoneDefinition? zone)
        {
            // Linear scan with no index, so the cost grows with zone count; with duplicate ZoneIds
            // the earliest entry wins.
            for (int i = 0; i < _zones.Length; i++)
            {
                if (_zones[i].ZoneId == zoneId)
                {
                    zone = _zones[i];
                    return true;
                }
            }

            zone = null;
            return false;
        }

        public bool TryResolveWarpTransit(uint sourceZoneId, uint sourceGateId, [NotNullWhen(true)] out ZoneDefinition? targetZone, out WarpGateDefinition targetGate)
        {
            targetZone = null;
            targetGate = default;

            // Fails if the source zone or its gate is unknown; the outputs stay null and default.
            if (!TryGetZone(sourceZoneId, out var source) || !source.TryGetWarpGate(sourceGateId, out var sourceGate))
            {
                return false;
            }

            // A gate that links to an unregistered zone fails here and leaves targetGate at
            // default.
            if (!TryGetZone(sourceGate.TargetZoneId, out targetZone))
            {
                return false;
            }

            // Success needs both the target zone and its receiving gate; on failure targetZone may
            // still hold the zone that was found.
            return targetZone.TryGetWarpGate(sourceGate.TargetGateId, out targetGate);
        }
    }
}
