/*
 * Declares the pattern and shape choices for a squadron insignia; Solid and Chevron are the zero
 * defaults.
 */
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Squadrons;

public enum InsigniaPatternKind
{
	Solid = 0,
	DualStripe = 1,
	DiagonalSplit = 2,
	Checkerboard = 3,
	RadialBurst = 4
}

public enum InsigniaShapeKind
{
	Chevron = 0,
	HexShield = 1,
	Wings = 2,
	Crosshair = 3,
	Falcon = 4,
	Star = 5,
	Skull = 6
}
