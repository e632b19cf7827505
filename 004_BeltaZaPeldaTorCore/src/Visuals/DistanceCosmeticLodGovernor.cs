namespace BeltaZa.PeldaTor.Core.Visuals {
    /// <summary>
    /// Default production distance-based LOD allocation governor.
    /// </summary>
    public sealed class DistanceCosmeticLodGovernor : ICosmeticLodGovernor {
        /// <summary>
        /// Default high-fidelity mesh threshold boundary in meters.
        /// </summary>
        public const float DefaultLod0ThresholdMeters = 250.0f;

        /// <summary>
        /// Default standard mesh boundary in meters.
        /// </summary>
        public const float DefaultLod1ThresholdMeters = 1200.0f;

        private readonly float _lod0Threshold;
        private readonly float _lod1Threshold;

        /// <summary>
        /// Thresholds are taken as given; if lod1 is not above lod0, the mid-range band is empty
        /// and only Lod0 and Lod2 are returned.
        /// </summary>
        public DistanceCosmeticLodGovernor(
            float lod0ThresholdMeters = DefaultLod0ThresholdMeters,
            float lod1ThresholdMeters = DefaultLod1ThresholdMeters) {
            _lod0Threshold = lod0ThresholdMeters;
            _lod1Threshold = lod1ThresholdMeters;
        }

        /// <summary>
        /// Boundaries are exclusive on the lower band: exactly 250 m is already Lod1 and exactly
        /// 1200 m is Lod2.
        /// </summary>
        public CosmeticLodLevel DetermineLod(float distanceMeters) {
            if (distanceMeters < _lod0Threshold) {
                return CosmeticLodLevel.Lod0FullDetail;
            } else if (distanceMeters < _lod1Threshold) {
                return CosmeticLodLevel.Lod1MidRange;
            } else {
                return CosmeticLodLevel.Lod2FarSilhouette;
            }
        }
    }
}
