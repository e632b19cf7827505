/*
 * Holds a fixed table of 36 airframe visual descriptors and answers lookups into it, either by
 * model id or by the combination of role, archetype line and mark. The record struct carries one
 * entry's data: its identity enums, code name and designation strings, three dimensions in meters,
 * a hardpoint count, two articulation flags and a prose description. The static class keeps every
 * entry in one private array, built once when the type is initialized and never written
 * afterwards. Every lookup walks that array from index 0 and returns the first entry that matches.
 * So the array order decides both which entry wins and what a failed lookup falls back to.
 */
using System;

namespace BeltaZa.PeldaTor.Core.Frames;

/// <summary>
/// Represents the full static visual definitions for all 36 distinct military airframe models across the 4 combat roles, 3 archetype tiers, and 3 Marks of evolution.
/// This catalog acts as a UI and presentation data library.
/// </summary>
public readonly record struct AirframeVisualDescriptor(
    AirframeModelId ModelId,
    FrameRole FrameType,
    FrameArchetypeLine Archetype,
    AirframeMarkVersion MarkVersion,
    string CodeName,
    string Designation,
    float WingspanMeters,
    float LengthMeters,
    float HeightMeters,
    int HardpointMountCount,
    bool HasArticulatedNacelles,
    bool HasArticulatedBombBay,
    string VisualDetailsDescription);

/// <summary>
/// A catalog containing the static details of all 36 distinct military airframe models in PeldaTor.
/// </summary>
public static class AirframeVisualCatalog
{
    /// <summary>
    /// Fixed at 36, which is the number of entries written in the array below. It is a compile-time
    /// constant and is not computed from the array. Adding or removing an entry changes Count but
    /// leaves this value as it is, so any code that sizes buffers or loops from this constant has
    /// to be kept in step with the array by hand.
    /// </summary>
    public const int TotalAirframeModelsCount = 36;

