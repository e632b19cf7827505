/*
 * Declares siege ordnance kinds and planetary war outcomes; the outcome's zero default is
 * ContestedSiege, not a victory.
 */
using BeltaZa.PeldaTor.Core.Config;
using BeltaZa.PeldaTor.Core.Warfare.Balancing;

namespace BeltaZa.PeldaTor.Core.Warfare.Siege;

public enum SiegeOrdnanceKind
{
	GroundSiegeArtillery = 0,
	AerialCarpetBomb = 1,
	OrbitalKineticLance = 2
}

public enum PlanetaryWarOutcome
{
	ContestedSiege = 0,
	DirectorateVictory = 1,
	SyndicateVictory = 2
}
