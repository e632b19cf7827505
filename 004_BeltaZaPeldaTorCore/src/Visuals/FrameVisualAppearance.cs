/*
 * Builds a compact cosmetic description of a frame from its role, doctrine, equipped loadout and
 * cosmetic settings. CreateFrom copies the cosmetic ids as they are and takes mesh ids from the
 * equipped items' ids. Armor falls back to a role-based default mesh when no armor is set or its
 * id is zero, and empty weapon slots become 0.
 */
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Core.Visuals
{
    /// <summary>
    /// Lightweight, sync-friendly cosmetic appearance payload of a frame.
    /// </summary>
    public readonly record struct FrameVisualAppearance(
        FrameRole Role,
        FactionDoctrine Doctrine,
        ushort ArmorVisualMeshId,
        ushort SkinPaletteId,
        ushort PrimaryWeaponMeshId,
        ushort SecondaryWeaponMeshId,
        byte UpgradeAuraTier,
        byte ContrailVfxId,
        ushort SquadronEmblemId)
    {
        /// <summary>
        /// Compiles a highly compact cosmetic appearance packet from localized cockpit settings.
        /// </summary>
        public static FrameVisualAppearance CreateFrom(
            FrameRole role,
            FactionDoctrine doctrine,
            in FrameLoadout loadout,
            in CosmeticLoadout cosmetics)
        {
            // Resolve default role mesh if item active slots are registered as 0
            ushort armorMeshId = ResolveArmorMesh(role, loadout.ArmorPlating);
            // Item ids are cast to ushort, so only their low 16 bits reach the mesh id; an empty
            // slot gives 0.
            ushort primaryWepId = loadout.StandardPrimary.HasValue ? (ushort)loadout.StandardPrimary.Value.ItemId : (ushort)0;
            ushort secondaryWepId = loadout.AdvancedSecondary.HasValue ? (ushort)loadout.AdvancedSecondary.Value.ItemId : (ushort)0;

            return new FrameVisualAppearance(
                Role: role,
                Doctrine: doctrine,
                ArmorVisualMeshId: armorMeshId,
                SkinPaletteId: cosmetics.SkinPaletteId,
                PrimaryWeaponMeshId: primaryWepId,
                SecondaryWeaponMeshId: secondaryWepId,
                UpgradeAuraTier: cosmetics.UpgradeAuraTier,
                ContrailVfxId: cosmetics.ContrailVfxId,
                SquadronEmblemId: cosmetics.SquadronEmblemId);
        }

        /// <summary>
        /// Returns the equipped armor's id when it is non-zero, otherwise a default chosen by role:
        /// 101 to 104 for the four listed roles, 100 for any other.
        /// </summary>
        private static ushort ResolveArmorMesh(FrameRole role, EquipmentItem? armor)
        {
            if (armor.HasValue && armor.Value.ItemId != 0u)
            {
                return (ushort)armor.Value.ItemId;
            }

            // Default chassis fallback baseline meshes by role archetype
            return role switch
            {
                FrameRole.Interceptor => 101,
                FrameRole.Bomber => 102,
                FrameRole.SupportVtol => 103,
                FrameRole.AssaultHybrid => 104,
                _ => 100
            };
        }
    }
}
