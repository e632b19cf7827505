/*
 * Makes sure the SFX, Engine, UI and Music buses exist, each sending to Master. Buses that already
 * exist are left as they are, so repeated calls are harmless.
 */
using Godot;

namespace BeltaZa.PeldaTor.Client.Audio;

/// <summary>
/// Procedurally configures and registers custom AudioServer buses for layered spatial mixing:
/// Master → Music / SFX / Engine / UI
/// </summary>
public static class TacticalAudioBusManager
{
    public const string MasterBus = "Master";
    public const string MusicBus = "Music";
    public const string SfxBus = "SFX";
    public const string EngineBus = "Engine";
    public const string UiBus = "UI";

    public static void EnsureTacticalBuses()
    {
        EnsureBus(SfxBus);
        EnsureBus(EngineBus);
        EnsureBus(UiBus);
        EnsureBus(MusicBus);
    }

    private static void EnsureBus(string busName)
    {
        // A negative index means no bus with this name exists yet.
        int idx = AudioServer.GetBusIndex(busName);
        if (idx < 0)
        {
            // The new bus is appended after all existing buses.
            idx = AudioServer.GetBusCount();
            AudioServer.AddBus(idx);
            AudioServer.SetBusName(idx, busName);
            AudioServer.SetBusSend(idx, MasterBus);
            AudioServer.SetBusVolumeDb(idx, 0.0f);
        }
    }
}
