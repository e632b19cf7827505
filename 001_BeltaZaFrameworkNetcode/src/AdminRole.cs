/*
 * Defines four administrative roles with fixed integer values 0 through 3.
 */
using BeltaZa.Framework.Netcode.Packets;

namespace BeltaZa.Framework.Netcode;

public enum AdminRole
{
    Pilot = 0,
    Moderator = 1,
    GameMaster = 2,
    LeadEngineer = 3,
}
