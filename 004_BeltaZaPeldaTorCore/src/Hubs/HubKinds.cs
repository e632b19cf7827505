/*
 * Declares the hub enums for docking phases, concourse districts, modular piece categories and
 * particle themes; the last three are byte-backed.
 */
namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Undocked is the zero and default value.
/// </summary>
public enum DockingPhase
{
	Undocked = 0,
	TractorCapture = 1,
	LandingApproach = 2,
	Docked = 3,
	LaunchCatapult = 4
}

/// <summary>
/// Byte backing caps values at 255, and the eight districts use 0 to 7.
/// </summary>
public enum HubConcourseDistrictKind : byte
{
	DrydockLandingBay = 0,
	CommandDeckPromenade = 1,
	MerchantRow = 2,
	WarRoomRotunda = 3,
	FiringRangeGallery = 4,
	RefineryEnchantQuarter = 5,
	SquadronHall = 6,
	AirspaceObservationDeck = 7
}

public enum HubModularPieceCategory : byte
{
	FloorPlate = 0,
	BulkheadWall = 1,
	StructuralColumn = 2,
	BlastDoor = 3,
	CatwalkStair = 4,
	TerminalKiosk = 5,
	CargoContainer = 6,
	IndustrialPipe = 7,
	LightingFixture = 8,
	TurretTargetDummy = 9,
	Foundation = 10,
	Decorative = 11,
	BreakoutRoom = 12
}

public enum HubParticleThemeKind : byte
{
	CryoCoolantAndDust = 0,
	SmeltingEmbersAndSteam = 1,
	HolographicDataMotes = 2
}
