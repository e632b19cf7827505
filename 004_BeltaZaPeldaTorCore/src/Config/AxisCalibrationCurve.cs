namespace BeltaZa.PeldaTor.Core.Config
{
    /// <summary>
    /// Holds axis calibration parameters for a declarative deadzone and parity curve.
    /// </summary>
    public readonly record struct AxisCalibrationCurve(float InnerDeadzone, float OuterSaturation, float GammaExponent)
    {
        /// <summary>
        /// Gets the default axis calibration curve with a 5% inner deadzone and 95% outer saturation.
        /// </summary>
        public static AxisCalibrationCurve Default => new(0.05f, 0.95f, 1.0f);

        /// <summary>
        /// The normalized magnitude below which inputs snap to 0.0 (e.g., 0.05 for 5%).
        /// </summary>
        public float InnerDeadzone { get; init; } = InnerDeadzone;

        /// <summary>
        /// The normalized magnitude above which inputs snap to 1.0 maximum (e.g., 0.95 for 95%).
        /// </summary>
        public float OuterSaturation { get; init; } = OuterSaturation;

        /// <summary>
        /// The non-linear scale blending factor for sensitivity profiles (1.0 = linear).
        /// </summary>
        public float GammaExponent { get; init; } = GammaExponent;
    }
}
