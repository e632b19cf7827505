/*
 * Builds the hub's lighting from the current profile when the node enters the tree, then animates
 * runway beacons every frame. _Ready converts the profile's two hex colors and passes them to
 * three builders that add district fixtures, runway beacons and one particle emitter as children.
 * The beacon builder stores each beacon's light and lens material in two fixed arrays, which
 * _Process reads to brighten one beacon and dim the rest. Setting Profile after _Ready affects
 * only what _Process reads, such as beacon count and energy; nodes that were already built are not
 * rebuilt.
 */
using System;
using BeltaZa.PeldaTor.Core.Hubs;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

/// <summary>
/// Clustered district fixtures. Floor beacons use authored lamp meshes, district lights use OmniLight3D and SpotLight3D,
/// and GPU particles follow the profile's particle theme. Includes subtle sequential
/// emission choreography across runway beacons.
/// </summary>
public partial class HubAtmosphereLightingNode : Node3D
{
    /// <summary>
    /// The length of 8 caps the beacon count whatever the profile asks for. Slots past the built
    /// count stay null.
    /// </summary>
    private readonly OmniLight3D[] _runwayBeaconLights = new OmniLight3D[8];
    private readonly StandardMaterial3D[] _runwayBeaconMaterials = new StandardMaterial3D[8];
    /// <summary>
    /// This is used when Profile is not assigned before _Ready runs.
    /// </summary>
    private HubAtmosphereProfile _profile = HubAtmosphereProfile.AeroBaseApex;
    /// <summary>
    /// Sums frame deltas from the first _Process call and drives which beacon is active.
    /// </summary>
    private float _elapsedSeconds;

    public HubAtmosphereProfile Profile
    {
        get => _profile;
        // Assigning here only swaps the reference; no child nodes are recreated.
        set => _profile = value;
    }

    public byte ActiveBeaconIndex { get; private set; }

    /// <summary>
    /// Null until _Ready has run BuildAtmosphericGpuParticles.
    /// </summary>
    public GpuParticles3D? AtmosphericParticles { get; private set; }

    public override void _Ready()
    {
        Color primaryColor = HubConcourseArchitectureBuilder.ColorFromRgbHex(_profile.PrimaryLightColorHex);
        Color secondaryColor = HubConcourseArchitectureBuilder.ColorFromRgbHex(_profile.SecondaryLightColorHex);

        BuildDistrictLightFixtures(primaryColor, secondaryColor);
        BuildSequentialRunwayStripBeacons(primaryColor);
        BuildAtmosphericGpuParticles(primaryColor, secondaryColor);
    }

    public override void _Process(double delta)
    {
        _elapsedSeconds += (float)delta;

        // This uses the same clamp as the builder so indexes stay inside the arrays. For example,
        // a profile count of 12 becomes 8, and a count of 0 skips the loop.
        byte beaconMax = Math.Min(_profile.RunwayStripBeaconCount, (byte)_runwayBeaconLights.Length);
        ActiveBeaconIndex = HubAtmosphereProfile.ComputeActiveBeaconIndex(_elapsedSeconds, beaconMax, 3f);

        for (int beaconIndex = 0; beaconIndex < beaconMax; beaconIndex++)
        {
            bool isActive = beaconIndex == ActiveBeaconIndex;
            // With OmniLightEnergy 2, the active beacon gets 4.4 and every other beacon gets 0.7.
            float lightEnergy = isActive ? _profile.OmniLightEnergy * 2.2f : _profile.OmniLightEnergy * 0.35f;

            // Guards against empty slots, for example when a later profile reports more beacons
            // than _Ready built.
            if (_runwayBeaconLights[beaconIndex] is OmniLight3D light)
            {
                light.LightEnergy = lightEnergy;
            }

            if (_runwayBeaconMaterials[beaconIndex] is StandardMaterial3D material)
            {
                // Lens glow uses fixed multipliers that do not depend on the profile.
                material.EmissionEnergyMultiplier = isActive ? 3.2f : 0.45f;
            }
        }
    }

