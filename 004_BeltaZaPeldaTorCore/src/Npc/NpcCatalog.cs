/*
 * Supplies the five fixed broker definitions that make up the default hub roster and builds each
 * broker's branching dialogue by script key. Each broker definition stores a script key, and
 * GetDialogueScript turns that key into a script by calling one of five private factory methods.
 * Every factory builds a two-node script: node 1 offers a role action, a branch to node 2 and a
 * close option, and node 2 offers only the role action or close. The roster property is
 * initialised after the broker fields it lists because it is declared after them, so it holds the
 * fully built definitions.
 */
using System.Collections.Immutable;
using BeltaZa.PeldaTor.Core.Npc.Dialogue;

using System.Numerics;
using System.Runtime.InteropServices;

namespace BeltaZa.PeldaTor.Core.Npc;

/// <summary>
/// Holds pre-seeded broker definitions and compiled branching scripts spawned into the hub.
/// </summary>
public static class NpcCatalog
{
    /// <summary>
    /// Maps a script key to its dialogue script; unknown keys fall back to the liaison script.
    /// </summary>
    public static DialogueScript GetDialogueScript(string scriptId)
    {
        // Each call builds a new script, so callers never share node arrays. Four broker keys have
        // their own case, but "lyra_liaison" has none and reaches the liaison script through the
        // discard arm. Any other string, including a misspelled key or null, also lands there
        // without an error, because constant patterns never match null. For example,
        // "vance_merchant" returns the merchant script, while "VANCE_MERCHANT" returns the liaison
        // script, since string matching here is case-sensitive.
        return scriptId switch
        {
            "vance_merchant" => CreateMerchantScript(),
            "kaelen_skills" => CreateSkillsScript(),
            "ramos_warehouse" => CreateWarehouseScript(),
            "thorne_bounties" => CreateBountyScript(),
            _ => CreateLiaisonScript(),
        };
    }

    /// <summary>
    /// The first number in each DialogueOption is either 2, which is the id of the second node, or
    /// -1. Here -1 only appears together with a DialogueActionKind, so every option either moves to
    /// node 2 or carries an action. AsImmutableArray wraps the inline array without copying it.
    /// This works because no other reference to that array exists, so nothing can change it after
    /// it is wrapped. The 1 passed after the script id matches the id of the first node.
    /// </summary>
    private static DialogueScript CreateMerchantScript() => new DialogueScript(
        "vance_merchant",
        1,
        ImmutableCollectionsMarshal.AsImmutableArray(new[]
        {
            new DialogueNode(
                1,
                "Commander Vance here. Looking to resupply your Frame? We have cannons, missiles, and repair nanites ready for issue.",
                ImmutableCollectionsMarshal.AsImmutableArray(new[]
                {
                    new DialogueOption("Show me your available gear and supplies.", -1, DialogueActionKind.OpenShop),
                    new DialogueOption("Any discounts running today?", 2),
                    new DialogueOption("I need to head out. Dismissed.", -1, DialogueActionKind.CloseDialogue),
                })),
            new DialogueNode(
                2,
                "Our quartermaster department is running an active discount across all stock right now! Check out the requisition terminal.",
                ImmutableCollectionsMarshal.AsImmutableArray(new[]
                {
                    new DialogueOption("Sounds great. Let's trade.", -1, DialogueActionKind.OpenShop),
                    new DialogueOption("Thanks for the tip.", -1, DialogueActionKind.CloseDialogue),
                })),
        }));

