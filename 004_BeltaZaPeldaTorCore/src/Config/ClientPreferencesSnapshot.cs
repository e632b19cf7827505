/*
 * Holds every client preference in one immutable record that is written to and read from JSON as a
 * whole. A factory supplies the default values, which the settings loader returns when nothing
 * usable can be read and uses as the base when migrating older files.
 */
namespace BeltaZa.PeldaTor.Core.Config;

public sealed record ClientPreferencesSnapshot(
    int SchemaVersion,
    float MasterVolume,
    float EngineVolume,
    float WeaponVolume,
    float WarningVolume,
    float UiVolume,
    float MusicVolume,
    bool IsMasterMuted,
    WindowDisplayMode WindowMode,
    int ResolutionWidth,
    int ResolutionHeight,
    bool VSync,
    int MsaaTier,
    int ShadowQuality,
    float GlobalUiScale,
    string FontSizePreset,
    int ColorblindnessMode,
    float ScreenShakeIntensity,
    float ScreenFlashIntensity,
    float InnerDeadzoneRadius,
    float OuterRingSensitivity,
    bool InvertPitch,
    AxisCalibrationCurve PitchCalibration,
    AxisCalibrationCurve RollCalibration,
    AxisCalibrationCurve YawCalibration,
    AxisCalibrationCurve ThrottleCalibration,
    IReadOnlyDictionary<string, int>? CustomKeybindings)
{
    /// <summary>
    /// The loader compares a file's stored SchemaVersion with this value: an equal value is
    /// deserialized directly, and any other value goes through field-by-field migration. Raise it
    /// when the record changes in a way that older files cannot bind to directly.
    /// </summary>
    public const int CurrentSchemaVersion = 2;

    /// <summary>
    /// Builds a fresh default snapshot on each call. CustomKeybindings is null rather than an empty
    /// dictionary, so code that reads it must handle null. Migration starts from these values and
    /// replaces only the few fields it finds in an old file.
    /// </summary>
    public static ClientPreferencesSnapshot CreateDefault() => new(
        SchemaVersion: CurrentSchemaVersion,
        MasterVolume: 1.0f,
        EngineVolume: 0.85f,
        WeaponVolume: 0.9f,
        WarningVolume: 1.0f,
        UiVolume: 0.8f,
        MusicVolume: 0.7f,
        IsMasterMuted: false,
        WindowMode: WindowDisplayMode.Borderless,
        ResolutionWidth: 1920,
        ResolutionHeight: 1080,
        VSync: true,
        MsaaTier: 2,
        ShadowQuality: 2,
        GlobalUiScale: 1.0f,
        FontSizePreset: "Medium",
        ColorblindnessMode: 0,
        ScreenShakeIntensity: 1.0f,
        ScreenFlashIntensity: 1.0f,
        InnerDeadzoneRadius: 0.12f,
        OuterRingSensitivity: 1.0f,
        InvertPitch: false,
        PitchCalibration: AxisCalibrationCurve.Default,
        RollCalibration: AxisCalibrationCurve.Default,
        YawCalibration: AxisCalibrationCurve.Default,
        ThrottleCalibration: AxisCalibrationCurve.Default,
        CustomKeybindings: null);
}
