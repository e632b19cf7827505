using System.Collections.Generic;
using BeltaZa.PeldaTor.Core.LiveOps;
using Godot;

namespace BeltaZa.PeldaTor.Client.LiveOps;

/// <summary>
/// Visual decorations wrapper for active live ops events.
/// Constructs festive arrays of colored low-poly fairy lights along runways/trees
/// and spawns the event Warp Gate programmatically for the active theme.
/// </summary>
public partial class SeasonalThemeDecoratorNode : Node3D
{
    [Export] public SeasonalEventKind ActiveTheme
    {
        get => _activeTheme;
        // Assigning the property always rebuilds the scene, even when the value is unchanged, so
        // setting the current theme again clears and respawns every decoration.
        set => SetTheme(value);
    }

    public SeasonalWarpPortalNode? ActivePortal => _activePortal;

    private readonly List<Node3D> _spawnedDecorations = new();
    private SeasonalWarpPortalNode? _activePortal;
    private SeasonalEventKind _activeTheme = SeasonalEventKind.None;

    public void SetTheme(SeasonalEventKind theme)
    {
        _activeTheme = theme;
        // The old set is cleared before the new one is built, so switching themes never leaves
        // lights, tree or portal from the previous season behind.
        ClearDecorations();

        switch (theme)
        {
            case SeasonalEventKind.WinterFest:
                ApplyWinterFestDecorations();
                break;
            case SeasonalEventKind.Halloween:
                ApplyHalloweenDecorations();
                break;
            default:
                // Standard clean layout
                break;
        }
    }

    public void ToggleThemePreview()
    {
        // The preview cycle is None, WinterFest, Halloween, then back to None; any other theme
        // also jumps to None.
        SeasonalEventKind nextTheme = _activeTheme switch
        {
            SeasonalEventKind.None => SeasonalEventKind.WinterFest,
            SeasonalEventKind.WinterFest => SeasonalEventKind.Halloween,
            _ => SeasonalEventKind.None
        };

        SetTheme(nextTheme);
    }

    private void ClearDecorations()
    {
        foreach (var decoration in _spawnedDecorations)
        {
            // QueueFree frees each node at the end of the frame, so the old nodes stay in the tree
            // until then while the new set is already added.
            decoration?.QueueFree();
        }
        _spawnedDecorations.Clear();
        // After clearing, ActivePortal is null until a theme that spawns a portal is applied.
        _activePortal = null;
    }

    // --- WINTER FEST SEASONAL SET ---
    // Stratos hub runway/tree strings (Red/Green) + Glacial Hollows event gate decoration
    private void ApplyWinterFestDecorations()
    {
        // 1. Stratos Hub Decor: Festive Pine Wishing Tree
        var treePos = new Vector3(0f, 12f, -250f);
        BuildRunwayStringLights(new Color(1.0f, 0.15f, 0.15f, 1.0f), new Color(0.15f, 1.0f, 0.25f, 1.0f)); // Red and Green string lights
        BuildFestiveTree(treePos);

        // 2. Spawn Warp Portal Gate for the event
        _activePortal = new SeasonalWarpPortalNode { Name = "WinterFestPortal" };
        AddChild(_activePortal);
        // Initialize sets GlobalPosition, so the portal must already be in the tree; it is added
        // as a child first.
        _activePortal.Initialize(new Vector3(0, 35, -480), SeasonalEventKind.WinterFest);
        // The portal is tracked with the other decorations so the next theme change frees it too.
        _spawnedDecorations.Add(_activePortal);
    }

    // --- HALLOWEEN SEASONAL SET ---
    // Stratos hub runway strings (Orange/Purple) + Phantom Asteroid Belt event gate
    private void ApplyHalloweenDecorations()
    {
        BuildRunwayStringLights(new Color(1.0f, 0.5f, 0.05f, 1.0f), new Color(0.6f, 0.1f, 1.0f, 1.0f)); // Orange and Purple string lights

        _activePortal = new SeasonalWarpPortalNode { Name = "HalloweenPortal" };
        AddChild(_activePortal);
        _activePortal.Initialize(new Vector3(0, 35, -480), SeasonalEventKind.Halloween);
        _spawnedDecorations.Add(_activePortal);
    }

    private void BuildRunwayStringLights(Color primaryColor, Color secondaryColor)
    {
        // One mesh and two materials are shared by all sixteen lights instead of being created per
        // light.
        var sphereMesh = new SphereMesh { Radius = 1.2f, Height = 2.4f, RadialSegments = 8, Rings = 6 };
        var primaryMat = new StandardMaterial3D { AlbedoColor = primaryColor, EmissionEnabled = true, Emission = primaryColor * 2.0f };
        var secondaryMat = new StandardMaterial3D { AlbedoColor = secondaryColor, EmissionEnabled = true, Emission = secondaryColor * 2.0f };

        // Build streams of colorful lights hanging along the side aisle boundaries of the runway
        for (int i = 0; i < 8; i++)
        {
            // Eight posts, 50 apart starting at -80, give z = -80, -130, ... down to -430.
            float zPos = -80.0f - (i * 50.0f);
            // Even posts use the primary colour and odd posts the secondary, so the colours
            // alternate down each side.
            var mat = (i % 2 == 0) ? primaryMat : secondaryMat;

            var leftLight = new MeshInstance3D { Mesh = sphereMesh, MaterialOverride = mat, Position = new Vector3(-35f, 16f, zPos) };
            var rightLight = new MeshInstance3D { Mesh = sphereMesh, MaterialOverride = mat, Position = new Vector3(35f, 16f, zPos) };
            AddChild(leftLight);
            AddChild(rightLight);
            _spawnedDecorations.Add(leftLight);
            _spawnedDecorations.Add(rightLight);
        }
    }

    private void BuildFestiveTree(Vector3 position)
    {
        var treeRoot = new Node3D { Position = position };
        
        // Stacked cones for pine tree
        for (int i = 0; i < 3; i++)
        {
            // Tier radii shrink from 9 to 6.5 to 4, and the tiers sit at heights 0, 5.5 and 11.
            float radius = 9.0f - (i * 2.5f);
            var cone = new CylinderMesh { TopRadius = 0.5f, BottomRadius = radius, Height = 8.0f, RadialSegments = 12 };
            var mat = new StandardMaterial3D { AlbedoColor = new Color(0.08f, 0.45f, 0.15f, 1f), Roughness = 0.7f };
            
            var tierMesh = new MeshInstance3D { Mesh = cone, MaterialOverride = mat, Position = new Vector3(0, i * 5.5f, 0) };
            treeRoot.AddChild(tierMesh);
        }

        // Giant Beacon Sphere at the top star peak
        var starMesh = new SphereMesh { Radius = 1.6f, Height = 3.2f };
        var starMat = new StandardMaterial3D { AlbedoColor = new Color(1.0f, 0.85f, 0.15f, 1.0f), EmissionEnabled = true, Emission = new Color(1.0f, 0.85f, 0.15f, 1.0f) * 2.5f };
        // The beacon sits at 18, above the top tier, which reaches about 15 with its 8-high cone
        // centred at 11.
        var starBeacon = new MeshInstance3D { Mesh = starMesh, MaterialOverride = starMat, Position = new Vector3(0, 18f, 0) };
        treeRoot.AddChild(starBeacon);

        AddChild(treeRoot);
        // Only the tree root is tracked; freeing it also frees the tiers and beacon under it.
        _spawnedDecorations.Add(treeRoot);
    }
}
