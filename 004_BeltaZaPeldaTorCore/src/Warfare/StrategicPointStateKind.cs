/*
 * Lists strategic point states, from Dormant (0) to Defended (4).
 */
using BeltaZa.Framework.Math;
using System.Collections.Frozen;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Warfare;

public enum StrategicPointStateKind
{
	Dormant = 0,
	ShieldActive = 1,
	ShieldBreached = 2,
	Captured = 3,
	Defended = 4
}
