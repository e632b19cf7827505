/*
 * Lists four inventory sort orders, with ByCategoryThenRarity as the zero default.
 */
namespace BeltaZa.PeldaTor.Core.Inventory;

public enum InventorySortOrder
{
	ByCategoryThenRarity = 0,
	ByName = 1,
	ByWeightDescending = 2,
	ByItemType = 3
}
