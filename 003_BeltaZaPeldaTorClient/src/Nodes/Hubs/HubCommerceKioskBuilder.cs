/*
 * Places five merchant NPCs around the concourse and gives each a booth of modular props with a
 * floating sign. BuildConcourseBrokersAndKiosks calls SpawnBrokerWithKiosk once per seat, passing
 * a fixed position, yaw, role, dialogue id and prop keys. That helper adds the NPC node and then a
 * booth node with the same pose. The booth is filled through AttachPiece and carries a styled
 * Label3D whose color comes from ResolveKioskColor. Each call adds a fresh set of nodes under the
 * root, and any prop key the prefab builder cannot resolve is left out of its booth.
 */
using System;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Client.Nodes;
using BeltaZa.PeldaTor.Core.Npc;
using BeltaZa.PeldaTor.Core.Zones;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

/// <summary>
/// Instantiates 5 Faction Commerce Brokers + Spatial Storefront Kiosk Booth fittings around the concourse seats.
/// </summary>
public static class HubCommerceKioskBuilder
{
    /// <summary>
    /// Spawns Vance (Weaponry), Kaelen (Skills), Ramos (Vault), Lyra (Liaison), Thorne (Bounty).
    /// </summary>
    public static void BuildConcourseBrokersAndKiosks(Node3D concourseRoot, ZoneFaction faction)
    {
        // The check runs before any node is created, so a null root adds nothing. The faction is
        // an enum and is passed through unchecked.
        ArgumentNullException.ThrowIfNull(concourseRoot);

        // 1. Seat 1 — Vance Weaponry (Ordnance, 1x1, 2x1)
        SpawnBrokerWithKiosk(
            concourseRoot,
            seatIndex: 1u,
            name: "Vance",
            title: "Senior Quartermaster",
            role: NpcRole.GearMerchant,
            scriptId: "vance_merchant",
            kioskHeader: "ORDNANCE & CHASSIS ARMORY // 1x1 & 2x1 WEAPONRY",
            position: new Vector3(16.0f, 0.0f, -12.0f),
            facingYawRad: -(float)Math.PI / 2.0f, // faces inward toward center
            deskKey: "Prop_Desk_L",
            backdropKey: "Prop_Shelves_WideTall",
            sidePropKey: "Prop_Crate",
            faction: faction);

        // 2. Seat 2 — Kaelen Skills Simulator
        SpawnBrokerWithKiosk(
            concourseRoot,
            seatIndex: 2u,
            name: "Kaelen",
            title: "Master Aviator",
            role: NpcRole.SkillMaster,
            scriptId: "kaelen_skills",
            kioskHeader: "FLIGHT DOCTRINE & TACTICAL SKILL SIMULATOR",
            position: new Vector3(-16.0f, 0.0f, -12.0f),
            facingYawRad: (float)Math.PI / 2.0f, // faces inward
            deskKey: "Prop_Desk_Medium",
            backdropKey: "Prop_Locker",
            sidePropKey: "Prop_Computer",
            faction: faction);

        // 3. Seat 3 — Ramos Cargo Vault & Squadron Assets
        SpawnBrokerWithKiosk(
            concourseRoot,
            seatIndex: 3u,
            name: "Ramos",
            title: "Logistics Officer",
            role: NpcRole.WarehouseKeeper,
            scriptId: "ramos_warehouse",
            kioskHeader: "BONDED CARGO VAULT & SQUADRON DEPOSITORY",
            position: new Vector3(16.0f, 0.0f, 12.0f),
            facingYawRad: -(float)Math.PI / 2.0f,
            deskKey: "Prop_Desk_L",
            backdropKey: "Prop_Shelves_WideTall",
            sidePropKey: "Prop_Locker",
            faction: faction);

        // 4. Seat 4 — Lyra Naval Liaison & Tactical Dispatch
        SpawnBrokerWithKiosk(
            concourseRoot,
            seatIndex: 4u,
            name: "Lyra",
            title: "Naval Liaison",
            role: NpcRole.FactionLiaison,
            scriptId: "lyra_liaison",
            kioskHeader: "HIGH COMMAND WAR DISPATCH & STRATEGIC POINT BRIEFING",
            position: new Vector3(0.0f, 0.0f, -28.0f),
            facingYawRad: 0.0f,
            deskKey: "Prop_Desk_Medium",
            backdropKey: "Prop_AccessPoint",
            sidePropKey: "Prop_Computer",
            faction: faction);

        // 5. Seat 5 — Thorne Bounty Broker & Hunter Contracts
        SpawnBrokerWithKiosk(
            concourseRoot,
            seatIndex: 5u,
            name: "Thorne",
            title: "Bounty Broker",
            role: NpcRole.BountyBroker,
            scriptId: "thorne_bounties",
            kioskHeader: "HUNTER CONTRACTS & HIGH-VALUE TARGET LEDGER",
            position: new Vector3(-16.0f, 0.0f, 12.0f),
            facingYawRad: (float)Math.PI / 2.0f,
            deskKey: "Prop_Desk_L",
            backdropKey: "Prop_Locker",
            sidePropKey: "Prop_Crate",
            faction: faction);
    }

