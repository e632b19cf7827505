/*
 * Lists the inventory grid's filter tabs, starting with the unfiltered All tab.
 */
namespace BeltaZa.PeldaTor.Client.Nodes;

public enum InventoryFilterTab
{
    All,
    Primary1x1,
    Secondary2x1,
    Engines,
    Armors,
    EnchantCards,
    Minerals
}
