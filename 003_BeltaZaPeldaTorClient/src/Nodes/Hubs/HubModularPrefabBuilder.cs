/*
 * Builds the node tree for one modular hub piece from a catalog spec. A lookup by key or by id
 * feeds CreateInstance, which creates a root node placed and turned about Y. The root gets either
 * an instanced packed scene from the spec's resource path or a category-shaped procedural mesh,
 * plus an optional static box collider sized from the half extents. Loaded scenes and built
 * materials live in two static caches shared by every call, so a path with no resource is
 * remembered as null and never probed again.
 */
using System.Collections.Generic;
using BeltaZa.PeldaTor.Core.Hubs;
using BeltaZa.PeldaTor.Core.Zones;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

/// <summary>Godot 4 factory that decodes modular hub prefab blueprints into rendering nodes, wraps glTF package scenes, and stamps deterministic procedural fallbacks.</summary>
public static class HubModularPrefabBuilder
{
    /// <summary>
    /// Holds a null entry for a path that had no resource, so later calls skip the load. Keys
    /// compare ordinally, so paths differing only in case get separate entries.
    /// </summary>
    private static readonly Dictionary<string, PackedScene?> SceneCache = new(System.StringComparer.Ordinal);
    /// <summary>
    /// One material instance per category and faction pair is reused by every fallback mesh with
    /// that pair, so changing a returned material changes all of those pieces.
    /// </summary>
    private static readonly Dictionary<(HubModularPieceCategory, ZoneFaction), StandardMaterial3D> MaterialCache = new();

    /// <summary>Maps a target piece key directly to a parenting instance coordinate point.</summary>
    public static Node3D? TryCreateByKey(string pieceKey, Vector3 position, float yawRadians = 0f, ZoneFaction faction = ZoneFaction.Alliance)
    {
        // An unknown key yields null instead of an exception, so callers must null-check; the same
        // holds for unknown ids below.
        if (!HubModularPrefabCatalog.TryGetByKey(pieceKey, out var spec)) return null;
        return CreateInstance(spec, position, yawRadians, faction);
    }

    /// <summary>Maps a networking protocol block prefab identifier directly to a clone instance coordinate point.</summary>
    public static Node3D? TryCreateById(uint prefabId, Vector3 position, float yawRadians = 0f, ZoneFaction faction = ZoneFaction.Alliance)
    {
        if (!HubModularPrefabCatalog.TryGetById(prefabId, out var spec)) return null;
        return CreateInstance(spec, position, yawRadians, faction);
    }

    /// <summary>Builds a modular piece node with its visual model (or procedural fallback) and an optional static collider.</summary>
    public static Node3D CreateInstance(
        HubModularPrefabSpec spec,
        Vector3 position,
        float yawRadians = 0f,
        ZoneFaction faction = ZoneFaction.Alliance)
    {
        var root = new Node3D
        {
            Name = $"Modular_{spec.PieceKey}",
            Position = position,
            Rotation = new Vector3(0f, yawRadians, 0f)
        };

        // Half extents are doubled once and reused by both the fallback mesh and the collider box,
        // e.g. (1, 1.5, 0.5) becomes (2, 3, 1).
        var fullSize = new Vector3(
            spec.ColliderHalfExtents.X * 2f,
            spec.ColliderHalfExtents.Y * 2f,
            spec.ColliderHalfExtents.Z * 2f);

        // 1. Try Loading glTF Package Visual Scene
        var glTfModelInstance = TryInstantiateGlTfScene(spec.ResourcePath);
        if (glTfModelInstance != null)
        {
            glTfModelInstance.Name = "VisualModel";
            root.AddChild(glTfModelInstance, false, Node.InternalMode.Disabled);
        }
        else
        {
            // 2. Stamp Deterministic Faction-Tinted Procedural Mesh Fallback
            var fallbackMesh = CreateProceduralFallbackMesh(spec.Category, fullSize, faction);
            fallbackMesh.Name = "FallbackMesh";
            // Procedural meshes are centred on their origin, so raising by the Y half extent puts
            // the base on the root's origin: with half height 1.5 the mesh spans 0 to 3.
            fallbackMesh.Position = new Vector3(0f, spec.ColliderHalfExtents.Y, 0f);
            root.AddChild(fallbackMesh, false, Node.InternalMode.Disabled);
        }

        // 3. Attach Solid Static Collider
        if (spec.HasStaticCollider)
        {
            var staticBody = new StaticBody3D { Name = "StaticColliderBody" };
            // Offset by the same half height as the fallback mesh so the collider's base also
            // rests at the root origin.
            var collisionShape = new CollisionShape3D
            {
                Name = "CollisionShape3D",
                Shape = new BoxShape3D { Size = fullSize },
                Position = new Vector3(0f, spec.ColliderHalfExtents.Y, 0f)
            };
            staticBody.AddChild(collisionShape, false, Node.InternalMode.Disabled);
            root.AddChild(staticBody, false, Node.InternalMode.Disabled);
        }

        return root;
    }

