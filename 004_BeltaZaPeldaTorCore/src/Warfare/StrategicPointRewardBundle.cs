/*
 * Fixed reward presets for a strategic point battle, each giving credits, three materials, war
 * contribution points and a territorial buff multiplier.
 */
namespace BeltaZa.PeldaTor.Core.Warfare;

public readonly record struct StrategicPointRewardBundle(
    ulong Credits,
    uint HyperiumOre,
    uint TitaniumAlloy,
    uint PlasmaCores,
    uint WarContributionPoints,
    float TerritorialBuffMultiplier
)
{
    /// <summary>
    /// Empty payout; the multiplier is 1.0 rather than 0, so it leaves a value unchanged if applied
    /// by multiplication.
    /// </summary>
    public static readonly StrategicPointRewardBundle None = new(
        Credits: 0uL,
        HyperiumOre: 0u,
        TitaniumAlloy: 0u,
        PlasmaCores: 0u,
        WarContributionPoints: 0u,
        TerritorialBuffMultiplier: 1.0f
    );

    /// <summary>
    /// Largest preset; the resolver returns it when the player's faction is the victor and the
    /// state is Captured.
    /// </summary>
    public static readonly StrategicPointRewardBundle MajorVictory = new(
        Credits: 500_000uL,
        HyperiumOre: 1_200u,
        TitaniumAlloy: 800u,
        PlasmaCores: 25u,
        WarContributionPoints: 1_000u,
        TerritorialBuffMultiplier: 1.15f
    );

    /// <summary>
    /// Paid to the victor when the state is Defended; every amount is below MajorVictory, with a
    /// 1.10 buff.
    /// </summary>
    public static readonly StrategicPointRewardBundle SuccessfulDefense = new(
        Credits: 350_000uL,
        HyperiumOre: 850u,
        TitaniumAlloy: 600u,
        PlasmaCores: 18u,
        WarContributionPoints: 750u,
        TerritorialBuffMultiplier: 1.10f
    );

    /// <summary>
    /// Paid to every non-victorious faction after a finished battle; its buff of 1.0 is the same as
    /// None.
    /// </summary>
    public static readonly StrategicPointRewardBundle ValiantEffort = new(
        Credits: 125_000uL,
        HyperiumOre: 350u,
        TitaniumAlloy: 250u,
        PlasmaCores: 5u,
        WarContributionPoints: 300u,
        TerritorialBuffMultiplier: 1.0f
    );
}
