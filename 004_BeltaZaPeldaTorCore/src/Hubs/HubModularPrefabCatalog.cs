/*
 * Holds a fixed, ordered table of modular hub pieces, each tying a numeric id and a text key to a
 * category, a glTF resource path, collider half extents and a flag for whether it gets a static
 * collider. Callers read the whole table through a span, or resolve one entry by numeric id or by
 * key. They can also copy every entry of one category into a buffer they supply. The table is
 * built once when the class is first used and is never changed afterwards, so every lookup sees
 * the same data in the same order.
 */
using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// One catalog row: the id and key are the two lookup handles, the category drives GetByCategory,
/// and ColliderHalfExtents is data only, since nothing here reads it or checks it against
/// HasStaticCollider.
/// </summary>
public readonly record struct HubModularPrefabSpec(
    uint PrefabId,
    string PieceKey,
    HubModularPieceCategory Category,
    string ResourcePath,
    Vector3 ColliderHalfExtents,
    bool HasStaticCollider);

/// <summary>
/// Immutable, exhaustive local hardcode catalog mapping integer prefab definitions directly to physical Godot paths and logic variables.
/// </summary>
public static class HubModularPrefabCatalog
{
    /// <summary>
    /// Folder prefixes for the resource paths; each ends with a slash, so the table appends the
    /// file name directly, as in MegaPlatforms followed by "Platform_Metal.gltf".
    /// </summary>
    private const string MegaColumns = "res://Assets/Hubs/MegaKit/glTF/Columns/";
    private const string MegaPlatforms = "res://Assets/Hubs/MegaKit/glTF/Platforms/";
    private const string MegaWalls = "res://Assets/Hubs/MegaKit/glTF/Walls/";
    private const string MegaProps = "res://Assets/Hubs/MegaKit/glTF/Props/";
    private const string EssentialsGlTf = "res://Assets/Hubs/EssentialsKit/glTF/";