    /// <summary>
    /// The seat index becomes the broker's NpcId, and the five calls pass 1 to 5. Broker and booth
    /// get the same position and yaw, so every prop offset below is relative to the spot where the
    /// NPC stands and faces.
    /// </summary>
    private static void SpawnBrokerWithKiosk(
        Node3D concourseRoot,
        uint seatIndex,
        string name,
        string title,
        NpcRole role,
        string scriptId,
        string kioskHeader,
        Vector3 position,
        float facingYawRad,
        string deskKey,
        string backdropKey,
        string sidePropKey,
        ZoneFaction faction)
    {
        // The rotation only sets yaw about Y. With the values used above, -π/2 turns the seats at
        // x = +16 and +π/2 turns those at x = -16.
        var broker = new NpcBrokerNode
        {
            Name = "Npc_" + name,
            NpcId = seatIndex,
            NpcName = name,
            Title = title,
            Role = role,
            DialogueScriptId = scriptId,
            Position = position,
            Rotation = new Vector3(0.0f, facingYawRad, 0.0f)
        };
        // The broker is added before its booth, so it comes first among the root's children.
        concourseRoot.AddChild(broker);

        // Spatial Storefront Booth grouped portico at exact same coordinates
        var booth = new Node3D
        {
            Name = "KioskBooth_" + name,
            Position = position,
            Rotation = new Vector3(0.0f, facingYawRad, 0.0f)
        };

        // Counter & terminal kiosk prop
        AttachPiece(booth, deskKey, new Vector3(0.0f, 0.0f, 1.35f), 0.0f, faction);
        // Props are children of the booth, so their offsets turn with facingYawRad. The terminal
        // sits on the counter top at y 0.92 and is turned half a turn relative to the booth.
        AttachPiece(booth, "Prop_Computer", new Vector3(0.35f, 0.92f, 1.30f), (float)Math.PI, faction);

        // Shelving backdrop & side props
        AttachPiece(booth, backdropKey, new Vector3(-1.10f, 0.0f, -1.35f), 0.0f, faction);
        // The same backdrop key is placed twice, mirrored at x = ±1.10 behind the broker.
        AttachPiece(booth, backdropKey, new Vector3(1.10f, 0.0f, -1.35f), 0.0f, faction);
        // The side prop goes on the left with a slight yaw.
        AttachPiece(booth, sidePropKey, new Vector3(-1.85f, 0.0f, 0.4f), 0.25f, faction);
        // The right-hand prop is always a crate, so seats whose sidePropKey is also Prop_Crate get
        // a crate on both sides.
        AttachPiece(booth, "Prop_Crate", new Vector3(1.85f, 0.0f, 0.4f), -0.2f, faction);

        // Tactical floating near-field signage label above booth
        var signage = new Label3D
        {
            Name = "KioskSignage_" + name,
            Text = $"[{role.ToString().ToUpperInvariant()}] {name.ToUpperInvariant()} — {title.ToUpperInvariant()}\n{kioskHeader}",
            Position = new Vector3(0.0f, 3.4f, 0.5f)
        };
        // The color is picked before styling because the style helper takes it as a parameter.
        var color = ResolveKioskColor(role, faction);
        // The sign text is the role's enum member name in upper case without spaces, then the name
        // and title, then the kiosk header on a second line. For example: "[GEARMERCHANT] NAME —
        // TITLE" over the header.
        TacticalNameplateStyle.ApplyStyle(signage, targetLineHeight: 14, textColor: color, outlineSize: 4);
        // The sign hangs in booth-local space, 3.4 up and 0.5 forward, so it follows the booth's
        // yaw.
        booth.AddChild(signage);

        // The booth enters the tree only after all its props and the sign have been attached.
        concourseRoot.AddChild(booth);
    }

    /// <summary>
    /// Delegates to HubModularPrefabBuilder.TryCreateByKey and adds the result only if it is
    /// non-null. An unknown key therefore drops that one prop without raising an error.
    /// </summary>
    private static void AttachPiece(Node3D parent, string key, Vector3 pos, float yaw, ZoneFaction faction)
    {
        var piece = HubModularPrefabBuilder.TryCreateByKey(key, pos, yaw, faction);
        if (piece is not null)
        {
            parent.AddChild(piece);
        }
    }

    /// <summary>
    /// Role is checked before faction, so a bounty broker gets gold in every faction. Any other
    /// role is colored by faction, and every faction except the two named ones falls through to the
    /// cyan default.
    /// </summary>
    private static Color ResolveKioskColor(NpcRole role, ZoneFaction faction) => role switch
    {
        NpcRole.BountyBroker => new Color(1.0f, 0.72f, 0.18f, 1.0f), // Gold bounty broker
        _ => faction switch
        {
            ZoneFaction.Rustworks => new Color(0.00f, 0.90f, 0.46f, 1.0f), // Green UCAG
            ZoneFaction.Zaibatsu => new Color(1.00f, 0.35f, 0.22f, 1.0f), // Amber BAND
            _ => new Color(0.00f, 0.94f, 1.00f, 1.0f)                     // Cyan ASTRA
        }
    };
}
