using System;
using BeltaZa.PeldaTor.Core.Zones;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Tactical warp grid with one button per quick-warp zone plus Freeport.
/// Each button reports its zone through <see cref="ZoneSelected"/>.
/// </summary>
public partial class TacticalZoneWarpGrid : GridContainer
{
    /// <summary>Fires when a zone button is pressed; passes the ZoneId.</summary>
    public Action<uint>? ZoneSelected { get; set; }

    /// <summary>
    /// Builds one button per quick-warp zone in catalogue order, then appends the Freeport button,
    /// so Freeport always takes the last cell of the four-column grid.
    /// </summary>
    public override void _Ready()
    {
        // Pass lets pointer events that miss a button reach the nodes behind the grid, while each
        // button uses Stop so its own clicks are not handed on.
        MouseFilter = MouseFilterEnum.Pass;
        Columns = 4;
        AddThemeConstantOverride("h_separation", 8);
        AddThemeConstantOverride("v_separation", 8);

        foreach (var zone in UniverseZoneCatalog.QuickWarpZones)
        {
            // Copied into a local so each Pressed handler reports its own zone's id.
            var zoneId = zone.ZoneId;
            var label = zone.ShortTacticalLabel;

            // Zone 0 in Directorate territory gets a brighter cyan than the other Directorate
            // zones; unknown factions fall back to that same cyan.
            var tabColor = zone.FactionTerritory switch
            {
                ZoneFaction.BeltaZaDirectorate => zoneId == 0u ? new Color(0.000f, 0.940f, 1.000f, 1f) : new Color(0.200f, 0.850f, 1.000f, 1f),
                ZoneFaction.SovereignSyndicate => new Color(1.000f, 0.350f, 0.200f, 1f),
                ZoneFaction.Contested => new Color(1.000f, 0.720f, 0.180f, 1f),
                ZoneFaction.Neutral => new Color(0.000f, 0.900f, 0.460f, 1f),
                _ => new Color(0.000f, 0.940f, 1.000f, 1f),
            };

            var button = TacticalMenuStyleCatalog.CreateButton(label, tabColor);
            button.CustomMinimumSize = new Vector2(100.0f, 36.0f);
            button.MouseFilter = MouseFilterEnum.Stop;

            button.Pressed += () => ZoneSelected?.Invoke(zoneId);
            AddChild(button);
        }

        // Freeport trading hub slot
        var freeport = FreeportZoneCatalog.FreeportCitadel;
        // Uses the Neutral green, since Freeport is not looked up by faction.
        var freeportButton = TacticalMenuStyleCatalog.CreateButton(
            freeport.ShortTacticalLabel,
            new Color(0.000f, 0.900f, 0.460f, 1f));
        freeportButton.CustomMinimumSize = new Vector2(100.0f, 36.0f);
        freeportButton.MouseFilter = MouseFilterEnum.Stop;
        freeportButton.Pressed += () => ZoneSelected?.Invoke(freeport.ZoneId);
        AddChild(freeportButton);
    }
}