    /// <summary>
    /// This has the same two-node shape as the merchant script, but its action is OpenSkills. The
    /// 30% energy and 180° turn in node 2 are only display prose, so nothing here reads or enforces
    /// them. Both nodes offer OpenSkills as well as CloseDialogue, so the player can reach the
    /// skill screen from either node.
    /// </summary>
    private static DialogueScript CreateSkillsScript() => new DialogueScript(
        "kaelen_skills",
        1,
        ImmutableCollectionsMarshal.AsImmutableArray(new[]
        {
            new DialogueNode(
                1,
                "Welcome, pilot. Looking to refine your flight doctrines, reset attribute points, or calibrate signature maneuvers?",
                ImmutableCollectionsMarshal.AsImmutableArray(new[]
                {
                    new DialogueOption("Review my pilot attributes and skill trees.", -1, DialogueActionKind.OpenSkills),
                    new DialogueOption("Any advice for dogfighting in an I-Frame?", 2),
                    new DialogueOption("Just passing through, Aviator.", -1, DialogueActionKind.CloseDialogue),
                })),
            new DialogueNode(
                2,
                "Keep your energy reserves above 30% before committing to a 180° snap turn. Stalling mid-turn makes you a sitting duck.",
                ImmutableCollectionsMarshal.AsImmutableArray(new[]
                {
                    new DialogueOption("Understood. Let me check my skills.", -1, DialogueActionKind.OpenSkills),
                    new DialogueOption("I'll keep that in mind. Thanks.", -1, DialogueActionKind.CloseDialogue),
                })),
        }));

    /// <summary>
    /// The 999-units-per-slot figure and the named ores appear only in speaker text. This catalog
    /// does not use them as a storage limit, so changing the actual vault capacity elsewhere would
    /// leave this line out of date unless it is edited by hand. Both nodes expose OpenWarehouse,
    /// and only the middle option of node 1 branches to node 2.
    /// </summary>
    private static DialogueScript CreateWarehouseScript() => new DialogueScript(
        "ramos_warehouse",
        1,
        ImmutableCollectionsMarshal.AsImmutableArray(new[]
        {
            new DialogueNode(
                1,
                "Logistics Officer Ramos reporting. Your cargo vault is partitioned into minerals, cards, and equipment tabs.",
                ImmutableCollectionsMarshal.AsImmutableArray(new[]
                {
                    new DialogueOption("Access my personal warehouse storage.", -1, DialogueActionKind.OpenWarehouse),
                    new DialogueOption("How does mineral refining storage work?", 2),
                    new DialogueOption("Everything looks good. Goodbye.", -1, DialogueActionKind.CloseDialogue),
                })),
            new DialogueNode(
                2,
                "Raw ores like Titanium and Hyper-Alloy scrap can be stored in bulk up to 999 units per slot without encumbering your flight hull.",
                ImmutableCollectionsMarshal.AsImmutableArray(new[]
                {
                    new DialogueOption("Open my storage vault now.", -1, DialogueActionKind.OpenWarehouse),
                    new DialogueOption("Thank you, Ramos.", -1, DialogueActionKind.CloseDialogue),
                })),
        }));

    /// <summary>
    /// The script key matches the one stored on the Thorne definition, which is the only link
    /// between that broker and this factory. Renaming either string without the other would send
    /// Thorne to the liaison fallback. Node 2 is informational, and both of its options end with an
    /// action, either OpenQuests or CloseDialogue.
    /// </summary>
    private static DialogueScript CreateBountyScript() => new DialogueScript(
        "thorne_bounties",
        1,
        ImmutableCollectionsMarshal.AsImmutableArray(new[]
        {
            new DialogueNode(
                1,
                "Got fresh bounty contracts posted on the board. Outlaws, drone swarms, and territorial recon runs. Interested?",
                ImmutableCollectionsMarshal.AsImmutableArray(new[]
                {
                    new DialogueOption("Show me available mission contracts and bounties.", -1, DialogueActionKind.OpenQuests),
                    new DialogueOption("Who's causing the most trouble in this sector?", 2),
                    new DialogueOption("Not looking for trouble right now.", -1, DialogueActionKind.CloseDialogue),
                })),
            new DialogueNode(
                2,
                "Syndicate raiders and rogue AI drone swarms are harassing convoys near the jump gates. Elimination bounties pay top credits.",
                ImmutableCollectionsMarshal.AsImmutableArray(new[]
                {
                    new DialogueOption("I'll take a contract.", -1, DialogueActionKind.OpenQuests),
                    new DialogueOption("Good to know.", -1, DialogueActionKind.CloseDialogue),
                })),
        }));

