namespace BeltaZa.PeldaTor.Core.Visuals;

/// <summary>
/// Larger values mean less detail: 0 is full detail and 2 is a far silhouette.
/// </summary>
public enum CosmeticLodLevel
{
    Lod0FullDetail = 0,
    Lod1MidRange = 1,
    Lod2FarSilhouette = 2
}

/// <summary>
/// Explicit values keep each slot stable wherever it is stored as a number.
/// </summary>
public enum CosmeticSlotKind
{
    ChassisSkinPalette = 0,
    ContrailVfx = 1,
    UpgradeAura = 2,
    SquadronEmblem = 3,
    CustomHullVariant = 4
}

/// <summary>
/// Chooses the cosmetic level of detail from the viewer distance.
/// </summary>
public interface ICosmeticLodGovernor
{
    /// <summary>
    /// Distance is in meters; the cutoffs for each level are set by the implementation.
    /// </summary>
    CosmeticLodLevel DetermineLod(float distanceMeters);
}
