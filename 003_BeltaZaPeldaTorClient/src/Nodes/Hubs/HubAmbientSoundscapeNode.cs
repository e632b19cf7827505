/*
 * Synthesizes three mono 16-bit clips at 22050 Hz in memory and plays each from its own positional
 * audio player, placed at a fixed offset under this node. _Ready reads the profile once to build
 * the clips and players. Afterwards, _Process only re-reads the chime interval from the profile
 * each frame and uses it to replay the chime on a countdown. The drone and ventilation clips loop
 * forward over their whole length, while the chime has no loop settings and plays only when the
 * timer fires. Every synthesizer converts its float samples to bytes through WriteInt16Sample.
 */
using System;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Hubs;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

/// <summary>
/// Procedural 3D hub soundscape — real-time sine/noise synthesis without external .wav assets.
/// </summary>
public partial class HubAmbientSoundscapeNode : Node3D
{
    /// <summary>
    /// Must be assigned before _Ready for the clips to reflect it, since the setter only replaces
    /// the field and never rebuilds audio.
    /// </summary>
    private HubAtmosphereProfile _profile = HubAtmosphereProfile.AeroBaseApex;
    private AudioStreamPlayer3D? _reactorDronePlayer;
    private AudioStreamPlayer3D? _ventilationSteamPlayer;
    private AudioStreamPlayer3D? _paChimePlayer;
    /// <summary>
    /// Seconds left until the next chime; counted down in _Process.
    /// </summary>
    private float _paChimeTimerSeconds;

    private const int MixRate = 22050;

    public HubAtmosphereProfile Profile { get => _profile; set => _profile = value; }
    public AudioStreamPlayer3D? ReactorDronePlayer => _reactorDronePlayer;
    public AudioStreamPlayer3D? VentilationSteamPlayer => _ventilationSteamPlayer;
    public AudioStreamPlayer3D? PaChimePlayer => _paChimePlayer;

    public override void _Ready()
    {
        // The first chime comes at half the interval, but never before 3 s; for example, a 20 s
        // interval gives 10 s and a 4 s interval gives 3 s.
        _paChimeTimerSeconds = MathF.Max(3.0f, _profile.PaChimeIntervalSeconds * 0.5f);

        _reactorDronePlayer = CreateSpatialPlayer(
            "DrydockReactorDronePlayer3D",
            new Vector3(0.0f, 2.5f, 0.0f),
            SynthesizeReactorDroneLoop(_profile.ReactorDroneBaseFreqHz),
            volumeDb: -8.0f,
            maxDistance: 55.0f,
            autoplay: true);

        _ventilationSteamPlayer = CreateSpatialPlayer(
            "RefineryVentilationPlayer3D",
            new Vector3(-38.0f, 3.0f, 0.0f),
            SynthesizeVentilationSteamLoop(_profile.VentilationNoiseGain),
            volumeDb: -10.0f,
            maxDistance: 45.0f,
            autoplay: true);

        _paChimePlayer = CreateSpatialPlayer(
            "WarRoomPaChimePlayer3D",
            new Vector3(0.0f, 3.5f, -28.0f),
            SynthesizeAerospacePaChime(_profile.ReactorDroneBaseFreqHz),
            volumeDb: -9.0f,
            maxDistance: 65.0f,
            autoplay: false);
    }

    public override void _Process(double delta)
    {
        // Later chimes are spaced at least 4 s apart. Resetting to the full interval discards any
        // overshoot below zero instead of carrying it into the next wait.
        var interval = MathF.Max(4.0f, _profile.PaChimeIntervalSeconds);
        _paChimeTimerSeconds -= (float)delta;
        if (_paChimeTimerSeconds <= 0.0f)
        {
            _paChimeTimerSeconds = interval;
            _paChimePlayer?.Play();
        }
    }

    public static AudioStreamWav SynthesizeReactorDroneLoop(float baseFreqHz)
    {
        // 2-second seamless loop: fundamental + octave + low harmonic with breathing amplitude
        const int durationSeconds = 2;
        var sampleCount = MixRate * durationSeconds;
        var buffer = new byte[sampleCount * 2];
        // Floored at 24 Hz. The 2 s loop wraps without a phase jump only when twice the
        // fundamental is a whole number, for example 30 Hz or 30.5 Hz.
        var fundamental = MathF.Max(24.0f, baseFreqHz);
        var secondHarmonic = fundamental * 2.0f;
        var thirdHarmonic = fundamental * 3.0f;

        for (var i = 0; i < sampleCount; i++)
        {
            var t = i / (float)MixRate;
            // The 0.5 Hz swell completes exactly one cycle per 2 s loop, so the amplitude matches
            // at the wrap; it ranges from 0.64 to 1.0.
            var breathing = 0.82f + 0.18f * MathF.Sin(t * (MathF.PI * 2.0f) * 0.5f);
            var s1 = MathF.Sin(t * fundamental * (MathF.PI * 2.0f)) * 0.58f;
            var s2 = MathF.Sin(t * secondHarmonic * (MathF.PI * 2.0f)) * 0.28f;
            var s3 = MathF.Sin(t * thirdHarmonic * (MathF.PI * 2.0f)) * 0.14f;
            // The partial weights sum to 1.0, so the peak stays at or below 0.22 of full scale.
            var sample = (s1 + s2 + s3) * breathing * 0.22f;
            WriteInt16Sample(buffer, i, sample);
        }

        return new AudioStreamWav
        {
            Format = AudioStreamWav.FormatEnum.Format16Bits,
            MixRate = MixRate,
            Stereo = false,
            LoopMode = AudioStreamWav.LoopModeEnum.Forward,
            LoopBegin = 0,
            LoopEnd = sampleCount,
            Data = buffer,
        };
    }

