/*
 * Holds a fixed table of chassis presets, and each one pairs a faction doctrine and a frame role
 * with a designation, a flight hull profile, starting vitals and a text note. The table has eight
 * entries: one for each of the four roles under each of the two doctrines. GetPreset scans the
 * table for the first entry that matches both doctrine and role, and returns the first entry when
 * nothing matches. AllPresets exposes the whole table in declaration order. The table is built
 * once by the static initializer and nothing here writes to it afterwards, so callers only ever
 * read it.
 */
using System.Numerics;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames;

/// <summary>
/// Immutable snapshot capturing a complete vehicle configuration preset for a specific faction and combat role.
/// </summary>
/// <param name="Doctrine">The doctrinal design philosophy this preset embodies.</param>
/// <param name="Role">The tactical combat role of the generated chassis.</param>
/// <param name="Designation">Commercial model name and variant designation (e.g. "VX-01 Talon").</param>
/// <param name="HullProfile">Complete flight kinematics and deterministic physics parameters.</param>
/// <param name="BaseVitals">Default structural armor, chassis integrity, and energy shield configuration.</param>
/// <param name="DoctrineNotes">Tactical or engineering description explaining the design choices.</param>
public readonly record struct FactionChassisPreset(
    FactionDoctrine Doctrine,
    FrameRole Role,
    string Designation,
    FlightHullProfile HullProfile,
    FrameVitalsState BaseVitals,
    string DoctrineNotes);

/// <summary>
/// Provides complete faction-specific technical preset profiles for all four combat roles.
/// Encapsulates kinematics, structural integrity, and shield capacities.
/// </summary>
public static class FactionChassisProfileCatalog
{
    /// <summary>
    /// Entry order matters. GetPreset returns the earliest match and uses index 0 as its fallback,
    /// so the Directorate Interceptor entry must stay first unless the fallback is meant to change.
    /// A second entry with the same doctrine and role would never be returned by GetPreset, though
    /// AllPresets would still list it. The FlightHullProfile and CreateDefault arguments are
    /// positional, so each column gets its meaning from those members' parameter order. If a
    /// parameter is reordered there, every row here silently shifts with it.
    /// </summary>
    private static readonly FactionChassisPreset[] Presets =
    [
        // ── Directorate Presets ──
        new FactionChassisPreset(
            Doctrine: FactionDoctrine.BeltaZaDirectorate,
            Role: FrameRole.Interceptor,
            Designation: "VX-01 Talon I-Frame",
            HullProfile: new FlightHullProfile(
                130.0f,
                215.0f,
                0.0f,
                100.0f,
                135.0f,
                2.7f,
                1.9f,
                4.2f,
                19.0f,
                0.65f,
                115.0f,
                24.0f,
                18.0f),
            BaseVitals: FrameVitalsState.CreateDefault(
                700.0f,
                400.0f,
                150.0f,
                450.0f,
                180.0f,
                180u,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                true),
            DoctrineNotes: "High-agility interceptor with balanced avionics and rapid capacitor cycling."),

        new FactionChassisPreset(
            Doctrine: FactionDoctrine.BeltaZaDirectorate,
            Role: FrameRole.AssaultHybrid,
            Designation: "AX-02 Broadsword A-Frame",
            HullProfile: new FlightHullProfile(
                72.0f,
                110.0f,
                0.0f,
                60.0f,
                100.0f,
                1.4f,
                1.2f,
                1.6f,
                10.0f,
                0.35f,
                120.0f,
                20.0f,
                16.0f),
            BaseVitals: FrameVitalsState.CreateDefault(
                1400.0f,
                800.0f,
                350.0f,
                100.0f,
                220.0f,
                180u,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                true),
            DoctrineNotes: "Heavily shielded aerial skimmer and dual-track ground artillery bastion."),

        new FactionChassisPreset(
            Doctrine: FactionDoctrine.BeltaZaDirectorate,
            Role: FrameRole.Bomber,
            Designation: "BX-03 Citadel B-Frame",
            HullProfile: new FlightHullProfile(
                105.0f,
                180.0f,
                0.0f,
                75.0f,
                115.0f,
                1.9f,
                1.5f,
                2.3f,
                15.0f,
                0.45f,
                125.0f,
                22.0f,
                18.0f),
            BaseVitals: FrameVitalsState.CreateDefault(
                1000.0f,
                700.0f,
                250.0f,
                180.0f,
                190.0f,
                180u,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                true),
            DoctrineNotes: "High-altitude carpet bomber equipped with dense defensive shielding."),

        new FactionChassisPreset(
            Doctrine: FactionDoctrine.BeltaZaDirectorate,
            Role: FrameRole.SupportVtol,
            Designation: "MX-04 Aegis M-Frame",
            HullProfile: new FlightHullProfile(
                95.0f,
                155.0f,
                0.0f,
                90.0f,
                145.0f,
                2.3f,
                2.5f,
                3.1f,
                21.0f,
                0.50f,
                160.0f,
                18.0f,
                24.0f),
            BaseVitals: FrameVitalsState.CreateDefault(
                1200.0f,
                600.0f,
                200.0f,
                220.0f,
                240.0f,
                180u,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                true),
            DoctrineNotes: "Fleet logistics support craft featuring massive energy reserves for ally repair beams."),

        // ── Frontier Syndicate Presets ──
        new FactionChassisPreset(
            Doctrine: FactionDoctrine.SovereignSyndicate,
            Role: FrameRole.Interceptor,
            Designation: "SR-01 Viper I-Rig",
            HullProfile: new FlightHullProfile(
                125.0f,
                235.0f,
                0.0f,
                115.0f,
                130.0f,
                2.9f,
                2.1f,
                4.8f,
                22.0f,
                0.70f,
                95.0f,
                28.0f,
                14.0f),
            BaseVitals: FrameVitalsState.CreateDefault(
                450.0f,
                600.0f,
                280.0f,
                520.0f,
                140.0f,
                180u,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                true),
            DoctrineNotes: "Overclocked thrusters and stripped chassis delivering unmatched burst agility and evasion."),

        new FactionChassisPreset(
            Doctrine: FactionDoctrine.SovereignSyndicate,
            Role: FrameRole.AssaultHybrid,
            Designation: "AR-02 Warhound A-Rig",
            HullProfile: new FlightHullProfile(
                65.0f,
                100.0f,
                0.0f,
                50.0f,
                90.0f,
                1.3f,
                1.1f,
                1.5f,
                9.0f,
                0.30f,
                95.0f,
                24.0f,
                13.0f),
            BaseVitals: FrameVitalsState.CreateDefault(
                900.0f,
                1250.0f,
                500.0f,
                80.0f,
                150.0f,
                180u,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                true),
            DoctrineNotes: "Reinforced durasteel crawler with massive physical armor and devastating siege cannon."),

        new FactionChassisPreset(
            Doctrine: FactionDoctrine.SovereignSyndicate,
            Role: FrameRole.Bomber,
            Designation: "BR-03 Devastator B-Rig",
            HullProfile: new FlightHullProfile(
                98.0f,
                195.0f,
                0.0f,
                85.0f,
                110.0f,
                2.0f,
                1.6f,
                2.5f,
                16.0f,
                0.48f,
                105.0f,
                26.0f,
                15.0f),
            BaseVitals: FrameVitalsState.CreateDefault(
                700.0f,
                1050.0f,
                380.0f,
                150.0f,
                160.0f,
                180u,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                true),
            DoctrineNotes: "Aggressive dive-bomber with reinforced frontal ablative plating and high dive acceleration."),

        new FactionChassisPreset(
            Doctrine: FactionDoctrine.SovereignSyndicate,
            Role: FrameRole.SupportVtol,
            Designation: "MR-04 Shaman M-Rig",
            HullProfile: new FlightHullProfile(
                88.0f,
                145.0f,
                0.0f,
                80.0f,
                135.0f,
                2.1f,
                2.3f,
                2.9f,
                19.0f,
                0.48f,
                135.0f,
                20.0f,
                20.0f),
            BaseVitals: FrameVitalsState.CreateDefault(
                800.0f,
                900.0f,
                300.0f,
                200.0f,
                170.0f,
                180u,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                0.0f,
                true),
            DoctrineNotes: "Jury-rigged support rig featuring high hull resilience and overclocked field nanite emitters."),
    ];

