/*
 * Gives each frame skill an explicit value, grouped in blocks of ten: 1–5 IFrame, 11–15 AFrame,
 * 21–24 BFrame, 31–35 MFrame and 41–43 Universal.
 */
namespace BeltaZa.PeldaTor.Core.Skills;

/// <summary>
/// Identifiers of frame skills, grouped by frame type.
/// </summary>
public enum SkillId
{
    None = 0,
    IFrameFrenzy = 1,
    IFrameDecoyFlare = 2,
    IFrameOverdriveThrust = 3,
    AFrameDefenseDome = 11,
    AFrameCaterpillarOverdrive = 12,
    AFrameArtilleryBarrage = 13,
    BFrameCarpetBombing = 21,
    BFrameCarpetSweep = 22,
    BFrameHeavyFlakMine = 23,
    MFrameMedicalTether = 31,
    MFrameSquadronBuffAura = 32,
    MFrameEmpJammingWave = 33,
    /// <summary>
    /// From here on, entries fill the remaining slots of each block, so declaration order is not
    /// numeric order. A new skill needs an unused value within its block.
    /// </summary>
    IFrameSnapTurn180 = 4,
    IFrameHyperBoost = 5,
    AFrameSiegeLockout = 14,
    AFrameRadarJammer = 15,
    BFrameAirMines = 24,
    MFrameRepairNaniteBeam = 34,
    MFrameInvulnerabilityField = 35,
    UniversalBoosterBurn = 41,
    UniversalDecoyChaff = 42,
    UniversalEmergencyShieldPulse = 43
}