    /// <summary>
    /// Entries sit in four blocks of nine: Interceptor, Bomber, SupportVtol, AssaultHybrid. Each
    /// block holds LightScout, BalancedSuperiority and HeavyStrike, each as Mk1, Mk2, Mk3, so an
    /// entry's index is block×9 + archetype position×3 + mark position (Valkyrie-M: 9+3+1 = 13).
    /// Every Bomber entry sets HasArticulatedBombBay, every SupportVtol entry sets
    /// HasArticulatedNacelles, and no other entry sets either flag. Index 0 must stay Dart Mk1,
    /// because both GetDescriptor overloads return Catalog[0] on a miss.
    /// </summary>
    private static readonly AirframeVisualDescriptor[] Catalog =
    [
        // --- INTERCEPTOR LINE (VX) ---
        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.IFrameDartMk1,
            FrameType: FrameRole.Interceptor,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Dart",
            Designation: "VX-01A Dart Mk.I",
            WingspanMeters: 6.8f,
            LengthMeters: 13.2f,
            HeightMeters: 2.6f,
            HardpointMountCount: 2,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Needle nose, forward canards, single plasma nozzle."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.IFrameDartMk2,
            FrameType: FrameRole.Interceptor,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Dart-S",
            Designation: "VX-01S Dart-S Mk.II",
            WingspanMeters: 7.2f,
            LengthMeters: 13.5f,
            HeightMeters: 2.7f,
            HardpointMountCount: 3,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Reinforced intakes, wingtip vortex fins, twin squadron stripes."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.IFrameDartMk3,
            FrameType: FrameRole.Interceptor,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Dart-Prime",
            Designation: "VX-01P Dart-Prime Mk.III",
            WingspanMeters: 7.6f,
            LengthMeters: 14.0f,
            HeightMeters: 2.8f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Glowing heat vents, animated airbrakes, metallic ace trim."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.IFrameTalonMk1,
            FrameType: FrameRole.Interceptor,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Talon",
            Designation: "VX-02A Talon Mk.I",
            WingspanMeters: 8.4f,
            LengthMeters: 14.8f,
            HeightMeters: 3.0f,
            HardpointMountCount: 3,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Twin-engine variable-geometry wings, canted vertical stabilizers."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.IFrameTalonMk2,
            FrameType: FrameRole.Interceptor,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Talon-V",
            Designation: "VX-02V Talon-V Mk.II",
            WingspanMeters: 8.8f,
            LengthMeters: 15.2f,
            HeightMeters: 3.1f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Extended hardpoint rails, reinforced titanium cowlings."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.IFrameTalonMk3,
            FrameType: FrameRole.Interceptor,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Talon-Apex",
            Designation: "VX-02X Talon-Apex Mk.III",
            WingspanMeters: 9.2f,
            LengthMeters: 15.6f,
            HeightMeters: 3.2f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Reactive armor plating, glowing reactor vents, ace canopy."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.IFrameViperMk1,
            FrameType: FrameRole.Interceptor,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Viper",
            Designation: "SR-01A Viper Mk.I",
            WingspanMeters: 9.6f,
            LengthMeters: 16.0f,
            HeightMeters: 3.2f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Angular delta stealth hull, conformal missile bays."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.IFrameViperMk2,
            FrameType: FrameRole.Interceptor,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Viper-X",
            Designation: "SR-01X Viper-X Mk.II",
            WingspanMeters: 10.0f,
            LengthMeters: 16.4f,
            HeightMeters: 3.3f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Two-tone camouflage, wing vortex generators."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.IFrameViperMk3,
            FrameType: FrameRole.Interceptor,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Viper-Wraith",
            Designation: "SR-01W Viper-Wraith Mk.III",
            WingspanMeters: 10.4f,
            LengthMeters: 16.8f,
            HeightMeters: 3.4f,
            HardpointMountCount: 5,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Vectoring afterburner nozzles, luminescent thermal dissipators."),

        // --- BOMBER LINE (BX) ---
        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.BFrameHarrierMk1,
            FrameType: FrameRole.Bomber,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Harrier",
            Designation: "BX-01A Harrier Mk.I",
            WingspanMeters: 11.2f,
            LengthMeters: 15.4f,
            HeightMeters: 3.6f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: true,
            VisualDetailsDescription: "Inverted gull wings, ventral optical targeting pod, twin turbofans."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.BFrameHarrierMk2,
            FrameType: FrameRole.Bomber,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Harrier-B",
            Designation: "BX-01B Harrier-B Mk.II",
            WingspanMeters: 11.6f,
            LengthMeters: 15.8f,
            HeightMeters: 3.7f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: true,
            VisualDetailsDescription: "Reinforced engine nacelles, high-capacity pylon racks."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.BFrameHarrierMk3,
            FrameType: FrameRole.Bomber,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Harrier-Lance",
            Designation: "BX-01L Harrier-Lance Mk.III",
            WingspanMeters: 12.0f,
            LengthMeters: 16.2f,
            HeightMeters: 3.8f,
            HardpointMountCount: 5,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: true,
            VisualDetailsDescription: "Heavy reactive shielding, dual articulated ventral bomb bays."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.BFrameValkyrieMk1,
            FrameType: FrameRole.Bomber,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Valkyrie",
            Designation: "BX-02A Valkyrie Mk.I",
            WingspanMeters: 14.5f,
            LengthMeters: 17.0f,
            HeightMeters: 4.0f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: true,
            VisualDetailsDescription: "Wide flying-wing silhouette, internal rotary cluster-bomb bay."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.BFrameValkyrieMk2,
            FrameType: FrameRole.Bomber,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Valkyrie-M",
            Designation: "BX-02M Valkyrie-M Mk.II",
            WingspanMeters: 15.0f,
            LengthMeters: 17.5f,
            HeightMeters: 4.1f,
            HardpointMountCount: 5,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: true,
            VisualDetailsDescription: "Wingtip winglets, thermal masking exhaust baffles."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.BFrameValkyrieMk3,
            FrameType: FrameRole.Bomber,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Valkyrie-Storm",
            Designation: "BX-02S Valkyrie-Storm Mk.III",
            WingspanMeters: 15.5f,
            LengthMeters: 18.0f,
            HeightMeters: 4.2f,
            HardpointMountCount: 6,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: true,
            VisualDetailsDescription: "Kinetic absorption plating, triple rotary ordnance bays."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.BFrameBehemothMk1,
            FrameType: FrameRole.Bomber,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Behemoth",
            Designation: "BX-03A Behemoth Mk.I",
            WingspanMeters: 18.0f,
            LengthMeters: 21.0f,
            HeightMeters: 5.2f,
            HardpointMountCount: 6,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: true,
            VisualDetailsDescription: "Heavily armored fuselage, quad thruster nacelles, dorsal point-defense."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.BFrameBehemothMk2,
            FrameType: FrameRole.Bomber,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Behemoth-G",
            Designation: "BX-03G Behemoth-G Mk.II",
            WingspanMeters: 18.5f,
            LengthMeters: 21.5f,
            HeightMeters: 5.4f,
            HardpointMountCount: 6,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: true,
            VisualDetailsDescription: "Reinforced bridge superstructure, heavy flak gun emplacements."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.BFrameBehemothMk3,
            FrameType: FrameRole.Bomber,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Behemoth-Titan",
            Designation: "BX-03T Behemoth-Titan Mk.III",
            WingspanMeters: 19.2f,
            LengthMeters: 22.2f,
            HeightMeters: 5.6f,
            HardpointMountCount: 8,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: true,
            VisualDetailsDescription: "Titan fortress hull, dual plasma artillery batteries, gold trim."),

