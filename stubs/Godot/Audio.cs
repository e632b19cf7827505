// Stand-in for the Godot engine (not the engine's code): the audio bus layout, WAV streams as data,
// and players whose playback advances with the frame clock (no sound is produced; the frames that
// would have been mixed are counted).
namespace Godot;

public static class AudioServer
{
    private sealed class Bus
    {
        internal string Name = "";
        internal float VolumeDb;
        internal bool Mute;
        internal string Send = "";
    }

    private static readonly List<Bus> Buses = new() { new Bus { Name = "Master" } };

    public static int GetBusCount() => Buses.Count;

    public static int GetBusIndex(StringName busName) => Buses.FindIndex(b => b.Name == busName.Text);

    public static void AddBus(int atPosition = -1)
    {
        var bus = new Bus { Name = "New Bus", Send = "Master" };
        if (atPosition < 0 || atPosition >= Buses.Count) Buses.Add(bus);
        else Buses.Insert(atPosition, bus);
    }

    public static void SetBusName(int busIdx, string name) { if (Get(busIdx) is { } b) b.Name = name; }
    public static void SetBusSend(int busIdx, StringName send) { if (Get(busIdx) is { } b) b.Send = send.Text; }
    public static void SetBusVolumeDb(int busIdx, float volumeDb) { if (Get(busIdx) is { } b) b.VolumeDb = volumeDb; }
    public static void SetBusMute(int busIdx, bool enable) { if (Get(busIdx) is { } b) b.Mute = enable; }

    private static Bus? Get(int busIdx)
    {
        if (busIdx >= 0 && busIdx < Buses.Count) return Buses[busIdx];
        GD.PushError($"Bus index {busIdx} is out of bounds ({Buses.Count}).");
        return null;
    }
}

public class AudioStream : Resource
{
    internal virtual int Rate => 44100;

    // Length in frames; -1 for a stream that does not end.
    internal virtual long LengthFrames => -1;
}

public class AudioStreamWav : AudioStream
{
    public enum FormatEnum { Format16Bits = 1 }
    public enum LoopModeEnum { Forward = 1 }

    public AudioStreamWav() { }

    public byte[] Data { get; set; } = System.Array.Empty<byte>();
    public FormatEnum Format { get; set; }
    public LoopModeEnum LoopMode { get; set; }
    public int LoopBegin { get; set; }
    public int LoopEnd { get; set; }
    public int MixRate { get; set; } = 44100;
    public bool Stereo { get; set; }

    internal override int Rate => MixRate;

    internal override long LengthFrames =>
        LoopMode == LoopModeEnum.Forward ? -1 : Data.Length / ((Format == FormatEnum.Format16Bits ? 2 : 1) * (Stereo ? 2 : 1));
}

// The voices of one player: each Play starts a voice (up to the polyphony), and each frame every
// voice advances by the frame's share of the stream's mix rate.
internal sealed class AudioVoices
{
    private readonly List<long> _positions = new();

    internal long FramesPlayed;
    internal bool Playing => _positions.Count > 0;

    internal void Start(AudioStream stream, float fromPosition, int maxPolyphony)
    {
        while (_positions.Count >= Math.Max(1, maxPolyphony)) _positions.RemoveAt(0);
        _positions.Add((long)(fromPosition * stream.Rate));
    }

    internal void Stop() => _positions.Clear();

    internal void Advance(AudioStream? stream, double seconds)
    {
        if (stream == null) { _positions.Clear(); return; }
        long step = (long)Math.Round(stream.Rate * seconds);
        long length = stream.LengthFrames;
        for (int i = _positions.Count - 1; i >= 0; i--)
        {
            long played = length < 0 ? step : Math.Clamp(length - _positions[i], 0, step);
            FramesPlayed += played;
            _positions[i] += played;
            if (length >= 0 && _positions[i] >= length) _positions.RemoveAt(i);
        }
    }
}

public class AudioStreamPlayer : Node
{
    private readonly AudioVoices _voices = new();

    public AudioStreamPlayer() { }

    public AudioStream? Stream { get; set; }
    /// <summary>
    /// Volume and bus are only stored, and no gain or routing is applied. Godot mixes the stream at
    /// this level into the named bus.
    /// </summary>
    public float VolumeDb { get; set; }
    public int MaxPolyphony { get; set; } = 1;
    public StringName Bus { get; set; } = "Master";

    public bool Playing
    {
        get => _voices.Playing;
        set { if (value) Play(); else Stop(); }
    }

    // Host/test view: audio frames mixed so far by this player.
    public long FramesPlayed => _voices.FramesPlayed;

    public void Play(float fromPosition = 0f)
    {
        if (Tree == null) { GD.PushError("Playback can only happen when a node is inside the scene tree."); return; }
        if (Stream != null) _voices.Start(Stream, fromPosition, MaxPolyphony);
    }

    public void Stop() => _voices.Stop();

    internal override void InternalProcess(double delta) => _voices.Advance(Stream, delta);

    internal override void ExitingTree() => _voices.Stop();
}

public class AudioStreamPlayer3D : Node3D
{
    private readonly AudioVoices _voices = new();

    public AudioStreamPlayer3D() { }

    public AudioStream? Stream { get; set; }
    public bool Autoplay { get; set; }
    public float VolumeDb { get; set; }
    /// <summary>
    /// UnitSize and MaxDistance are only stored, so distance never changes playback here. Godot
    /// attenuates 3D sound by them.
    /// </summary>
    public float UnitSize { get; set; } = 10f;
    public float MaxDistance { get; set; }

    // Host/test view: audio frames mixed so far by this player.
    public long FramesPlayed => _voices.FramesPlayed;

    internal bool Playing => _voices.Playing;

    public void Play(float fromPosition = 0f)
    {
        if (Tree == null) { GD.PushError("Playback can only happen when a node is inside the scene tree."); return; }
        if (Stream != null) _voices.Start(Stream, fromPosition, 1);
    }

    internal override void PostEnterTree()
    {
        if (Autoplay) Play();
    }

    internal override void InternalProcess(double delta) => _voices.Advance(Stream, delta);

    internal override void ExitingTree() => _voices.Stop();
}
