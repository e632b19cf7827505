using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Visuals {
    /// <summary>
    /// Deterministic thermal dissipation and spatial color evaluation math engine for weapon overheat visuals.
    /// </summary>
    public static class CannonOverheatThermalDissipationMath {
        /// <summary>
        /// Passive physical cooling dissipation rate (visual heat convective drop per second).
        /// </summary>
        public const float ThermalCoolingRatePerSecond = 1.35f;

        /// <summary>
        /// Maximum incandescent HDR emission energy multiplier for exposed glowing metal.
        /// </summary>
        public const float MaxEmissionEnergy = 5.5f;

        public static readonly Vector3 ColdMetalColor = new(0.18f, 0.20f, 0.24f);
        public static readonly Vector3 MoltenOrangeColor = new(1.0f, 0.42f, 0.0f);
        public static readonly Vector3 IncandescentYellowColor = new(1.0f, 0.898f, 0.498f);
        public static readonly Vector3 DarkCherryRedColor = new(0.55f, 0.08f, 0.0f);

        /// <summary>
        /// Steps the client-local visual heat state by a delta time, enforcing immediate spike snapshots
        /// and deterministic linear convective cooling decay down to the target heat ratio.
        /// </summary>
        public static float StepThermalDissipation(float currentVisualHeat, float targetHeatRatio, float dt) {
            // Clamping first means an out-of-range target can neither snap heat above 1 nor hold
            // it below 0.
            targetHeatRatio = Math.Clamp(targetHeatRatio, 0.0f, 1.0f);

            // Rising heat is taken at once so a shot glows immediately; only the fall is
            // rate-limited.
            if (targetHeatRatio >= currentVisualHeat) {
                return targetHeatRatio;
            }

            // Cooling is linear: at 1.35 per second, a full-heat barrel with a zero target reaches
            // 0 after about 0.74 s, e.g. 1.0 drops to 0.9325 over a 0.05 s frame.
            float cooldownDrop = ThermalCoolingRatePerSecond * dt;
            // Never undershoots the target, so decay stops exactly at the current heat ratio.
            return Math.Max(targetHeatRatio, currentVisualHeat - cooldownDrop);
        }

        /// <summary>
        /// Evaluates base albedo/emissive colors and HDR emission energy for a given visual heat ratio [0.0, 1.0].
        /// </summary>
        public static void EvaluateThermalColor(
            float visualHeatRatio,
            out Vector3 albedoColor,
            out Vector3 emissiveColor,
            out float emissionEnergy) {
            visualHeatRatio = Math.Clamp(visualHeatRatio, 0.0f, 1.0f);

            // Below 0.05 the metal is drawn cold with no emission, hiding tiny residual heat.
            if (visualHeatRatio <= 0.05f) {
                albedoColor = ColdMetalColor;
                emissiveColor = Vector3.Zero;
                emissionEnergy = 0.0f;
                return;
            }

            if (visualHeatRatio < 0.65f) {
                // Maps 0.05 to 0.65 onto 0 to 1; e.g. 0.35 gives 0.5, energy 1.4, albedo a quarter
                // of the way from cold to orange.
                float norm = (visualHeatRatio - 0.05f) / 0.60f;
                albedoColor = Vector3.Lerp(ColdMetalColor, MoltenOrangeColor, norm * 0.75f);
                emissiveColor = Vector3.Lerp(DarkCherryRedColor, MoltenOrangeColor, norm);
                emissionEnergy = norm * 2.8f;
            }
            else {
                // Maps 0.65 to 1.0 onto 0 to 1 so energy continues from 2.8 and reaches 5.5,
                // matching MaxEmissionEnergy at full heat.
                float norm = (visualHeatRatio - 0.65f) / 0.35f;
                albedoColor = Vector3.Lerp(MoltenOrangeColor, IncandescentYellowColor, norm * 0.85f);
                emissiveColor = Vector3.Lerp(MoltenOrangeColor, IncandescentYellowColor, norm);
                emissionEnergy = 2.8f + (norm * 2.7f);
            }
        }
    }
}
