using System;
using System.Collections.Generic;
using BeltaZa.PeldaTor.Client.Adapters;
using Godot;

namespace BeltaZa.PeldaTor.Client.Zones;

/// <summary>
/// Asynchronous zone-scene staging service.
/// Runs background asynchronous GLB / .tscn resource streaming via Godot 4 ResourceLoader,
/// caches loaded PackedScenes, and pre-warms shader pipelines for tactical shields/reactors.
/// </summary>
public sealed class ZoneTransitionStagingService
{
    /// <summary>
    /// Keyed by zone id; entries stay until Clear, whether they came from a background load or the
    /// synchronous fallback.
    /// </summary>
    private readonly Dictionary<uint, PackedScene> _preloadedScenes = new();
    /// <summary>
    /// Keyed by resource path rather than zone id, because the threaded loader is polled and
    /// fetched by path.
    /// </summary>
    private readonly HashSet<string> _inFlightRequests = new();

    private const float DefaultPreloadDistanceMeters = 800f;

    public int PreloadedCount => _preloadedScenes.Count;
    public int InFlightCount => _inFlightRequests.Count;

    /// <summary>
    /// Kicks off a background threaded load for the target universe zone scene.
    /// </summary>
    public void RequestPreloadZone(uint zoneId)
    {
        // A zone already cached is never requested again, and a path already in flight is not
        // requested twice.
        if (_preloadedScenes.ContainsKey(zoneId)) return;
        string scenePath = UniverseZoneSceneCatalog.GetZoneScenePath(zoneId);
        if (_inFlightRequests.Contains(scenePath)) return;

        // Only a request the loader accepts is tracked; a failed request leaves nothing pending,
        // so a later call can retry it.
        Error err = ResourceLoader.LoadThreadedRequest(scenePath, cacheMode: ResourceLoader.CacheMode.Reuse);
        if (err == Error.Ok)
        {
            _inFlightRequests.Add(scenePath);
        }
    }

    /// <summary>
    /// Polled from the Godot main-thread _Process to gather finished background threaded loads.
    /// </summary>
    public void UpdateStaging()
    {
        if (_inFlightRequests.Count == 0) return;

        List<string>? completed = null;
        var progress = new Godot.Collections.Array();

        // Removal is deferred to the second loop because a HashSet cannot be modified while it is
        // being enumerated.
        foreach (string path in _inFlightRequests)
        {
            var state = ResourceLoader.LoadThreadedGetStatus(path, progress);
            if (state == ResourceLoader.ThreadLoadStatus.Loaded)
            {
                completed ??= new List<string>();
                completed.Add(path);

                // A finished load that is not a PackedScene is still dropped from tracking but
                // never cached.
                if (ResourceLoader.LoadThreadedGet(path) is PackedScene scene)
                {
                    // The id is recovered by scanning the catalog, so a path outside the scanned
                    // range is cached under zone 0.
                    uint zoneId = ResolveZoneIdFromPath(path);
                    _preloadedScenes[zoneId] = scene;
                }
            }
        }

        if (completed != null)
        {
            foreach (string path in completed)
            {
                _inFlightRequests.Remove(path);
            }
        }
    }

    /// <summary>
    /// Retrieves staged scene if already cached, otherwise falls back to standard main-thread synchronous Load.
    /// </summary>
    public PackedScene? GetOrLoadZoneScene(uint zoneId)
    {
        // Harvests any finished background load first, so a zone that just completed is not loaded
        // a second time synchronously.
        UpdateStaging();
        if (_preloadedScenes.TryGetValue(zoneId, out PackedScene? scene))
        {
            return scene;
        }

        // Sync fallback (occurs on cold zone entry)
        scene = GD.Load<PackedScene>(UniverseZoneSceneCatalog.GetZoneScenePath(zoneId));
        // A failed synchronous load is not cached, so the next call tries again.
        if (scene != null)
        {
            _preloadedScenes[zoneId] = scene;
        }
        return scene;
    }

    /// <summary>
    /// Pre-warms tactical shaders by compiling dummy instances offscreen.
    /// </summary>
    public static void PreWarmShaders(Node parent)
    {
        ArgumentNullException.ThrowIfNull(parent);
        // The staging node keeps the two warm-up meshes in the tree with their materials assigned;
        // it is never removed here, so the caller owns its lifetime.
        var warmRoot = new Node3D
        {
            Name = "ShaderPreWarmStagingNode",
            Visible = true,
            ProcessMode = Node.ProcessModeEnum.Disabled // Render but don't process logic
        };
        parent.AddChild(warmRoot);

        // Pre-warm ShieldRipple.gdshader
        var meshShield = new MeshInstance3D { Mesh = new SphereMesh { Radius = 1.0f } };
        var shieldShader = GD.Load<Shader>("res://Shaders/ShieldRipple.gdshader");
        // A missing shader file leaves the mesh without an override instead of throwing.
        if (shieldShader != null)
        {
            meshShield.MaterialOverride = new ShaderMaterial { Shader = shieldShader };
        }
        warmRoot.AddChild(meshShield);

        // Pre-warm CannonOverheat.gdshader
        var meshCannon = new MeshInstance3D { Mesh = new BoxMesh { Size = new Vector3(0.5f, 0.5f, 2.0f) } };
        var cannonShader = GD.Load<Shader>("res://Shaders/CannonOverheat.gdshader");
        if (cannonShader != null)
        {
            meshCannon.MaterialOverride = new ShaderMaterial { Shader = cannonShader };
        }
        warmRoot.AddChild(meshCannon);
    }

    public void Clear()
    {
        _preloadedScenes.Clear();
        // Requests already handed to the threaded loader keep running; only this service's
        // tracking of them is dropped.
        _inFlightRequests.Clear();
    }

    /// <summary>
    /// Linear scan over ids 0 through 300; the first id whose catalog path matches wins, and no
    /// match returns 0.
    /// </summary>
    private static uint ResolveZoneIdFromPath(string path)
    {
        // Scans the fixed zone id range 0..300
        for (uint id = 0; id <= 300; id++)
        {
            if (UniverseZoneSceneCatalog.GetZoneScenePath(id) == path)
            {
                return id;
            }
        }
        return 0;
    }
}
