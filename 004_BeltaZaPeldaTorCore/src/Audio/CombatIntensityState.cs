namespace BeltaZa.PeldaTor.Core.Audio;

/// <summary>
/// The current combat/threat/hazard intensity as a normalized 0..1 value plus a
/// <see cref="CombatMusicPhase"/> — a pure data value describing the current audio mix state with
/// no audio dependency, so any consumer (a test, or the audio layer doing the crossfades) reads
/// the same agreed-upon definition instead of each re-deriving it.
/// </summary>
/// <param name="NormalizedIntensity">
/// 0..1, where 0 = no combat/threat/hazard intensity at all and 1 = maximal combat intensity.
/// </param>
/// <param name="Phase">The current music phase.</param>
/// <param name="BaseStemGain">Gain of the base combat stem layer for the current
/// (<see cref="NormalizedIntensity"/>, <see cref="Phase"/>) pair.</param>
/// <param name="SkirmishStemGain"><see cref="BaseStemGain"/>'s counterpart for the Skirmish stem.</param>
/// <param name="ClimaxStemGain"><see cref="BaseStemGain"/>'s counterpart for the Climax stem.</param>
/// <param name="BreakbeatChopDensity">Breakbeat-percussion pulse rate in Hz for the current
/// intensity/phase pair.</param>
/// <param name="ReeseCutoffHz">Reese-bass lowpass cutoff in Hz.</param>
/// <param name="DistortionDrive">0..1 drive amount for the harmonic-saturation stage that
/// consumes this value.</param>
/// <param name="IsInCrisis">True when the intensity/phase pair corresponds to active combat —
/// an explicit, named flag rather than leaving a consumer to compare
/// <see cref="NormalizedIntensity"/> against a threshold itself.</param>
public readonly record struct CombatIntensityState(
    float NormalizedIntensity,
    CombatMusicPhase Phase,
    float BaseStemGain,
    float SkirmishStemGain,
    float ClimaxStemGain,
    float BreakbeatChopDensity,
    float ReeseCutoffHz,
    float DistortionDrive,
    bool IsInCrisis);
