namespace BeltaZa.PeldaTor.Core.Warfare.Balancing {
    /// <summary>
    /// Represents a deterministic, immutable client HUD telemetry projection of structural compensation streams.
    /// </summary>
    public readonly record struct UnderdogHudTelemetry(
        BeltaZa.PeldaTor.Core.Zones.ZoneFaction BeneficiaryFaction,
        UnderdogTensionTier Tier,
        float PointDefenseDamageMultiplier,
        float ScrapSalvageMultiplier,
        int AutomatedDroneEscortWings,
        string StatusMessage,
        bool IsActive
    ) {
        /// <summary>
        /// Singleton inactive telemetry state representing parity or empty conditions.
        /// </summary>
        public static readonly UnderdogHudTelemetry Inactive = new(
            BeneficiaryFaction: BeltaZa.PeldaTor.Core.Zones.ZoneFaction.Neutral,
            Tier: UnderdogTensionTier.Parity,
            PointDefenseDamageMultiplier: 1.0f,
            ScrapSalvageMultiplier: 1.0f,
            AutomatedDroneEscortWings: 0,
            StatusMessage: string.Empty,
            IsActive: false
        );
    }
}
