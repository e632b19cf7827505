/*
 * Numbers the squadron roles from Cadet (0) up to Commander (3).
 */
using BeltaZa.PeldaTor.Core.Control;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Squadrons;

public enum SquadronRole
{
	Cadet = 0,
	FlightOfficer = 1,
	WingLeader = 2,
	Commander = 3
}
