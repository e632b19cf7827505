namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Immutable descriptor of chromatic particle emanations and broadcast tiers.
/// </summary>
public readonly record struct HubEnchantSurgeNotice(
    byte TargetUpgradeRank,
    bool IsPublicBroadcastTier,
    float SurgeParticleIntensity,
    uint SurgeColorHex);

/// <summary>
/// Deterministic calculator computing aesthetic chromatic light profiles triggered by Enchant Lab outcomes.
/// </summary>
public static class HubEnchantSurgeEvaluator
{
    /// <summary>
    /// Evaluates an upgrade attempt result to construct the corresponding visual particle/lighting profile.
    /// </summary>
    public static HubEnchantSurgeNotice EvaluateUpgradeSurge(
        byte targetUpgradeRank,
        bool succeeded)
    {
        // Ranks 10 and above are marked for public broadcast, and this flag selects both the
        // intensity formula and the colour below.
        bool isPublic = targetUpgradeRank >= 10;

        if (!succeeded)
        {
            // A failure at a public rank uses the same intensity ramp as a success, so only the
            // colour tells them apart. Any failure below rank 10 gets a flat 0.35.
            float brokenIntensity = isPublic
                ? 1.0f + (Math.Clamp(targetUpgradeRank - 10, 0, 5) * 0.3f)
                : 0.35f;

            return new HubEnchantSurgeNotice(
                TargetUpgradeRank: targetUpgradeRank,
                IsPublicBroadcastTier: isPublic,
                SurgeParticleIntensity: brokenIntensity,
                SurgeColorHex: 0xFF3B30u); // High-contrast red alarm
        }

        // Successful infusion upgrade profiles
        if (isPublic)
        {
            // The ramp adds 0.3 per rank above 10 and stops at rank 15: +12 gives 1.6, and +15 or
            // higher gives 2.5.
            float publicIntensity = 1.0f + (Math.Clamp(targetUpgradeRank - 10, 0, 5) * 0.3f);
            // Amber for +13 and above, cyan for standard (+10..+12)
            uint color = targetUpgradeRank >= 13 ? 0xFFB82EU : 0x00F0FF;
            return new HubEnchantSurgeNotice(
                TargetUpgradeRank: targetUpgradeRank,
                IsPublicBroadcastTier: true,
                SurgeParticleIntensity: publicIntensity,
                SurgeColorHex: color);
        }
        else
        {
            // Below rank 10 the intensity runs from 0.25 to 0.70 (rank 9), which stays under the
            // public floor of 1.0.
            float privateIntensity = 0.25f + (targetUpgradeRank * 0.05f);
            return new HubEnchantSurgeNotice(
                TargetUpgradeRank: targetUpgradeRank,
                IsPublicBroadcastTier: false,
                SurgeParticleIntensity: privateIntensity,
                SurgeColorHex: 0x00E676u); // Subtle green platform glow
        }
    }
}