    /// <summary>
    /// Entry order matters: the entry at position i carries PrefabId i + 1 (position 0 is id 1,
    /// position 38 is id 39), which lets TryGetById index directly. Keys are all distinct, and the
    /// cable, clamp, hanging cable and lighting rows are the ones with HasStaticCollider set to
    /// false.
    /// </summary>
    private static readonly HubModularPrefabSpec[] PrefabTable =
    [
        // --------------------------------------------------------------------------------------------------------
        // Floor plates
        // --------------------------------------------------------------------------------------------------------
        new(1u, "Platform_Metal", HubModularPieceCategory.FloorPlate, $"{MegaPlatforms}Platform_Metal.gltf", new Vector3(2f, 0.15f, 2f), true),
        new(2u, "Platform_DarkPlates", HubModularPieceCategory.FloorPlate, $"{MegaPlatforms}Platform_DarkPlates.gltf", new Vector3(2f, 0.15f, 2f), true),
        new(3u, "Platform_Window_Wide", HubModularPieceCategory.FloorPlate, $"{MegaPlatforms}Platform_Window_Wide.gltf", new Vector3(2f, 0.21f, 2f), true),

        // --------------------------------------------------------------------------------------------------------
        // Bulkhead walls
        // --------------------------------------------------------------------------------------------------------
        new(4u, "WallAstra_Straight", HubModularPieceCategory.BulkheadWall, $"{MegaWalls}WallAstra_Straight.gltf", new Vector3(0.6f, 1.51f, 2f), true),
        new(5u, "WallBand_Straight", HubModularPieceCategory.BulkheadWall, $"{MegaWalls}WallBand_Straight.gltf", new Vector3(0.15f, 1.5f, 2f), true),
        new(6u, "WallWindow_Straight", HubModularPieceCategory.BulkheadWall, $"{MegaWalls}WallWindow_Straight.gltf", new Vector3(0.16f, 1.59f, 2f), true),
        new(7u, "ShortWall_AccentStrip_Straight", HubModularPieceCategory.BulkheadWall, $"{MegaWalls}ShortWall_AccentStrip_Straight.gltf", new Vector3(0.12f, 0.5f, 2f), true),

        // --------------------------------------------------------------------------------------------------------
        // Structural columns
        // --------------------------------------------------------------------------------------------------------
        new(8u, "Column_Astra", HubModularPieceCategory.StructuralColumn, $"{MegaColumns}Column_Astra.gltf", new Vector3(0.2f, 1.51f, 0.6f), true),
        new(9u, "Column_Large_Straight", HubModularPieceCategory.StructuralColumn, $"{MegaColumns}Column_Large_Straight.gltf", new Vector3(0.7f, 5f, 0.98f), true),
        new(10u, "Column_MetalSupport", HubModularPieceCategory.StructuralColumn, $"{MegaColumns}Column_MetalSupport.gltf", new Vector3(0.48f, 0.2f, 2f), true),
        new(11u, "Column_Round", HubModularPieceCategory.StructuralColumn, $"{MegaColumns}Column_Round.gltf", new Vector3(0.5f, 2.5f, 0.5f), true),

        // --------------------------------------------------------------------------------------------------------
        // Blast doors / frame bulkhead dressing
        // --------------------------------------------------------------------------------------------------------
        new(12u, "Door_Frame_SquareTall", HubModularPieceCategory.BlastDoor, $"{MegaPlatforms}Door_Frame_SquareTall.gltf", new Vector3(2.42f, 2.51f, 0.25f), true),
        new(13u, "Door_Metal", HubModularPieceCategory.BlastDoor, $"{MegaPlatforms}Door_Metal.gltf", new Vector3(1.05f, 2.02f, 0.1f), true),

        // --------------------------------------------------------------------------------------------------------
        // Catwalks / stairwells / rails
        // --------------------------------------------------------------------------------------------------------
        new(14u, "Platform_Stairs_4", HubModularPieceCategory.CatwalkStair, $"{MegaPlatforms}Platform_Stairs_4.gltf", new Vector3(1f, 1f, 2.04f), true),
        new(15u, "Platform_Ramp_4", HubModularPieceCategory.CatwalkStair, $"{MegaPlatforms}Platform_Ramp_4.gltf", new Vector3(1f, 1f, 2f), true),
        new(16u, "Platform_Rails_4", HubModularPieceCategory.CatwalkStair, $"{MegaPlatforms}Platform_Rails_4.gltf", new Vector3(1.18f, 1.36f, 1.9f), true),

        // --------------------------------------------------------------------------------------------------------
        // Terminal kiosk dressing
        // --------------------------------------------------------------------------------------------------------
        new(17u, "Prop_AccessPoint", HubModularPieceCategory.TerminalKiosk, $"{MegaProps}Prop_AccessPoint.gltf", new Vector3(0.25f, 0.25f, 0.65f), true),
        new(18u, "Prop_Computer", HubModularPieceCategory.TerminalKiosk, $"{MegaProps}Prop_Computer.gltf", new Vector3(0.37f, 0.8f, 0.28f), true),
        new(19u, "Prop_Desk_L", HubModularPieceCategory.TerminalKiosk, $"{EssentialsGlTf}Prop_Desk_L.gltf", new Vector3(1.11f, 0.47f, 1.11f), true),
        new(20u, "Prop_Desk_Medium", HubModularPieceCategory.TerminalKiosk, $"{EssentialsGlTf}Prop_Desk_Medium.gltf", new Vector3(1.42f, 0.47f, 0.51f), true),
        new(21u, "Prop_Chair", HubModularPieceCategory.TerminalKiosk, $"{EssentialsGlTf}Prop_Chair.gltf", new Vector3(0.44f, 0.82f, 0.56f), true),

        // --------------------------------------------------------------------------------------------------------
        // Cargo containers / crates / lockers
        // --------------------------------------------------------------------------------------------------------
        new(22u, "Prop_Barrel_Large", HubModularPieceCategory.CargoContainer, $"{MegaProps}Prop_Barrel_Large.gltf", new Vector3(0.25f, 0.55f, 0.27f), true),
        new(23u, "Prop_Crate3", HubModularPieceCategory.CargoContainer, $"{MegaProps}Prop_Crate3.gltf", new Vector3(0.5f, 0.5f, 0.5f), true),
        new(24u, "Prop_Locker", HubModularPieceCategory.CargoContainer, $"{EssentialsGlTf}Prop_Locker.gltf", new Vector3(0.49f, 1.33f, 0.25f), true),
        new(25u, "Prop_Shelves_WideTall", HubModularPieceCategory.CargoContainer, $"{EssentialsGlTf}Prop_Shelves_WideTall.gltf", new Vector3(0.99f, 1.33f, 0.27f), true),
        new(26u, "Prop_Crate", HubModularPieceCategory.CargoContainer, $"{EssentialsGlTf}Prop_Crate.gltf", new Vector3(0.78f, 0.75f, 0.75f), true),
        new(27u, "Prop_Crate_Large", HubModularPieceCategory.CargoContainer, $"{EssentialsGlTf}Prop_Crate_Large.gltf", new Vector3(1.73f, 0.75f, 0.75f), true),
        new(28u, "Prop_Barrel1", HubModularPieceCategory.CargoContainer, $"{EssentialsGlTf}Prop_Barrel1.gltf", new Vector3(0.36f, 0.56f, 0.32f), true),

        // --------------------------------------------------------------------------------------------------------
        // Industrial pipes / cabling / decorative plumbing
        // --------------------------------------------------------------------------------------------------------
        new(29u, "Column_Pipes", HubModularPieceCategory.IndustrialPipe, $"{MegaColumns}Column_Pipes.gltf", new Vector3(0.44f, 2.5f, 0.44f), true),
        new(30u, "TopCables_Straight_Hanging", HubModularPieceCategory.IndustrialPipe, $"{MegaWalls}TopCables_Straight_Hanging.gltf", new Vector3(0.22f, 2.47f, 2f), false),
        new(31u, "Prop_Cable_1", HubModularPieceCategory.IndustrialPipe, $"{MegaProps}Prop_Cable_1.gltf", new Vector3(0.51f, 0.08f, 0.82f), false),
        new(32u, "Prop_Cable_3", HubModularPieceCategory.IndustrialPipe, $"{MegaProps}Prop_Cable_3.gltf", new Vector3(0.78f, 0.08f, 2.87f), false),
        new(33u, "Prop_Clamp", HubModularPieceCategory.IndustrialPipe, $"{MegaProps}Prop_Clamp.gltf", new Vector3(0.28f, 0.1f, 0.23f), false),
        new(34u, "Prop_Vent_Big", HubModularPieceCategory.IndustrialPipe, $"{MegaProps}Prop_Vent_Big.gltf", new Vector3(1.0f, 0.1f, 0.49f), true),
        new(35u, "Prop_SatelliteDish", HubModularPieceCategory.IndustrialPipe, $"{EssentialsGlTf}Prop_SatelliteDish.gltf", new Vector3(0.92f, 2.9f, 1.39f), true),

        // --------------------------------------------------------------------------------------------------------
        // Lighting fixtures
        // --------------------------------------------------------------------------------------------------------
        new(36u, "Prop_Light_Corner", HubModularPieceCategory.LightingFixture, $"{MegaProps}Prop_Light_Corner.gltf", new Vector3(2.06f, 0.1f, 2.1f), false),
        new(37u, "Prop_Light_Floor", HubModularPieceCategory.LightingFixture, $"{MegaProps}Prop_Light_Floor.gltf", new Vector3(0.67f, 0.1f, 0.26f), false),
        new(38u, "Prop_Light_Wide", HubModularPieceCategory.LightingFixture, $"{MegaProps}Prop_Light_Wide.gltf", new Vector3(0.66f, 0.1f, 0.22f), false),

        // --------------------------------------------------------------------------------------------------------
        // Turret target dummies
        // --------------------------------------------------------------------------------------------------------
        new(39u, "Enemy_EyeDrone", HubModularPieceCategory.TurretTargetDummy, $"{EssentialsGlTf}Enemy_EyeDrone.gltf", new Vector3(0.5f, 0.5f, 0.45f), true),
    ];