    public static AudioStreamWav SynthesizeVentilationSteamLoop(float noiseGain)
    {
        const int durationSeconds = 2;
        var sampleCount = MixRate * durationSeconds;
        var buffer = new byte[sampleCount * 2];
        // Because the seed is a constant, the generator starts from the same state on every call.
        var rng = Xoroshiro128StarStar.Create(0x70503010ul);
        var gain = Math.Clamp(noiseGain, 0.05f, 0.85f);
        var filtered = 0.0f;

        for (var i = 0; i < sampleCount; i++)
        {
            var t = i / (float)MixRate;
            var noise = rng.NextSingle() * 2.0f - 1.0f;
            // This one-pole low-pass keeps 88% of the previous value and adds 12% of new noise,
            // dulling white noise into a hiss that starts from silence.
            filtered = filtered * 0.88f + noise * 0.12f;
            // The sine stays non-negative over the 0–2 s loop and peaks at t = 1; the sixth power
            // narrows this into a burst. The resulting factor runs from 0.45 at the loop edges to
            // 1.0 at 1 s.
            var burstEnvelope = MathF.Pow(MathF.Max(0.0f, MathF.Sin(t * MathF.PI * 0.5f)), 6.0f);
            var sample = filtered * gain * (0.45f + 0.55f * burstEnvelope);
            WriteInt16Sample(buffer, i, sample);
        }

        return new AudioStreamWav
        {
            Format = AudioStreamWav.FormatEnum.Format16Bits,
            MixRate = MixRate,
            Stereo = false,
            LoopMode = AudioStreamWav.LoopModeEnum.Forward,
            LoopBegin = 0,
            LoopEnd = sampleCount,
            Data = buffer,
        };
    }

    public static AudioStreamWav SynthesizeAerospacePaChime(float baseFreqHz)
    {
        const float durationSeconds = 0.75f;
        // 0.75 × 22050 = 16537.5, which truncates to 16537 samples.
        var sampleCount = (int)(MixRate * durationSeconds);
        var buffer = new byte[sampleCount * 2];
        // Ascending three-note chime in a high register: root, major third, fifth
        var roots = MathF.Max(440.0f, baseFreqHz * 8.0f);
        var notes = new[] { roots, roots * 1.25f, roots * 1.5f };
        var noteStarts = new[] { 0.0f, 0.28f, 0.58f };

        for (var i = 0; i < sampleCount; i++)
        {
            var t = i / (float)MixRate;
            // These thresholds repeat noteStarts and must be kept in step with it.
            var noteIndex = t < 0.28f ? 0 : t < 0.58f ? 1 : 2;
            var noteT = t - noteStarts[noteIndex];
            var noteFreq = notes[noteIndex];
            // Each note decays from its own start, so the first note has fallen to about 0.12
            // (exp(-2.1)) when the second begins.
            var env = MathF.Exp(-noteT * 7.5f);
            // Phase is taken from absolute t, not from noteT.
            var sample = MathF.Sin(t * noteFreq * MathF.PI * 2.0f) * env * 0.16f;
            WriteInt16Sample(buffer, i, sample);
        }

        return new AudioStreamWav
        {
            Format = AudioStreamWav.FormatEnum.Format16Bits,
            MixRate = MixRate,
            Stereo = false,
            Data = buffer,
        };
    }

    private AudioStreamPlayer3D CreateSpatialPlayer(
        string name,
        Vector3 position,
        AudioStreamWav stream,
        float volumeDb,
        float maxDistance,
        bool autoplay)
    {
        var player = new AudioStreamPlayer3D
        {
            Name = name,
            Position = position,
            Stream = stream,
            VolumeDb = volumeDb,
            UnitSize = 10.0f,
            MaxDistance = maxDistance,
            Autoplay = autoplay,
        };
        // As children, the players are positioned relative to this node.
        AddChild(player);
        return player;
    }

    private static void WriteInt16Sample(byte[] buffer, int sampleIndex, float normalizedSample)
    {
        // Clamping keeps the value within the short range; the cast truncates toward zero, and the
        // bytes are stored low then high (little-endian).
        var value = (short)(Math.Clamp(normalizedSample, -1.0f, 1.0f) * 32767.0f);
        buffer[sampleIndex * 2] = (byte)(value & 0xFF);
        buffer[sampleIndex * 2 + 1] = (byte)((value >> 8) & 0xFF);
    }
}
