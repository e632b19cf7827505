/*
 * Orders the underdog tension tiers from Parity (0) to CriticalCollapse (3).
 */
namespace BeltaZa.PeldaTor.Core.Warfare.Balancing;

public enum UnderdogTensionTier
{
	Parity = 0,
	MinorDeficit = 1,
	SevereDeficit = 2,
	CriticalCollapse = 3
}