    /// <summary>
    /// Read-only view over the entire catalog table.
    /// </summary>
    public static ReadOnlySpan<HubModularPrefabSpec> AllPrefabs => PrefabTable;

    /// <summary>
    /// O(1) lookup by index when the table is dense from 1..N; falls back to a linear scan otherwise.
    /// </summary>
    public static bool TryGetById(uint prefabId, out HubModularPrefabSpec spec)
    {
        // The range test rules out 0 and anything past the table length before indexing, so the
        // subtraction below cannot underflow or read outside the array; for 39 entries, only ids 1
        // through 39 take this path.
        if (prefabId >= 1 && prefabId <= (uint)PrefabTable.Length)
        {
            // Since prefabId is at most the array length, the cast to int and the minus one stay
            // in range and the checked block does not throw; id 5, for example, reads position 4.
            HubModularPrefabSpec candidate = PrefabTable[checked((int)prefabId - 1)];
            // Confirms the guessed slot really holds the requested id, so a reordered or gappy
            // table falls through to the scan instead of returning the wrong row.
            if (candidate.PrefabId == prefabId)
            {
                spec = candidate;
                return true;
            }
        }

        // Scan path, reached for ids outside 1..N or when the direct slot held another id; it
        // returns the first row whose id matches.
        for (int index = 0; index < PrefabTable.Length; index++)
        {
            if (PrefabTable[index].PrefabId != prefabId)
            {
                continue;
            }

            spec = PrefabTable[index];
            return true;
        }

        // No row matched, such as id 0 or id 40 with the current table; spec becomes the default
        // struct, with null strings and a zero vector, and the caller must use the false result
        // instead.
        spec = default;
        return false;
    }

