/*
 * Lists the player lifecycle states: Active (the default), Destroyed and Respawning.
 */
namespace BeltaZa.PeldaTor.Core.Simulation;

public enum PlayerLifecycleKind
{
	Active = 0,
	Destroyed = 1,
	Respawning = 2
}
