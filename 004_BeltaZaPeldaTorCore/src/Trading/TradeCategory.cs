/*
 * Names four trade categories, with Consumable as the zero default.
 */
namespace BeltaZa.PeldaTor.Core.Trading;

public enum TradeCategory
{
	Consumable = 0,
	Mineral = 1,
	Equipment = 2,
	Ammo = 3
}