    /// <summary>
    /// Resolves a piece by its key with a linear scan, returning the first row whose key matches
    /// exactly.
    /// </summary>
    public static bool TryGetByKey(string pieceKey, out HubModularPrefabSpec spec)
    {
        // Null and empty keys are rejected before the scan, so they always return false with a
        // default spec.
        if (string.IsNullOrEmpty(pieceKey))
        {
            spec = default;
            return false;
        }

        for (int index = 0; index < PrefabTable.Length; index++)
        {
            // Ordinal comparison is case sensitive and culture blind, so "platform_metal" does not
            // match "Platform_Metal".
            if (!string.Equals(PrefabTable[index].PieceKey, pieceKey, StringComparison.Ordinal))
            {
                continue;
            }

            spec = PrefabTable[index];
            return true;
        }

        // An unknown key gives the same default spec and false result as an unknown id.
        spec = default;
        return false;
    }

    /// <summary>
    /// Copies every row of one category, in table order, into the caller's span and returns how
    /// many were written. Nothing is allocated, so the caller sizes the buffer.
    /// </summary>
    public static int GetByCategory(HubModularPieceCategory category, Span<HubModularPrefabSpec> destination)
    {
        // Counts rows written, which is also the next free slot in destination.
        int count = 0;
        for (int index = 0; index < PrefabTable.Length; index++)
        {
            // Rows of other categories are skipped before the capacity check, so a full buffer
            // only ends the loop once another match turns up.
            if (PrefabTable[index].Category != category)
            {
                continue;
            }

            // When the buffer is full, later matches are dropped and the method returns the
            // capacity, giving no sign of how many were left out. For example, FloorPlate has
            // three rows (ids 1 to 3); a span of length 2 receives ids 1 and 2 and the method
            // returns 2, and an empty span returns 0.
            if (count >= destination.Length)
            {
                break;
            }

            destination[count] = PrefabTable[index];
            count++;
        }

        // Slots at or past the returned count are left untouched, so callers should read only
        // destination[..count].
        return count;
    }
}
