using System.Numerics;
using BeltaZa.PeldaTor.Core.Camera;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Client.Camera;

/// <summary>
/// Runtime orchestrator for procedural camera juice and visual game feel.
/// Combines FlightCameraGameFeelEvaluator and FlightCameraEffectsReducer
/// to provide a fully integrated update pipeline for the Godot rig controller.
/// </summary>
public sealed class FlightCameraGameFeelRig
{
    /// <summary>
    /// Config and state are held as fields so they can be passed by ref into the evaluator.
    /// </summary>
    private FlightCameraEffectsConfig _config;
    private FlightCameraEffectsState _state;

    /// <summary>
    /// Gets or sets the active configuration values.
    /// </summary>
    public FlightCameraEffectsConfig Config
    {
        get => _config;
        set => _config = value;
    }

    /// <summary>
    /// Gets the current compiled visual and spring state.
    /// </summary>
    public FlightCameraEffectsState State => _state;

    /// <summary>
    /// Gets the target Field of View for Godot rig.
    /// </summary>
    public float CurrentFovDegrees => _state.CurrentFovDegrees;

    /// <summary>
    /// Gets the active speed lines intensity value [0..1].
    /// </summary>
    public float SpeedLinesIntensity => _state.SpeedLinesIntensity;

    /// <summary>
    /// Gets the active high-G rumble intensity amplitude [0..1].
    /// </summary>
    public float HighGRumbleIntensity => _state.HighGRumbleIntensity;

    /// <summary>
    /// Gets the semantic position offset to apply to the chase camera: LocalSpacePosition = (0, 0, V + f(A)).
    /// </summary>
    public Vector3 PositionOffset => _state.PositionOffset;

    /// <summary>
    /// Gets the orientation offset inertial slerp mapping.
    /// </summary>
    public Quaternion RotationOffset => _state.RotationOffset;

    /// <summary>
    /// Constructs a new game feel rig.
    /// </summary>
    /// <param name="config">Optional tuning parameters. Defaults to FlightCameraEffectsConfig.Default.</param>
    public FlightCameraGameFeelRig(FlightCameraEffectsConfig? config = null)
    {
        // A null config falls back to the defaults; the initial FOV comes from whichever config is
        // used.
        _config = config ?? FlightCameraEffectsConfig.Default;
        _state = FlightCameraEffectsState.CreateInitial(_config.BaseFovDegrees);
    }

    /// <summary>
    /// Advances dynamic visual state and spring mechanics evaluation.
    /// </summary>
    /// <param name="deltaTimeSeconds">Delta time in seconds.</param>
    /// <param name="kinematics">Current aircraft kinematics.</param>
    /// <param name="isBoosting">Whether the aircraft is boosting.</param>
    public void Update(float deltaTimeSeconds, in FlightKinematics kinematics, bool isBoosting)
    {
        // The state returned by Advance replaces the stored one, so any change it made through the
        // ref is overwritten by that result.
        _state = FlightCameraGameFeelEvaluator.Advance(
            ref _config,
            ref _state,
            kinematics.LinearVelocity,
            isBoosting,
            deltaTimeSeconds);
    }

    /// <summary>
    /// Triggers a near-miss shockwave spring jolt and micro-vibration.
    /// </summary>
    /// <param name="flybyDirection">Normalized world-space direction of the flyby threat projectile/drone.</param>
    /// <param name="proximityMeters">Distance to the threat in meters.</param>
    public void TriggerNearMiss(Vector3 flybyDirection, float proximityMeters)
    {
        // Argument order differs from Advance: state comes first here, then config.
        _state = FlightCameraGameFeelEvaluator.InjectNearMiss(
            ref _state,
            ref _config,
            flybyDirection,
            proximityMeters);
    }

    /// <summary>
    /// Resets spring states and effects to zero while optionally maintaining base FOV.
    /// </summary>
    public void Reset(float? baseFovDegrees = null)
    {
        // An explicit base FOV is used only for this reset; Config.BaseFovDegrees stays unchanged,
        // so later updates may move back toward the configured value.
        float baseFov = baseFovDegrees ?? _config.BaseFovDegrees;
        _state = FlightCameraEffectsState.CreateInitial(baseFov);
    }
}
