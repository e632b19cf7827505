/*
 * Lists the squadron callout kinds, with None as the zero default meaning no callout.
 */
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Squadrons.Comms;

public enum SquadronCalloutKind
{
	None = 0,
	FormUp = 1,
	BreakFormation = 2,
	FocusTarget = 3,
	NeedAssistance = 4,
	ReturnToBase = 5,
	EngageEnemies = 6
}
