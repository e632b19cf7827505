/*
 * Lists five formation geometries, with DeltaWedge as the zero default.
 */
namespace BeltaZa.PeldaTor.Core.Squadrons;

public enum TacticalFormationGeometry
{
	DeltaWedge = 0,
	EchelonRight = 1,
	WallAbreast = 2,
	DiamondBox = 3,
	SpearheadColumn = 4
}
