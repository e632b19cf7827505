/*
 * Returns one fixed HUD status line for an underdog compensation package, choosing by beneficiary
 * faction and then by tier, and falling back to the parity text for any inactive, parity,
 * unmatched-faction or unlisted-tier input.
 */
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Balancing {
    /// <summary>
    /// Provides highly deterministic, purely functional status formatting strings for Underdog client telemetry.
    /// </summary>
    public static class UnderdogStatusFormatter {
        /// <summary>
        /// Shared fallback that every unmatched path returns, so the result is never null or empty.
        /// </summary>
        private const string ParityMsg = "STRATEGIC PARITY // STANDARD DEFENSIVE PROTOCOLS ACTIVE";

        /// <summary>
        /// The percentages and multipliers quoted in these texts are not computed here, so they
        /// must be edited by hand if the compensation values change.
        /// </summary>
        private const string DirectorateMinor = "DIRECTORATE UNDERDOG BOOST // +25% SCRAP & PATROL DRONES ACTIVE";
        private const string DirectorateSevere = "DIRECTORATE EMERGENCY SCREEN // +50% SCRAP & TURRET OVERCLOCK";
        private const string DirectorateCritical = "DIRECTORATE EXISTENTIAL STAND // 2.0x SCRAP & MAX POINT-DEFENSE OVERCLOCK";

        private const string SyndicateMinor = "SYNDICATE UNDERDOG BOOST // +25% SCRAP & PATROL DRONES ACTIVE";
        private const string SyndicateSevere = "SYNDICATE EMERGENCY SCREEN // +50% SCRAP & TURRET OVERCLOCK";
        private const string SyndicateCritical = "SYNDICATE EXISTENTIAL STAND // 2.0x SCRAP & MAX POINT-DEFENSE OVERCLOCK";

        /// <summary>
        /// Formats the human-readable status string for the given underdog compensation package.
        /// </summary>
        public static string FormatStatusMessage(in UnderdogCompensationPackage package) {
            // Inactivity is checked first, so an inactive package shows parity text even when its
            // faction and tier match a boost message.
            if (!package.IsActive || package.Tier == UnderdogTensionTier.Parity) {
                return ParityMsg;
            }

            if (package.BeneficiaryFaction == BeltaZa.PeldaTor.Core.Zones.ZoneFaction.BeltaZaDirectorate) {
                // The default arm covers any tier value not listed, including out-of-range enum
                // values.
                return package.Tier switch {
                    UnderdogTensionTier.MinorDeficit => DirectorateMinor,
                    UnderdogTensionTier.SevereDeficit => DirectorateSevere,
                    UnderdogTensionTier.CriticalCollapse => DirectorateCritical,
                    _ => ParityMsg
                };
            }

            if (package.BeneficiaryFaction == BeltaZa.PeldaTor.Core.Zones.ZoneFaction.SovereignSyndicate) {
                return package.Tier switch {
                    UnderdogTensionTier.MinorDeficit => SyndicateMinor,
                    UnderdogTensionTier.SevereDeficit => SyndicateSevere,
                    UnderdogTensionTier.CriticalCollapse => SyndicateCritical,
                    _ => ParityMsg
                };
            }

            // Reached for Neutral or any other faction value besides the two handled above.
            return ParityMsg;
        }
    }
}
