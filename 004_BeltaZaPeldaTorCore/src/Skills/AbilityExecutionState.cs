/*
 * Lists the ability execution states, with Ready as the zero default.
 */
using BeltaZa.PeldaTor.Core.Config;
using BeltaZa.PeldaTor.Core.World;

namespace BeltaZa.PeldaTor.Core.Skills;

public enum AbilityExecutionState
{
	Ready = 0,
	Channeling = 1,
	Active = 2,
	Cooldown = 3,
	Interrupted = 4
}
