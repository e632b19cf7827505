/*
 * Drives procedural drum-and-bass music for combat: `_Ready` builds one looping pad player and one
 * player per drum slice on the Music bus, and `_Process` then runs every frame. Each frame it
 * steps the intensity calculator with the latest telemetry stored by `UpdateCombatTelemetry` and
 * sets the pad volume from the resulting stem gain. It then advances a cycle clock from the tempo
 * and asks the current phase's pattern for events in the span since the last query. Each returned
 * event plays its slice. Telemetry setters only store values, which take effect on the next frame.
 */
using System;
using Godot;
using BeltaZa.PeldaTor.Core.Audio;
using BeltaZa.PeldaTor.Core.Audio.Patterns;

namespace BeltaZa.PeldaTor.Client.Audio;

public partial class DynamicBgmDirectorNode : Node
{
    public const float DefaultTempoBpm = 174.0f;

    private readonly CombatIntensityCalculator _calculator = new();
    /// <summary>
    /// Reused every frame; `Query` writes into it and returns how many entries are valid, so only
    /// that many are read.
    /// </summary>
    private readonly PatternEvent[] _eventBuffer = new PatternEvent[32];

    private AudioStreamPlayer? _baseLayerPlayer;
    private AudioStreamPlayer[] _slicePlayers = Array.Empty<AudioStreamPlayer>();
    private AudioStreamWav[] _amenSlices = Array.Empty<AudioStreamWav>();

    private float _tempoBpm = DefaultTempoBpm;
    /// <summary>
    /// Running pattern position in cycles; each cycle is four beats of `_tempoBpm`.
    /// </summary>
    private double _currentCycle = 0.0;
    /// <summary>
    /// End of the previous queried span, so successive spans abut and each frame queries only new
    /// time.
    /// </summary>
    private double _lastQueryCycle = 0.0;

    /// <summary>
    /// Telemetry starts as calm: no hostiles or threat, full shield and hull.
    /// </summary>
    private int _hostileTargetCount = 0;
    private ThreatAlertKind _activeThreat = ThreatAlertKind.None;
    private float _shieldPercent = 1.0f;
    private float _hullPercent = 1.0f;
    private bool _isBossActive = false;

    /// <summary>
    /// Default until the first `_Process` call stores a `StepTick` result.
    /// </summary>
    private CombatIntensityState _latestState;

    public CombatIntensityState CurrentState => _latestState;
    public CombatMusicPhase CurrentPhase => _latestState.Phase;
    public float CurrentIntensity => _latestState.NormalizedIntensity;

    public override void _Ready()
    {
        // Buses must exist before `CreatePlayer` routes players to "Music".
        TacticalAudioBusManager.EnsureTacticalBuses();

        // 1. Create Amen Break slices
        _amenSlices = ProceduralDnbSampleBank.CreateAmenSlices();
        // Player index equals slice index, so an event's `SampleIndex` selects its sample
        // directly.
        _slicePlayers = new AudioStreamPlayer[_amenSlices.Length];
        for (int i = 0; i < _amenSlices.Length; i++)
        {
            _slicePlayers[i] = CreatePlayer($"TidalSlicePlayer_{i}", _amenSlices[i], maxPolyphony: 4, volumeDb: -6.0f);
        }

        // 2. Base pad layer
        _baseLayerPlayer = CreatePlayer("BaseAmbientPadPlayer", ProceduralDnbSampleBank.CreateAmbientPadLoop(), maxPolyphony: 1, volumeDb: -12.0f);
        // The pad stream loops forward, so one `Play` keeps it sounding.
        _baseLayerPlayer.Play();
    }

    public override void _ExitTree()
    {
        // Null-conditional because `_Ready` may not have run.
        _baseLayerPlayer?.Stop();
        for (int i = 0; i < _slicePlayers.Length; i++)
        {
            _slicePlayers[i]?.Stop();
        }
        base._ExitTree();
    }