    private void BuildDistrictLightFixtures(Color primaryColor, Color secondaryColor)
    {
        // Concourse corners + district clusters.
        AttachLightProp("Prop_Light_Corner", new Vector3(-8f, 6.5f, -8f), 0f);
        AttachLightProp("Prop_Light_Corner", new Vector3(8f, 6.5f, -8f), Mathf.Pi / 2f);

        // CreateSpotFixture tilts every spotlight to point straight down, so this one lights the
        // floor beneath it.
        AddChild(CreateSpotFixture("SpotLight_DrydockOverhead", new Vector3(0f, 12f, 0f), primaryColor, _profile.OmniLightEnergy * 2.4f, 34f));

        AttachLightProp("Prop_Light_Wide", new Vector3(0f, 8.5f, -18f), 0f);
        AddChild(CreateOmniFixture("OmniLight_CommandPromenade", new Vector3(0f, 8f, -18f), primaryColor, _profile.OmniLightEnergy));

        AttachLightProp("Prop_Light_Wide", new Vector3(0f, 6.5f, -28f), 0f);
        AddChild(CreateSpotFixture("SpotLight_WarRoomHolotable", new Vector3(0f, 9.5f, -28f), primaryColor, _profile.OmniLightEnergy * 1.9f, 26f));

        AttachLightProp("Prop_Light_Wide", new Vector3(16f, 5.2f, -6f), -Mathf.Pi / 2f);
        AttachLightProp("Prop_Light_Wide", new Vector3(16f, 5.2f, 6f), -Mathf.Pi / 2f);
        // The merchant row and the refinery use a lightened secondary color, while the other
        // fixtures use the primary color.
        AddChild(CreateOmniFixture("OmniLight_MerchantRow", new Vector3(15f, 4.8f, 0f), secondaryColor.Lightened(0.35f), _profile.OmniLightEnergy * 1.15f));

        AttachLightProp("Prop_Light_Corner", new Vector3(38f, 6f, 0f), Mathf.Pi / 2f);
        AddChild(CreateOmniFixture("OmniLight_FiringRange", new Vector3(38f, 5.5f, 0f), primaryColor, _profile.OmniLightEnergy * 1.25f));

        AttachLightProp("Prop_Light_Corner", new Vector3(-38f, 6f, 0f), -Mathf.Pi / 2f);
        AddChild(CreateOmniFixture("OmniLight_RefineryForge", new Vector3(-38f, 5.5f, 0f), secondaryColor.Lightened(0.25f), _profile.OmniLightEnergy * 1.45f));
    }

    private void BuildSequentialRunwayStripBeacons(Color primaryColor)
    {
        byte beaconCount = Math.Min(_profile.RunwayStripBeaconCount, (byte)_runwayBeaconLights.Length);
        for (int beaconIndex = 0; beaconIndex < beaconCount; beaconIndex++)
        {
            // Beacons zigzag down the negative Z axis. Index 0 sits at (-4.5, -6), index 1 at
            // (4.5, -11.5) and index 3 at (4.5, -22.5).
            float spanZ = -6f - beaconIndex * 5.5f;
            float spanX = beaconIndex % 2 == 0 ? -4.5f : 4.5f;
            Vector3 beaconPosition = new(spanX, 0.12f, spanZ);

            Node3D beaconMount = new()
            {
                Name = $"RunwayStripBeacon_{beaconIndex}",
                Position = beaconPosition,
            };

            // The lamp mesh is optional. If the key yields null, the beacon still gets its lens
            // and light.
            Node3D? floorLamp = HubModularPrefabBuilder.TryCreateByKey("Prop_Light_Floor", Vector3.Zero, 0f, _profile.Faction);
            if (floorLamp is not null)
            {
                beaconMount.AddChild(floorLamp);
            }

            // Each beacon gets its own material so _Process can set its emission without touching
            // the others.
            StandardMaterial3D emissiveMaterial = new()
            {
                AlbedoColor = primaryColor,
                EmissionEnabled = true,
                Emission = primaryColor,
                EmissionEnergyMultiplier = 1.0f,
            };
            _runwayBeaconMaterials[beaconIndex] = emissiveMaterial;

            MeshInstance3D emissiveLens = new()
            {
                Name = "BeaconLensMesh",
                Position = new Vector3(0f, 0.12f, 0f),
                Mesh = new BoxMesh
                {
                    Size = new Vector3(0.55f, 0.08f, 0.24f),
                    Material = emissiveMaterial,
                },
            };
            beaconMount.AddChild(emissiveLens);

            // The 9.5 range below replaces the profile range that CreateOmniFixture sets.
            OmniLight3D beaconLight = CreateOmniFixture($"BeaconOmni_{beaconIndex}", new Vector3(0f, 0.35f, 0f), primaryColor, _profile.OmniLightEnergy);
            beaconLight.OmniRange = 9.5f;
            _runwayBeaconLights[beaconIndex] = beaconLight;
            beaconMount.AddChild(beaconLight);

            AddChild(beaconMount);
        }
    }