    private static Node3D? TryInstantiateGlTfScene(string resourcePath)
    {
        // An empty path bypasses the cache entirely, so no empty-string entry is ever stored.
        if (string.IsNullOrEmpty(resourcePath)) return null;

        if (!SceneCache.TryGetValue(resourcePath, out var packedScene))
        {
            // Checking Exists first means a path with no resource resolves to null and is cached
            // as such.
            packedScene = ResourceLoader.Exists(resourcePath) ? GD.Load<PackedScene>(resourcePath) : null;
            SceneCache[resourcePath] = packedScene;
        }

        return packedScene?.Instantiate<Node3D>();
    }

    private static MeshInstance3D CreateProceduralFallbackMesh(
        HubModularPieceCategory category,
        Vector3 fullSize,
        ZoneFaction faction)
    {
        var trimMaterial = GetOrCreateFactionTrimMaterial(category, faction);

        // Picks a shape by category; unlisted categories fall back to a box. Cylinder radius is
        // half the smaller horizontal size, floored at 0.1: fullSize (2, 3, 1) gives radius 0.5
        // and height 3, while (0.1, 3, 0.1) gives 0.1.
        Mesh mesh = category switch
        {
            HubModularPieceCategory.Foundation or HubModularPieceCategory.FloorPlate => new BoxMesh { Size = fullSize, Material = trimMaterial },
            HubModularPieceCategory.CatwalkStair => new PrismMesh { Size = fullSize, Material = trimMaterial },
            HubModularPieceCategory.StructuralColumn or HubModularPieceCategory.Decorative => new CylinderMesh
            {
                TopRadius = Mathf.Max(0.1f, Mathf.Min(fullSize.X, fullSize.Z) * 0.5f),
                BottomRadius = Mathf.Max(0.1f, Mathf.Min(fullSize.X, fullSize.Z) * 0.5f),
                Height = Mathf.Max(0.1f, fullSize.Y),
                Material = trimMaterial
            },
            _ => new BoxMesh { Size = fullSize, Material = trimMaterial }
        };

        return new MeshInstance3D { Mesh = mesh };
    }

    private static StandardMaterial3D GetOrCreateFactionTrimMaterial(
        HubModularPieceCategory category,
        ZoneFaction faction)
    {
        var key = (category, faction);
        if (MaterialCache.TryGetValue(key, out var cached)) return cached;

        // The faction colour only feeds emission; any faction besides the two named ones gets the
        // third colour.
        var factionAccent = faction switch
        {
            ZoneFaction.Alliance => new Color(0f, 0.941f, 1f, 1.0f),
            ZoneFaction.Horde => new Color(1f, 0.231f, 0.188f, 1.0f),
            _ => new Color(0f, 0.902f, 0.463f, 1.0f)
        };

        var baseColor = category switch
        {
            HubModularPieceCategory.Foundation => new Color(0.039f, 0.078f, 0.141f, 1.0f),
            HubModularPieceCategory.BulkheadWall => new Color(0.05f, 0.07f, 0.11f, 1.0f),
            HubModularPieceCategory.StructuralColumn => new Color(0.08f, 0.10f, 0.15f, 1.0f),
            HubModularPieceCategory.FloorPlate => new Color(0.11f, 0.14f, 0.20f, 1.0f),
            HubModularPieceCategory.TerminalKiosk or HubModularPieceCategory.BreakoutRoom => new Color(0.12f, 0.18f, 0.26f, 1.0f),
            _ => new Color(0.09f, 0.11f, 0.16f, 1.0f)
        };

        var material = new StandardMaterial3D
        {
            AlbedoColor = baseColor,
            Metallic = 0.8f,
            Roughness = 0.38f,
            EmissionEnabled = category is HubModularPieceCategory.FloorPlate or HubModularPieceCategory.TerminalKiosk or HubModularPieceCategory.BreakoutRoom or HubModularPieceCategory.LightingFixture,
            Emission = factionAccent,
            EmissionEnergyMultiplier = category == HubModularPieceCategory.TerminalKiosk ? 1.8f : 0.65f
        };

        // Stored before returning, so the next request for the same pair returns this very
        // instance.
        MaterialCache[key] = material;
        return material;
    }
}
