namespace BeltaZa.PeldaTor.Core.Formations;

/// <summary>
/// Full multi-vector formation multipliers. Each property is the
/// per-owner scale applied at the active craft's fixed update.
/// <list type="bullet">
/// <item><description>
/// <b>V formation (Wedge)</b>: 1.15x cruise speed, 0.8x boost drain.
/// </description></item>
/// <item><description>
/// <b>Line Abreast (Echelon)</b>: 1.25x radar range, 1.1x missile lock speed,
/// 1.05x defense multiplier.
/// </description></item>
/// <item><description>
/// <b>In-Trail (Trail)</b>: 1.15x frontal damage, 1.05x cruise speed,
/// 0.9x boost drain, 1.05x defense.
/// </description></item>
/// <item><description>
/// <b>Diamond</b>: 1.15x defense, 1.10x radar range, 1.05x cruise speed.
/// </description></item>
/// </list>
/// <para>
/// Neutral is the default when no formation is raised.
/// </para>
/// </summary>
public readonly record struct FormationBuffModifiers(
    float CruiseSpeedMultiplier,
    float BoostDrainMultiplier,
    float RadarRangeMultiplier,
    float MissileLockSpeedMultiplier,
    float FrontalDamageMultiplier,
    float DefenseMultiplier)
{
    /// <summary>"No formation" — every multiplier collapses to 1.0.</summary>
    public static FormationBuffModifiers Neutral =>
        new(1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>V formation (Vic Wedge) — cruise speed 1.15x, boost drain 0.8x.</summary>
    public static FormationBuffModifiers VicWedge =>
        new(1.15f, 0.8f, 1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>Line Abreast (Echelon) — radar 1.25x, missile lock 1.10x.</summary>
    public static FormationBuffModifiers Echelon =>
        new(1.0f, 1.0f, 1.25f, 1.10f, 1.0f, 1.05f);

    /// <summary>In-Trail (Trail) — damage amplifier.</summary>
    public static FormationBuffModifiers Trail =>
        new(1.05f, 0.9f, 1.0f, 1.0f, 1.15f, 1.05f);

    /// <summary>Diamond — defense multiplier.</summary>
    public static FormationBuffModifiers Diamond =>
        new(1.05f, 1.0f, 1.10f, 1.0f, 1.0f, 1.15f);

    /// <summary>Picks the matching modifier set for the active formation.</summary>
    public static FormationBuffModifiers ForFormation(FormationKind kind) => kind switch
    {
        FormationKind.VicWedge => VicWedge,
        FormationKind.Echelon => Echelon,
        FormationKind.Trail => Trail,
        FormationKind.Diamond => Diamond,
        _ => Neutral,
    };
}