    private void BuildAtmosphericGpuParticles(Color primaryColor, Color secondaryColor)
    {
        // Any theme other than the two named ones falls back to the holo-mote name. The gravity
        // switch below uses the same fallback.
        string particleNodeName = _profile.ParticleTheme switch
        {
            HubParticleThemeKind.CryoCoolantAndDust => "CryoCoolantMistParticles",
            HubParticleThemeKind.SmeltingEmbersAndSteam => "SmeltingEmberSteamParticles",
            _ => "HoloDataMoteParticles",
        };

        // Cryo particles sink slowly, embers rise fastest and the default motes drift gently
        // upward.
        Vector3 gravity = _profile.ParticleTheme switch
        {
            HubParticleThemeKind.CryoCoolantAndDust => new Vector3(0f, -0.35f, 0f),
            HubParticleThemeKind.SmeltingEmbersAndSteam => new Vector3(0f, 1.45f, 0f),
            _ => new Vector3(0f, 0.28f, 0f),
        };

        // Only the smelting theme tints particles with the secondary color.
        Color tintColor = _profile.ParticleTheme == HubParticleThemeKind.SmeltingEmbersAndSteam ? secondaryColor.Lightened(0.2f) : primaryColor;

        ParticleProcessMaterial processMaterial = new()
        {
            EmissionShape = ParticleProcessMaterial.EmissionShapeEnum.Box,
            EmissionBoxExtents = new Vector3(36f, 8f, 36f),
            Gravity = gravity,
            InitialVelocityMin = 0.25f,
            InitialVelocityMax = 1.15f,
            ScaleMin = 0.6f,
            ScaleMax = 1.4f,
            Color = new Color(tintColor.R, tintColor.G, tintColor.B, 0.65f),
        };

        // Alpha 0.65 matches the process color. Particles fade out between 42 and 65 units from
        // the camera and soften where they meet nearby geometry.
        StandardMaterial3D drawMaterial = new()
        {
            Transparency = BaseMaterial3D.TransparencyEnum.Alpha,
            ShadingMode = BaseMaterial3D.ShadingModeEnum.Unshaded,
            AlbedoColor = new Color(tintColor.R, tintColor.G, tintColor.B, 0.65f),
            EmissionEnabled = true,
            Emission = tintColor,
            EmissionEnergyMultiplier = 1.8f,
            ProximityFadeEnabled = true,
            ProximityFadeDistance = 0.8f,
            DistanceFadeMode = BaseMaterial3D.DistanceFadeModeEnum.PixelAlpha,
            DistanceFadeMinDistance = 42f,
            DistanceFadeMaxDistance = 65f,
        };

        GpuParticles3D particles = new()
        {
            Name = particleNodeName,
            Position = new Vector3(0f, 5.5f, -10f),
            Amount = Math.Max(8, (int)_profile.ParticleEmissionRatePerSec),
            Lifetime = 4.0,
            Preprocess = 1.0,
            Emitting = true,
            ProcessMaterial = processMaterial,
            DrawPass1 = new BoxMesh
            {
                Size = new Vector3(0.1f, 0.1f, 0.1f),
                Material = drawMaterial,
            },
        };

        // The emitter is exposed through this property before it is added as a child.
        AtmosphericParticles = particles;
        AddChild(AtmosphericParticles);
    }

    private void AttachLightProp(string pieceKey, Vector3 position, float yawRad)
    {
        // A null result, such as an unknown key, is skipped, so no prop appears at that spot.
        Node3D? instance = HubModularPrefabBuilder.TryCreateByKey(pieceKey, position, yawRad, _profile.Faction);
        if (instance is not null)
        {
            AddChild(instance);
        }
    }

    private OmniLight3D CreateOmniFixture(string name, Vector3 position, Color color, float energy)
    {
        OmniLight3D light = new()
        {
            Name = name,
            Position = position,
        };
        light.LightColor = color;
        light.LightEnergy = energy;
        // District omni lights take their range from the profile, and runway beacons override it
        // afterwards.
        light.OmniRange = _profile.OmniLightRangeMeters;
        light.DistanceFadeEnabled = true;
        // Lights begin fading at 48 units and are fully faded by 66.
        light.DistanceFadeBegin = 48.0f;
        light.DistanceFadeLength = 18.0f;
        return light;
    }

    /// <summary>
    /// Static because, unlike CreateOmniFixture, it reads no profile state; the caller supplies the
    /// range.
    /// </summary>
    private static SpotLight3D CreateSpotFixture(string name, Vector3 position, Color color, float energy, float range)
    {
        SpotLight3D light = new()
        {
            Name = name,
            Position = position,
            Rotation = new Vector3(-Mathf.Pi / 2f, 0f, 0f),
        };
        light.LightColor = color;
        light.LightEnergy = energy;
        light.SpotRange = range;
        // Every spot fixture uses the same 42-degree cone; only the range and energy differ
        // between them.
        light.SpotAngle = 42f;
        light.DistanceFadeEnabled = true;
        light.DistanceFadeBegin = 52.0f;
        light.DistanceFadeLength = 20.0f;
        return light;
    }
}