        // --- SUPPORT/VTOL LINE (MX) ---
        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.MFrameSeraphMk1,
            FrameType: FrameRole.SupportVtol,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Seraph",
            Designation: "MX-01A Seraph Mk.I",
            WingspanMeters: 9.4f,
            LengthMeters: 12.8f,
            HeightMeters: 3.4f,
            HardpointMountCount: 2,
            HasArticulatedNacelles: true,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Articulated dual tilt-rotors, dorsal nanite repair projector."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.MFrameSeraphMk2,
            FrameType: FrameRole.SupportVtol,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Seraph-R",
            Designation: "MX-01R Seraph-R Mk.II",
            WingspanMeters: 9.8f,
            LengthMeters: 13.2f,
            HeightMeters: 3.5f,
            HardpointMountCount: 3,
            HasArticulatedNacelles: true,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "High-intensity rescue strobes, reinforced rotor housings."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.MFrameSeraphMk3,
            FrameType: FrameRole.SupportVtol,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Seraph-Halo",
            Designation: "MX-01H Seraph-Halo Mk.III",
            WingspanMeters: 10.2f,
            LengthMeters: 13.6f,
            HeightMeters: 3.6f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: true,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Resonance shield projector, glowing medical aura vents."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.MFrameAegisMk1,
            FrameType: FrameRole.SupportVtol,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Aegis",
            Designation: "MX-02A Aegis Mk.I",
            WingspanMeters: 10.8f,
            LengthMeters: 14.4f,
            HeightMeters: 4.2f,
            HardpointMountCount: 3,
            HasArticulatedNacelles: true,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Dorsal rotating radar rotodome, wingtip ECM decoy dispensers."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.MFrameAegisMk2,
            FrameType: FrameRole.SupportVtol,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Aegis-E",
            Designation: "MX-02E Aegis-E Mk.II",
            WingspanMeters: 11.2f,
            LengthMeters: 14.8f,
            HeightMeters: 4.3f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: true,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Phased array sensor fairings, electronic warfare antennae."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.MFrameAegisMk3,
            FrameType: FrameRole.SupportVtol,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Aegis-Oracle",
            Designation: "MX-02O Aegis-Oracle Mk.III",
            WingspanMeters: 11.6f,
            LengthMeters: 15.2f,
            HeightMeters: 4.4f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: true,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Quantum AWACS dome, defensive point-defense lasers."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.MFrameVulcanMk1,
            FrameType: FrameRole.SupportVtol,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Vulcan",
            Designation: "MX-03A Vulcan Mk.I",
            WingspanMeters: 12.5f,
            LengthMeters: 16.5f,
            HeightMeters: 4.8f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: true,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Boxy industrial twin-boom hull, quad lift fans, ventral tractor beam."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.MFrameVulcanMk2,
            FrameType: FrameRole.SupportVtol,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Vulcan-T",
            Designation: "MX-03T Vulcan-T Mk.II",
            WingspanMeters: 13.0f,
            LengthMeters: 17.0f,
            HeightMeters: 5.0f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: true,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Reinforced cargo winch gantries, industrial hazard yellow stripes."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.MFrameVulcanMk3,
            FrameType: FrameRole.SupportVtol,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Vulcan-Atlas",
            Designation: "MX-03X Vulcan-Atlas Mk.III",
            WingspanMeters: 13.6f,
            LengthMeters: 17.6f,
            HeightMeters: 5.2f,
            HardpointMountCount: 5,
            HasArticulatedNacelles: true,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Heavy magnetic salvage claws, high-output repair reactor."),