    /// <summary>
    /// Retrieves the specific technical chassis preset matching the target faction doctrine and combat role.
    /// </summary>
    /// <param name="doctrine">The faction doctrine design philosophy.</param>
    /// <param name="role">The tactical combat frame role.</param>
    /// <returns>The matching immutable preset snapshot.</returns>
    public static FactionChassisPreset GetPreset(FactionDoctrine doctrine, FrameRole role)
    {
        // A plain linear scan over the eight entries, with no dictionary and no allocation. An
        // enum value outside the listed doctrines or roles matches nothing, so the loop runs to
        // the end and the fallback below applies.
        for (var index = 0; index < Presets.Length; index++)
        {
            // Both fields must match, so the same role under the other doctrine is skipped. For
            // example, SovereignSyndicate with Bomber passes over indices 0 to 5 (the four
            // Directorate entries, then SR-01 and AR-02) and matches index 6, the BR-03 Devastator
            // entry.
            if (Presets[index].Doctrine == doctrine && Presets[index].Role == role)
            {
                // Returns on the first hit, which is why a duplicated doctrine-role pair always
                // resolves to the earlier entry. The preset is a readonly record struct returned
                // by value, so the caller cannot reassign the table slot through it.
                return Presets[index];
            }
        }

        // Fallback to Directorate Interceptor
        return Presets[0];
    }

    /// <summary>
    /// Gets a read-only span containing all available faction profile presets.
    /// </summary>
    public static ReadOnlySpan<FactionChassisPreset> AllPresets => Presets;
}
