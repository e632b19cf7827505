namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Represents a summary payout matrix profile detailing generated mineral blueprints recovered from post-match destroyed equipment wreckage.
/// </summary>
public readonly record struct SalvageYield(
    int TitaniumOre,
    int HyperAlloyScrap,
    int AdvancedMicrochips,
    int PlasmaEnergyCores)
{
    /// <summary>
    /// Gets an empty resource payload metric constant.
    /// </summary>
    public static SalvageYield Zero => default;
}
