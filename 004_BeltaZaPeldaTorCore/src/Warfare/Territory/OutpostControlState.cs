/*
 * Lists outpost control states; Secured is zero, so a default outpost reads as secured.
 */
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.World;
using System.Collections.Frozen;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Warfare.Territory;

public enum OutpostControlState
{
	Secured = 0,
	Contested = 1,
	Vulnerable = 2
}
