/*
 * Moves the engine bus gain toward -6 dB while a threat is set and back toward 0 dB otherwise, at
 * a fixed rate. SetThreat chooses the target, StepTick advances the gain, and ApplyToGodotBuses
 * writes it to the bus named Engine.
 */
using System;
using BeltaZa.PeldaTor.Core.Audio;
using Godot;

namespace BeltaZa.PeldaTor.Client.Audio;

/// <summary>
/// Handles dynamic audio ducking of the engine bus driven by tactical threat warnings.
/// </summary>
public sealed class ThreatAudioDuckingController
{
    public const float TargetDuckingDb = -6.0f; // Duck engine by 6 dB
    public const float DuckingFadeSpeedDbPerSec = 18.0f; // Fast tactical gain fading

    private float _currentDuckingDb;
    private ThreatAlertKind _activeThreat;

    public ThreatAlertKind ActiveThreat => _activeThreat;
    public float CurrentDuckingDb => _currentDuckingDb;
    public bool IsDuckingActive => _activeThreat != ThreatAlertKind.None;

    public void SetThreat(ThreatAlertKind threat) => _activeThreat = threat;

    /// <summary>
    /// At 18 dB/s a 0.1 s step moves 1.8 dB, so a full duck takes about a third of a second.
    /// Min/Max clamp the last step so the gain never overshoots the target.
    /// </summary>
    public void StepTick(float dt)
    {
        float targetDb = IsDuckingActive ? TargetDuckingDb : 0.0f;

        if (_currentDuckingDb < targetDb)
        {
            _currentDuckingDb = MathF.Min(targetDb, _currentDuckingDb + DuckingFadeSpeedDbPerSec * dt);
        }
        else if (_currentDuckingDb > targetDb)
        {
            _currentDuckingDb = MathF.Max(targetDb, _currentDuckingDb - DuckingFadeSpeedDbPerSec * dt);
        }
    }

    public void ApplyToGodotBuses()
    {
        // GetBusIndex returns -1 when no bus named Engine exists, and the write is then skipped.
        int engineBusIdx = AudioServer.GetBusIndex("Engine");
        if (engineBusIdx >= 0)
        {
            AudioServer.SetBusVolumeDb(engineBusIdx, _currentDuckingDb);
        }
    }

    /// <summary>
    /// Snaps straight to 0 dB without fading; the bus itself changes only on the next
    /// ApplyToGodotBuses.
    /// </summary>
    public void Reset()
    {
        _activeThreat = ThreatAlertKind.None;
        _currentDuckingDb = 0.0f;
    }
}