    /// <summary>
    /// The id "lyra_liaison" matches the key on the Lyra definition, but the switch reaches this
    /// factory only through its default arm. Unlike the other scripts, the branch to node 2 is the
    /// first option of node 1 and the OpenQuests action is the second. Any code that picks options
    /// by position therefore sees a different order here.
    /// </summary>
    private static DialogueScript CreateLiaisonScript() => new DialogueScript(
        "lyra_liaison",
        1,
        ImmutableCollectionsMarshal.AsImmutableArray(new[]
        {
            new DialogueNode(
                1,
                "Greetings from the Directorate High Command. Your operational readiness is critical to maintaining space sovereignty.",
                ImmutableCollectionsMarshal.AsImmutableArray(new[]
                {
                    new DialogueOption("What is our current territorial standing?", 2),
                    new DialogueOption("Are there active military orders?", -1, DialogueActionKind.OpenQuests),
                    new DialogueOption("Honor and duty, Liaison.", -1, DialogueActionKind.CloseDialogue),
                })),
            new DialogueNode(
                2,
                "Strategic Points in neighboring sectors remain contested. Reinforce friendly convoys to ensure steady mineral supply chains.",
                ImmutableCollectionsMarshal.AsImmutableArray(new[]
                {
                    new DialogueOption("I'll check the mission board.", -1, DialogueActionKind.OpenQuests),
                    new DialogueOption("Understood.", -1, DialogueActionKind.CloseDialogue),
                })),
        }));

    /// <summary>
    /// Vance: Primary Gear Merchant offering armor and weapons units.
    /// </summary>
    public static readonly NpcBrokerDefinition VanceGearMerchant = new(
        new TraderId(1),
        "Vance",
        "Senior Quartermaster",
        NpcRole.GearMerchant,
        new Vector3(8, 0, -4),
        4.0f,
        "Welcome to the armory, pilot. Need fresh ordnance or armor plating?",
        "vance_merchant",
        "[E] Talk to Vance (Gear Merchant)");

    /// <summary>
    /// Kaelen: Skill Master offering doctrine trees and pilot retraining actions.
    /// </summary>
    public static readonly NpcBrokerDefinition KaelenSkillMaster = new(
        new TraderId(2),
        "Kaelen",
        "Master Aviator",
        NpcRole.SkillMaster,
        new Vector3(-8, 0, -4),
        4.0f,
        "Keep your reflexes sharp. Skill in the cockpit decides who comes home.",
        "kaelen_skills",
        "[E] Talk to Kaelen (Skill Master)");

    /// <summary>
    /// Ramos: Warehouse keeper offering secure asset sorting operations.
    /// </summary>
    public static readonly NpcBrokerDefinition RamosWarehouseKeeper = new(
        new TraderId(3),
        "Ramos",
        "Logistics Officer",
        NpcRole.WarehouseKeeper,
        new Vector3(8, 0, 6),
        4.0f,
        "Your hangar vault is secure and ready for inventory transfers.",
        "ramos_warehouse",
        "[E] Talk to Ramos (Warehouse Keeper)");

    /// <summary>
    /// Lyra: Faction Liaison explaining frontier operations and standing.
    /// </summary>
    public static readonly NpcBrokerDefinition LyraFactionLiaison = new(
        new TraderId(4),
        "Lyra",
        "Naval Liaison",
        NpcRole.FactionLiaison,
        new Vector3(0, 0, -10),
        4.0f,
        "The Directorate appreciates your service on the frontier lines, pilot.",
        "lyra_liaison",
        "[E] Talk to Lyra (Faction Liaison)");

    /// <summary>
    /// Thorne: Bounty Broker dispatching elimination contracts.
    /// </summary>
    public static readonly NpcBrokerDefinition ThorneBountyBroker = new(
        new TraderId(5),
        "Thorne",
        "Bounty Agent",
        NpcRole.BountyBroker,
        new Vector3(-8, 0, 6),
        4.0f,
        "There's plenty of pirate scum out there with prices on their cockpits.",
        "thorne_bounties",
        "[E] Talk to Thorne (Bounty Broker)");

    /// <summary>
    /// Default drop-in configurations matching the standard hub layout block.
    /// </summary>
    public static ImmutableArray<NpcBrokerDefinition> DefaultHubRoster { get; } =
    [
        VanceGearMerchant,
        KaelenSkillMaster,
        RamosWarehouseKeeper,
        LyraFactionLiaison,
        ThorneBountyBroker,
    ];
}
