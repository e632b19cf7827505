/*
 * Lists the actions a dialogue choice can trigger, such as opening a shop, skills or the
 * warehouse, with None as the zero default.
 */
using BeltaZa.PeldaTor.Core.Skills;

namespace BeltaZa.PeldaTor.Core.Npc.Dialogue;

public enum DialogueActionKind
{
    None = 0,
    OpenShop = 1,
    OpenSkills = 2,
    OpenWarehouse = 3,
    OpenQuests = 4,
    CloseDialogue = 5,
    OpenRefinery = 6,
    OpenWorkbench = 7,
    OpenConsignment = 8
}
