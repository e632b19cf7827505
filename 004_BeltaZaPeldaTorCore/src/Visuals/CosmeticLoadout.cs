namespace BeltaZa.PeldaTor.Core.Visuals {
    /// <summary>
    /// Represents an immutable, scoreboard-transparent visual loadout identification struct.
    /// Contains pure unsigned identifiers — no gameplay modifiers, statistics, or balance values.
    /// </summary>
    public readonly record struct CosmeticLoadout(
        ushort SkinPaletteId,
        byte ContrailVfxId,
        byte UpgradeAuraTier,
        ushort SquadronEmblemId,
        ushort CustomHullVariantId = 0
    ) {
        /// <summary>
        /// Default generic starter visual loadout profile.
        /// </summary>
        public static CosmeticLoadout Default => new(
            SkinPaletteId: 1,
            ContrailVfxId: 1,
            UpgradeAuraTier: 0,
            SquadronEmblemId: 0,
            CustomHullVariantId: 0
        );
    }
}