    public override void _Process(double delta)
    {
        if (!IsInsideTree()) return;
        float deltaSeconds = (float)delta;
        // A zero or negative step would not advance the calculator or clock, so the frame is
        // skipped.
        if (deltaSeconds <= 0.0f) return;

        // 1. Step calculator
        _latestState = _calculator.StepTick(
            deltaSeconds,
            _hostileTargetCount,
            _activeThreat,
            _shieldPercent,
            _hullPercent,
            _isBossActive);

        // 2. Update base pad volume
        if (_baseLayerPlayer != null)
        {
            // The 0.0001 floor keeps the dB value finite (about -80 dB); a stem gain of 1.0 gives
            // 0.4, about -8 dB.
            float basePadGain = Math.Max(0.0001f, _latestState.BaseStemGain * 0.4f);
            _baseLayerPlayer.VolumeDb = Mathf.LinearToDb(basePadGain);
        }

        // 3. Advance pattern cycle clock (174.0 BPM => 174.0 / 4.0 = 43.5 cycles per minute = 0.725 cycles per sec)
        double cyclesPerSecond = _tempoBpm / 4.0 / 60.0;
        // At 60 frames per second, 0.0167 s times 0.725 is about 0.012 cycles per frame.
        double cycleDelta = delta * cyclesPerSecond;

        _currentCycle += cycleDelta;

        // 4. Query events from active phase pattern
        if (_currentCycle > _lastQueryCycle)
        {
            PatternArc queryArc = new PatternArc(_lastQueryCycle, _currentCycle);
            var activePattern = CombatDnBPatterns.GetPatternForPhase(_latestState.Phase);
            int count = activePattern.Query(queryArc, _eventBuffer);

            for (int i = 0; i < count; i++)
            {
                TriggerBreakbeatSlice(_eventBuffer[i]);
            }

            _lastQueryCycle = _currentCycle;
        }
    }

    public void UpdateCombatTelemetry(int hostileTargetCount, ThreatAlertKind activeThreat, float shieldPercent, float hullPercent, bool isBossActive)
    {
        _hostileTargetCount = Math.Max(0, hostileTargetCount);
        _activeThreat = activeThreat;
        _shieldPercent = Math.Clamp(shieldPercent, 0.0f, 1.0f);
        _hullPercent = Math.Clamp(hullPercent, 0.0f, 1.0f);
        _isBossActive = isBossActive;
    }

    public void ForceIntensity(float intensity, float holdDuration = 3.0f)
    {
        _calculator.ForceIntensity(intensity, holdDuration);
    }

    /// <summary>
    /// Returns telemetry to calm defaults and restarts the pattern at cycle 0; `_latestState` keeps
    /// its last value until the next frame.
    /// </summary>
    public void ResetDirector()
    {
        _calculator.Reset();
        _hostileTargetCount = 0;
        _activeThreat = ThreatAlertKind.None;
        _shieldPercent = 1.0f;
        _hullPercent = 1.0f;
        _isBossActive = false;
        _currentCycle = 0.0;
        _lastQueryCycle = 0.0;
    }

    private void TriggerBreakbeatSlice(PatternEvent ev)
    {
        if (!IsInsideTree() || _slicePlayers.Length == 0) return;

        // Out-of-range indices go to the nearest slice: with eight slices, 9 plays slice 7 and -1
        // plays slice 0.
        int sampleIdx = Math.Clamp(ev.SampleIndex, 0, _slicePlayers.Length - 1);
        var player = _slicePlayers[sampleIdx];
        if (!player.IsInsideTree()) return;

        // Set volume
        float baseGain = Math.Clamp(ev.Gain * (_latestState.BreakbeatChopDensity * 0.35f), 0.05f, 1.0f);
        player.VolumeDb = Mathf.LinearToDb(baseGain);

        player.Play();
    }

    private AudioStreamPlayer CreatePlayer(string name, AudioStream stream, int maxPolyphony, float volumeDb)
    {
        var player = new AudioStreamPlayer
        {
            Name = name,
            Stream = stream,
            MaxPolyphony = maxPolyphony,
            VolumeDb = volumeDb,
            Bus = "Music"
        };
        // As a child, the player is freed with this node.
        AddChild(player);
        return player;
    }
}
