/*
 * Holds shared StandardMaterial3D instances for hulls, treads, ground and glowing parts, built
 * through two factory methods: one for plain metallic/roughness surfaces and one for emissive
 * ones. Each property is created once and then returns the same instance, so every mesh that uses
 * it shares one material, and changing it affects all of them.
 */
using Godot;

namespace BeltaZa.PeldaTor.Client.Visuals;

/// <summary>
/// Emissive target/runway emissive tactical shaders and materials catalog.
/// Resolves Section 5.5, 5.6 (Thruster Exhaust, target indicator material gaps).
/// </summary>
public static class TacticalMaterialCatalog
{
    /// <summary>
    /// The arguments are albedo, metallic and roughness, with the last two in 0..1; here it is a
    /// highly metallic, fairly smooth light grey.
    /// </summary>
    public static StandardMaterial3D TitaniumHullMaterial { get; } = CreateMaterial(new Color(0.82f, 0.86f, 0.92f), 0.85f, 0.22f);
    public static StandardMaterial3D NavyArmorMaterial { get; } = CreateMaterial(new Color(0.08f, 0.18f, 0.38f), 0.7f, 0.3f);
    public static StandardMaterial3D ArmorChassisMaterial { get; } = CreateMaterial(new Color(0.68f, 0.74f, 0.82f), 0.88f, 0.25f);
    public static StandardMaterial3D TreadMaterial { get; } = CreateMaterial(new Color(0.12f, 0.15f, 0.2f), 0.45f, 0.85f);
    
    // Emissive materials (Section 5.1, 5.2, 5.3, 5.4)
    public static StandardMaterial3D EmissiveCyanMaterial { get; } = CreateEmissiveMaterial(new Color(0f, 0.94f, 1.0f), 3.2f);
    /// <summary>
    /// The energy multiplier scales brightness above the base colour, so amber (2.8) glows a little
    /// less than cyan (3.2).
    /// </summary>
    public static StandardMaterial3D EmissiveAmberMaterial { get; } = CreateEmissiveMaterial(new Color(1.0f, 0.72f, 0.18f), 2.8f);
    public static StandardMaterial3D RunwayTarmacMaterial { get; } = CreateMaterial(new Color(0.06f, 0.09f, 0.16f), 0.65f, 0.45f);
    public static StandardMaterial3D BedrockMaterial { get; } = CreateMaterial(new Color(0.02f, 0.04f, 0.07f), 0.1f, 0.95f);

    /// <summary>
    /// Only albedo, metallic and roughness are set; every other field keeps the StandardMaterial3D
    /// default.
    /// </summary>
    public static StandardMaterial3D CreateMaterial(Color albedo, float metallic, float roughness)
    {
        return new StandardMaterial3D
        {
            AlbedoColor = albedo,
            Metallic = metallic,
            Roughness = roughness
        };
    }

    /// <summary>
    /// The same colour is used for albedo and emission, so the surface keeps its hue while glowing
    /// at the given energy.
    /// </summary>
    public static StandardMaterial3D CreateEmissiveMaterial(Color color, float energy)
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
