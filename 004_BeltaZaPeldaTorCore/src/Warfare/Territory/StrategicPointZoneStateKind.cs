/*
 * Lists strategic point zone states, from the zero default ControlledPeace through the siege
 * states to Defended.
 */
using BeltaZa.PeldaTor.Core.World;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.Warfare.Territory;

public enum StrategicPointZoneStateKind
{
	ControlledPeace = 0,
	SiegeWarning = 1,
	ActiveSiege = 2,
	OwnershipTransfer = 3,
	Defended = 4
}
