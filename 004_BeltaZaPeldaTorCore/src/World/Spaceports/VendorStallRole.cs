/*
 * Lists nine vendor stall roles, numbered 0 to 8, from StandardArmorer to FactionWarLiaison.
 */
namespace BeltaZa.PeldaTor.Core.World.Spaceports;

public enum VendorStallRole
{
    StandardArmorer = 0,
    AdvancedMissileDealer = 1,
    FrameChassisEngineer = 2,
    CardFusionLab = 3,
    OreRefinery = 4,
    SupplyDepot = 5,
    ConsignmentBroker = 6,
    BankVaultKeeper = 7,
    FactionWarLiaison = 8
}
