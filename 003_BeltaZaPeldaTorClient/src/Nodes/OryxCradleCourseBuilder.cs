/*
 * Builds a Godot 3D scene in code: a procedural sky environment, the player craft with a hitbox,
 * two alternative hull visuals and a chase camera, and a flight course made of a ground deck, lane
 * strips and ring gates. Each public method adds its nodes under the given parent. Only the
 * player-frame builder returns handles, packing the hull root, both visual roots, the turret pivot
 * and the camera into a PlayerFrameVisualRig. Every mesh goes through CreateMesh. Each material is
 * created per call and shared only by the meshes of that builder.
 */
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

internal static class OryxCradleCourseBuilder
{
  public static void BuildEnvironment(Node3D parent)
  {
    var sky = new ProceduralSkyMaterial
    {
      SkyTopColor = new Color(0.02f, 0.05f, 0.11f, 1.0f),
      SkyHorizonColor = new Color(0.05f, 0.14f, 0.24f, 1.0f),
      GroundBottomColor = new Color(0.01f, 0.02f, 0.05f, 1.0f),
      GroundHorizonColor = new Color(0.04f, 0.11f, 0.2f, 1.0f)
    };

    var env = new Godot.Environment
    {
      BackgroundMode = Godot.Environment.BGMode.Sky,
      Sky = new Sky { SkyMaterial = sky },
      AmbientLightSource = Godot.Environment.AmbientSource.Sky,
      AmbientLightEnergy = 0.85f,
      GlowEnabled = true,
      GlowIntensity = 0.6f
    };

    // The sky colours also drive ambient light through AmbientSource.Sky. Each call adds another
    // WorldEnvironment node.
    parent.AddChild(new WorldEnvironment { Environment = env });
  }

  public static PlayerFrameVisualRig BuildPlayerFrameAndCamera(Node3D parent)
  {
    var hullRoot = new Node3D { Name = "PlayerFrameHullRoot" };
    parent.AddChild(hullRoot);

    var hitboxArea = new Area3D { Name = "PlayerFrameHitboxArea" };
    // The sphere is centred on the hull root. The wing tips at x ±3.8 and the visor front at z
    // 3.45 fall inside its radius of 4.
    hitboxArea.AddChild(new CollisionShape3D { Shape = new SphereShape3D { Radius = 4.0f } });
    hullRoot.AddChild(hitboxArea);

    var iFrameVisual = BuildIFrameVisual(hullRoot);
    var (aFrameVisual, turretRoot) = BuildAFrameVisual(hullRoot);
    // Both visuals hang under the hull root, so they move with the hitbox. The I-frame starts
    // visible and the A-frame starts hidden.
    aFrameVisual.Visible = false;

    var camera = new Camera3D
    {
      Name = "OryxChaseCamera3D",
      Fov = 75f,
      Far = 15000f,
      Current = true
    };
    // The camera is parented to the parent, not the hull root, so it does not inherit the hull's
    // transform. Current = true makes it the active camera once it is in the tree.
    parent.AddChild(camera);

    return new PlayerFrameVisualRig(hullRoot, iFrameVisual, aFrameVisual, turretRoot, camera, new Camera.FlightCameraGameFeelRig());
  }