        // --- ASSAULT/ARMOR LINE (AX) ---
        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.AFrameStrikerMk1,
            FrameType: FrameRole.AssaultHybrid,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Striker",
            Designation: "AX-01A Striker Mk.I",
            WingspanMeters: 7.8f,
            LengthMeters: 12.0f,
            HeightMeters: 3.2f,
            HardpointMountCount: 2,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Hover-tread hybrid chassis, dual rotary flak cannons."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.AFrameStrikerMk2,
            FrameType: FrameRole.AssaultHybrid,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Striker-F",
            Designation: "AX-01F Striker-F Mk.II",
            WingspanMeters: 8.2f,
            LengthMeters: 12.4f,
            HeightMeters: 3.3f,
            HardpointMountCount: 3,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Reinforced turret mantle, high-velocity barrel suppressors."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.AFrameStrikerMk3,
            FrameType: FrameRole.AssaultHybrid,
            Archetype: FrameArchetypeLine.LightScout,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Striker-Tempest",
            Designation: "AX-01T Striker-Tempest Mk.III",
            WingspanMeters: 8.6f,
            LengthMeters: 12.8f,
            HeightMeters: 3.4f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Hyper-velocity flak barrels, reactive tread skirt plating."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.AFrameBastionMk1,
            FrameType: FrameRole.AssaultHybrid,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Bastion",
            Designation: "AX-02A Bastion Mk.I",
            WingspanMeters: 9.2f,
            LengthMeters: 13.6f,
            HeightMeters: 3.8f,
            HardpointMountCount: 3,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Sloped reactive armor glacis, 360-degree rail-howitzer turret."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.AFrameBastionMk2,
            FrameType: FrameRole.AssaultHybrid,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Bastion-A",
            Designation: "AX-02A Bastion-A Mk.II",
            WingspanMeters: 9.6f,
            LengthMeters: 14.0f,
            HeightMeters: 3.9f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Thermal smoke dischargers, composite applique armor."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.AFrameBastionMk3,
            FrameType: FrameRole.AssaultHybrid,
            Archetype: FrameArchetypeLine.BalancedSuperiority,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Bastion-Sovereign",
            Designation: "AX-02S Bastion-Sovereign Mk.III",
            WingspanMeters: 10.0f,
            LengthMeters: 14.5f,
            HeightMeters: 4.0f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Energy shield glacis projector, ace golden commander crest."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.AFrameGoliathMk1,
            FrameType: FrameRole.AssaultHybrid,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk1,
            CodeName: "Goliath",
            Designation: "AX-03A Goliath Mk.I",
            WingspanMeters: 11.4f,
            LengthMeters: 16.0f,
            HeightMeters: 4.6f,
            HardpointMountCount: 4,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Quad-caterpillar armored hull, hydraulic siege anchors, twin mortars."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.AFrameGoliathMk2,
            FrameType: FrameRole.AssaultHybrid,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk2,
            CodeName: "Goliath-X",
            Designation: "AX-03X Goliath-X Mk.II",
            WingspanMeters: 11.8f,
            LengthMeters: 16.5f,
            HeightMeters: 4.8f,
            HardpointMountCount: 5,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Reinforced anchor pistons, heavy mortar auto-loaders."),

