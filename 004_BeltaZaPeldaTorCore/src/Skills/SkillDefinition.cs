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
                                              float BuffMagnitude,
                                              float SpCost = 0f,
                                              uint ChannelTicks = 0u)
{
	/// <summary>
	/// Every skill trains to the same cap; one skill point buys one rank.
	/// </summary>
	public const int MaxSkillRank = 3;

	/// <summary>
	/// Each rank above 1 adds this share of the rank-1 buff effect, e.g. Frenzy's +45% becomes
	/// +49.5% at rank 2.
	/// </summary>
	public const float EffectGainPerRank = 0.1f;

	public float CooldownSeconds => CooldownTicks * FixedTickRunner.FixedDeltaTimeSeconds;
	public float DurationSeconds => DurationTicks * FixedTickRunner.FixedDeltaTimeSeconds;

	public int MaxRank => MaxSkillRank;

	/// <summary>
	/// A skill with a channel phase charges for ChannelTicks before its effect applies.
	/// </summary>
	public bool IsChannelingRequired => ChannelTicks > 0u;

	/// <summary>
	/// Returns the definition as trained to the given rank (clamped to 1..MaxRank). Multiplier
	/// buffs scale their bonus over 1.0, PierceFlat scales its flat value; costs and timings stay.
	/// </summary>
	public SkillDefinition ForRank(int rank)
	{
		int clampedRank = Math.Clamp(rank, 1, MaxRank);
		float scale = 1.0f + EffectGainPerRank * (clampedRank - 1);
		float magnitude = BuffEffect == BuffEffectKind.PierceFlat
			? BuffMagnitude * scale
			: 1.0f + (BuffMagnitude - 1.0f) * scale;
		return this with { BuffMagnitude = magnitude };
	}
}