  private static Node3D BuildIFrameVisual(Node3D parent)
  {
    var root = new Node3D { Name = "IFrameVisualRoot" };
    parent.AddChild(root);

    var hullMaterial = CreateMaterial(new Color(0.08f, 0.14f, 0.24f, 1.0f), metallic: 0.75f, roughness: 0.28f);
    var visorMaterial = CreateEmissiveMaterial(new Color(0.0f, 0.94f, 1.0f, 1.0f), 2.8f);

    // Triangular hull (prism laid flat)
    var hull = new PrismMesh
    {
      Size = new Vector3(2.2f, 6.5f, 1.1f)
    };
    // Rotating −90° about X maps the prism's +Y apex to −Z. The 6.5 length spans z −3.25 to 3.25
    // and the 1.1 depth becomes the height.
    root.AddChild(CreateMesh(hull, hullMaterial, Vector3.Zero, new Vector3(-90f, 0f, 0f)));

    // Canard wings
    root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(7.6f, 0.18f, 2.6f) }, hullMaterial, new Vector3(0f, 0f, 0.8f)));

    // Cockpit visor
    root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(1.6f, 0.35f, 0.4f) }, visorMaterial, new Vector3(0f, 0f, 3.25f)));

    return root;
  }

  /// <summary>
  /// The barrels and core strip are children of the turret pivot, so rotating the returned
  /// turretRoot swings them together.
  /// </summary>
  private static (Node3D aFrameRoot, Node3D turretRoot) BuildAFrameVisual(Node3D parent)
  {
    var root = new Node3D { Name = "AFrameVisualRoot" };
    parent.AddChild(root);

    var hullMaterial = CreateMaterial(new Color(0.12f, 0.16f, 0.24f, 1.0f), metallic: 0.85f, roughness: 0.38f);
    var tankMaterial = CreateMaterial(new Color(0.05f, 0.07f, 0.1f, 1.0f), metallic: 0.45f, roughness: 0.85f);
    var turretMaterial = CreateEmissiveMaterial(new Color(1.0f, 0.72f, 0.18f, 1.0f), 2.6f);

    // Tank body (wide flat hull)
    root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(3.2f, 1.1f, 5.0f) }, hullMaterial, new Vector3(0f, 0.4f, 0f)));

    // Left track pod
    root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(0.85f, 0.95f, 5.4f) }, tankMaterial, new Vector3(-1.9f, 0.15f, 0f)));

    // Right track pod
    root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(0.85f, 0.95f, 5.4f) }, tankMaterial, new Vector3(1.9f, 0.15f, 0f)));

    // Turret pivot root
    var turretRoot = new Node3D
    {
      Name = "TurretRoot",
      Position = new Vector3(0f, 0.95f, -0.4f)
    };
    root.AddChild(turretRoot);

    // Mounting cylinder
    turretRoot.AddChild(CreateMesh(new CylinderMesh { TopRadius = 1.1f, BottomRadius = 1.3f, Height = 0.5f }, hullMaterial, new Vector3(0f, 0.25f, 0f)));

    // Artillery barrels
    turretRoot.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(0.24f, 0.24f, 4.4f) }, hullMaterial, new Vector3(-0.45f, 0.35f, -2.2f)));
    // Each barrel is 4.4 long and centred at z −2.2, so it runs from the pivot forward to z −4.4.
    turretRoot.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(0.24f, 0.24f, 4.4f) }, hullMaterial, new Vector3(0.45f, 0.35f, -2.2f)));

    // Glowing turret core strip
    turretRoot.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(1.2f, 0.16f, 0.8f) }, turretMaterial, new Vector3(0f, 0.55f, 0.2f)));

    return (root, turretRoot);
  }

  public static void BuildObstacleRingCourse(Node3D parent)
  {
    // 1. Solid ground deck with collision
    var groundBody = new StaticBody3D { Name = "RunwayGroundDeck" };
    // The collision box and the visible mesh share the same size and position. The deck top is at
    // y −19 and it spans z −4500 to 1500.
    groundBody.AddChild(new CollisionShape3D
    {
      Shape = new BoxShape3D { Size = new Vector3(500f, 2f, 6000f) },
      Position = new Vector3(0f, -20.0f, -1500f)
    });

    var groundMaterial = CreateMaterial(new Color(0.06f, 0.09f, 0.16f, 1.0f), metallic: 0.65f, roughness: 0.45f);
    groundBody.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(500f, 2f, 6000f) }, groundMaterial, new Vector3(0f, -20.0f, -1500f)));
    parent.AddChild(groundBody);

    // 2. Wide floor cap below the ground deck
    var spaceVoidMaterial = CreateMaterial(new Color(0.02f, 0.04f, 0.07f, 1.0f), metallic: 0.1f, roughness: 0.95f);
    // The cap's top at y −24 sits below the deck's bottom at −21. It has no collision.
    parent.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(3000f, 4f, 9000f) }, spaceVoidMaterial, new Vector3(0f, -26.0f, -1500f)));

    // 3. Glowing lane guide strips
    var stripMaterial = CreateEmissiveMaterial(new Color(0f, 0.94f, 1f, 1f), 2.4f);
    var sideMaterial = CreateEmissiveMaterial(new Color(1f, 0.72f, 0.18f, 1f), 2.0f);

    // There are 40 strips, one every 120 units from z 0 to −4680. At y −18.95 with a thickness of
    // 0.1, each strip rests on the deck top at −19.
    for (int i = 0; i < 40; i++)
    {
      var zPos = -i * 120f;
      parent.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(2.5f, 0.1f, 36f) }, stripMaterial, new Vector3(0f, -18.95f, zPos)));

      // Side reflector pylons
      parent.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(1.2f, 0.8f, 1.2f) }, sideMaterial, new Vector3(-245f, -18.6f, zPos)));
      // The pylons at x ±245 stay inside the deck's half-width of 250. Their bottoms are also at
      // −19.
      parent.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(1.2f, 0.8f, 1.2f) }, sideMaterial, new Vector3(245f, -18.6f, zPos)));
    }

    // 4. Glowing ring gates hovering over the track
    var ringMaterial = CreateEmissiveMaterial(new Color(0f, 0.85f, 1f, 1f), 2.2f);
    // One torus mesh is shared by all 12 gate instances.
    var torus = new TorusMesh { InnerRadius = 22f, OuterRadius = 25f, Rings = 48, RingSegments = 24 };

    for (int g = 1; g <= 12; g++)
    {
      var zPos = -g * 180f;
      // For g = 1: z is −180, x is sin(0.55)·95 ≈ 49.7 and y is 40 + cos(0.45)·35 ≈ 71.5. Across
      // the gates x stays within ±95 and y stays within 5 to 75.
      float offsetX = Mathf.Sin(g * 0.55f) * 95f;
      float heightY = 40.0f + Mathf.Cos(g * 0.45f) * 35f;

      // The 90° rotation about X turns the torus axis from Y to Z, so each ring stands upright
      // facing along the track.
      var gate = CreateMesh(torus, ringMaterial, new Vector3(offsetX, heightY, zPos), new Vector3(90f, 0f, 0f));
      // D2 pads the number to two digits, giving names 01 through 12.
      gate.Name = $"CourseRingGate_{g:D2}";
      parent.AddChild(gate);
    }
  }

  /// <summary>
  /// When rotationDegrees is null, the instance keeps its default zero rotation. MaterialOverride
  /// applies the material to every surface of the mesh.
  /// </summary>
  private static MeshInstance3D CreateMesh(
    Mesh mesh,
    Material material,
    Vector3 position,
    Vector3? rotationDegrees = null)
  {
    var meshInstance = new MeshInstance3D
    {
      Mesh = mesh,
      MaterialOverride = material,
      Position = position
    };

    if (rotationDegrees.HasValue)
    {
      meshInstance.RotationDegrees = rotationDegrees.Value;
    }

    return meshInstance;
  }

  private static StandardMaterial3D CreateMaterial(Color albedo, float metallic, float roughness)
  {
    return new StandardMaterial3D
    {
      AlbedoColor = albedo,
      Metallic = metallic,
      Roughness = roughness
    };
  }

  /// <summary>
  /// The emission colour matches the albedo, and the energy scales its brightness. With glow
  /// enabled in the environment, these surfaces bloom.
  /// </summary>
  private static StandardMaterial3D CreateEmissiveMaterial(Color color, float energy)
  {
    return new StandardMaterial3D
    {
      AlbedoColor = color,
      EmissionEnabled = true,
      Emission = color,
      EmissionEnergyMultiplier = energy
    };
  }
}