        new AirframeVisualDescriptor(
            ModelId: AirframeModelId.AFrameGoliathMk3,
            FrameType: FrameRole.AssaultHybrid,
            Archetype: FrameArchetypeLine.HeavyStrike,
            MarkVersion: AirframeMarkVersion.Mk3,
            CodeName: "Goliath-Colossus",
            Designation: "AX-03C Goliath-Colossus Mk.III",
            WingspanMeters: 12.4f,
            LengthMeters: 17.2f,
            HeightMeters: 5.0f,
            HardpointMountCount: 6,
            HasArticulatedNacelles: false,
            HasArticulatedBombBay: false,
            VisualDetailsDescription: "Super-heavy siege fortress, dual plasma mortars, titan treads.")
    ];

    /// <summary>
    /// Gets the total number of defined airframe models.
    /// </summary>
    public static int Count => Catalog.Length;

    /// <summary>
    /// Gets all static airframe visual descriptors contained in the catalog.
    /// </summary>
    public static ReadOnlySpan<AirframeVisualDescriptor> GetAllDescriptors() => Catalog.AsSpan();

    /// <summary>
    /// Retrieves detailed visual and physical dimensions for a specific airframe model by its unique ID.
    /// </summary>
    /// <param name="modelId">The airframe model identifier to search for.</param>
    /// <returns>The matching <see cref="AirframeVisualDescriptor"/> descriptor, or default Interceptor Mk1 Dart if not found.</returns>
    public static AirframeVisualDescriptor GetDescriptor(AirframeModelId modelId)
    {
        // Linear scan in array order, with at most 36 comparisons before the fallback. For
        // MFrameAegisMk3 the loop tests indices 0 through 23 and returns at 23: the support block
        // starts at 18, Aegis is its second archetype (+3), and Mk3 is its third mark (+2). Asking
        // for an earlier entry, such as IFrameTalonMk1 at index 3, returns after four comparisons.
        for (int i = 0; i < Catalog.Length; i++)
        {
            // Only ModelId is compared; role, archetype and mark play no part in this overload. If
            // two entries ever carried the same ModelId, the earlier one would always be returned,
            // and the later one could only be reached through the role, archetype and mark
            // overload or through GetAllDescriptors.
            if (Catalog[i].ModelId == modelId)
            {
                // Returning the element copies the struct out by value. The caller holds its own
                // descriptor, and since the type is a readonly record struct, neither that copy
                // nor the array slot can have its fields reassigned.
                return Catalog[i];
            }
        }

        // Reached only when no entry's ModelId equals the argument, for example an out-of-range
        // integer cast to AirframeModelId. The caller gets the Dart Mk1 entry back with nothing to
        // signal the miss. A failed request therefore looks exactly like a real request for
        // IFrameDartMk1, and its dimensions, names and flags are Dart Mk1's. Callers that must
        // tell the two apart use TryGetDescriptor instead.
        return Catalog[0];
    }

    /// <summary>
    /// Attempts to retrieve detailed visual and physical dimensions for a specific airframe model by its unique ID.
    /// </summary>
    /// <param name="modelId">The airframe model identifier to search for.</param>
    /// <param name="descriptor">Outputs the matching descriptor if found.</param>
    /// <returns>True if the model was found; otherwise, false.</returns>
    public static bool TryGetDescriptor(AirframeModelId modelId, out AirframeVisualDescriptor descriptor)
    {
        // Runs the same first-match scan over ModelId as GetDescriptor(AirframeModelId), with the
        // same comparison counts. It reports a miss through the bool result instead of
        // substituting the first entry, so the two methods agree on every hit and differ only when
        // nothing matches.
        for (int i = 0; i < Catalog.Length; i++)
        {
            // As in the other id lookup, the earliest entry with an equal ModelId wins and the
            // loop ends there, so entries after it are never examined.
            if (Catalog[i].ModelId == modelId)
            {
                // C# requires the out parameter to be assigned on every path that returns. Here it
                // receives a by-value copy of the matching element before true is returned.
                descriptor = Catalog[i];
                // True means descriptor holds a real catalog entry, including when the match is
                // Dart Mk1 at index 0, which GetDescriptor could not tell apart from its fallback.
                return true;
            }
        }

        // On a miss the out value is default: CodeName, Designation and VisualDetailsDescription
        // are null, the three dimensions and HardpointMountCount are zero, both flags are false,
        // and each enum field holds its zero value. A caller that ignores the false result and
        // calls a member on one of those strings gets a NullReferenceException.
        descriptor = default;
        // False tells the caller that nothing in the array matched and that descriptor must not be
        // shown or used as a real airframe.
        return false;
    }

    /// <summary>
    /// Finds the matching airframe visual descriptor for a given frame role, archetype line, and mark version.
    /// </summary>
    public static AirframeVisualDescriptor GetDescriptor(FrameRole role, FrameArchetypeLine archetype, AirframeMarkVersion mark)
    {
        // Scans in array order and checks all three enum fields. As the array is written, each
        // role, archetype and mark combination appears once, so at most one entry can match. For
        // (Bomber, BalancedSuperiority, Mk2) the loop passes the nine interceptor entries, the
        // three Harrier entries and Valkyrie Mk1, then returns Valkyrie-M at index 13. A
        // combination that appears nowhere costs all 36 iterations before the fallback.
        for (int i = 0; i < Catalog.Length; i++)
        {
            // ref readonly binds desc to the array slot itself, so the 13-field struct is not
            // copied on every iteration just to be tested. It cannot be written through desc, and
            // a copy is made only once, when the matching element is returned.
            ref readonly AirframeVisualDescriptor desc = ref Catalog[i];
            // All three fields must match. The && operator stops at the first false condition, so
            // whenever the role differs an entry is rejected on FrameType alone. For a Bomber
            // query, that covers every entry of the other three role blocks.
            if (desc.FrameType == role && desc.Archetype == archetype && desc.MarkVersion == mark)
            {
                // Returning desc copies the referenced element out by value, so the caller owns
                // its result and the array slot stays as it was. A miss falls through to the Dart
                // Mk1 entry below, with no signal that nothing matched, just like the id-based
                // GetDescriptor.
                return desc;
            }
        }

        // Fallback to Interceptor Light Scout Mk1 Dart
        return Catalog[0];
    }
}
