using Godot;

namespace BeltaZa.PeldaTor.Client.Adapters;

/// <summary>Known zone scene paths in tracked-folder order.</summary>
public static class UniverseZoneSceneCatalog
{
    /// <summary>Maps zone identifiers to their Godot scene paths.</summary>
    public static string GetZoneScenePath(uint zoneId) => zoneId switch
    {
        0 => "res://Scenes/OryxCradleTestCourse.tscn",
        10 => "res://Scenes/Zones/Directorate/Zone10_AeroBaseApex.tscn",
        11 => "res://Scenes/Zones/Directorate/Zone11_AzureMeridian.tscn",
        12 => "res://Scenes/Zones/Directorate/Zone12_CitadelSpires.tscn",
        20 => "res://Scenes/Zones/Syndicate/Zone20_RustworksFoundry.tscn",
        21 => "res://Scenes/Zones/Syndicate/Zone21_CrimsonGulch.tscn",
        22 => "res://Scenes/Zones/Syndicate/Zone22_ScrapbeltZero.tscn",
        50 => "res://Scenes/Zones/Contested/Zone50_Sector42_FrontierReactor.tscn",
        _ => "res://Scenes/Zones/Directorate/Zone10_AeroBaseApex.tscn",
    };

    /// <summary>Maps number-row debug keycodes to zone identifiers.</summary>
    public static uint KeyToZoneId(Key key) => key switch
    {
        Key.Key0 => 0,
        Key.Key1 => 10,
        Key.Key2 => 11,
        Key.Key3 => 12,
        Key.Key4 => 50,
        Key.Key5 => 22,
        Key.Key6 => 21,
        Key.Key7 => 20,
        _ => 0,
    };
}
