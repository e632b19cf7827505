/*
 * Declares the mothership phase and subsystem kinds; Destroyed is the last phase, with value 4,
 * and CommandBridgeCore is the last subsystem.
 */
namespace BeltaZa.PeldaTor.Core.Warfare.CapitalShips;

public enum MothershipPhaseKind
{
	OuterShieldActive = 0,
	SubsystemSiege = 1,
	CoreVulnerable = 2,
	CriticalMeltdown = 3,
	Destroyed = 4
}

public enum MothershipSubsystemKind
{
	ShieldGeneratorDome = 0,
	CoolingRadiator = 1,
	PointDefenseFlakBattery = 2,
	HeavyBeamTurret = 3,
	EngineThrusterNacelle = 4,
	CommandBridgeCore = 5
}
