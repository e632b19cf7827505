using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Buffs;
using BeltaZa.PeldaTor.Core.Simulation;

namespace BeltaZa.PeldaTor.Core.Skills;

/// <summary>
/// Cooldown and duration are stored in fixed ticks so skills stay in step with the simulation; the
/// seconds properties derive from the 60 Hz tick, e.g. 120 ticks gives 2 seconds.
/// </summary>
public readonly record struct SkillDefinition(SkillId SkillId,
                                              string Name,
                                              FrameRole RequiredRole,
                                              int Tier,
                                              float EnergyCost,
                                              uint CooldownTicks,
                                              uint DurationTicks,
                                              BuffEffectKind BuffEffect,
                                              float BuffMagnitude)
{
	public float CooldownSeconds => CooldownTicks * FixedTickRunner.FixedDeltaTimeSeconds;
	public float DurationSeconds => DurationTicks * FixedTickRunner.FixedDeltaTimeSeconds;
}
