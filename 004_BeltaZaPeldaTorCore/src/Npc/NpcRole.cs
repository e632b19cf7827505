/*
 * Lists five NPC roles, with GearMerchant as the zero default.
 */
using BeltaZa.PeldaTor.Core.Config;
using BeltaZa.PeldaTor.Core.Control;

namespace BeltaZa.PeldaTor.Core.Npc;

public enum NpcRole
{
    GearMerchant = 0,
    SkillMaster = 1,
    WarehouseKeeper = 2,
    FactionLiaison = 3,
    BountyBroker = 4
}
