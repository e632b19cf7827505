/*
 * Translates physical keys and joypad buttons into TacticalInputAction values through fixed switch
 * tables. Some keys also yield a quick-warp zone id from UniverseZoneSceneCatalog, with
 * uint.MaxValue meaning no id was set. The shared Instance is used by UniverseZoneInputNavigator,
 * which dispatches the action when it is not None and otherwise uses the zone id.
 */
using BeltaZa.PeldaTor.Core.Control;
using Godot;

namespace BeltaZa.PeldaTor.Client.Adapters;

public interface ITacticalInputBindingAdapter
{
    /// <summary>
    /// Returns false with action None for unbound keys; quickWarpZoneId is meaningful only when it
    /// differs from uint.MaxValue.
    /// </summary>
    bool TryMapKey(Key physicalKey, out TacticalInputAction action, out uint quickWarpZoneId);
    bool TryMapJoypadButton(JoyButton button, out TacticalInputAction action);
}

public sealed class DefaultTacticalInputBindingAdapter : ITacticalInputBindingAdapter
{
    /// <summary>
    /// The adapter holds no state, so one shared instance serves every caller.
    /// </summary>
    public static readonly DefaultTacticalInputBindingAdapter Instance = new();

    public bool TryMapKey(Key physicalKey, out TacticalInputAction action, out uint quickWarpZoneId)
    {
        // The sentinel is assigned before the switch so every path leaves it set unless a digit
        // case overrides it.
        quickWarpZoneId = uint.MaxValue;
        switch (physicalKey)
        {
            case Key.Escape: action = TacticalInputAction.TacticalMenu; return true;
            case Key.Tab: action = TacticalInputAction.ToggleFrameRole; return true;
            case Key.G: action = TacticalInputAction.ToggleGroundMode; return true;
            case Key.X: action = TacticalInputAction.ToggleSiegeMode; return true;
            case Key.R: action = TacticalInputAction.ResetFlight; return true;
            case Key.B: action = TacticalInputAction.ToggleFlightAssist; return true;
            case Key.O: action = TacticalInputAction.OpenWorkbench; return true;
            // C and K both open the character sheet.
            case Key.C:
            case Key.K: action = TacticalInputAction.OpenCharacterSheet; return true;
            case Key.I: action = TacticalInputAction.OpenInventoryGrid; return true;
            case Key.H: action = TacticalInputAction.OpenEventHub; return true;
            case Key.L: action = TacticalInputAction.OpenQuestJournal; return true;
            case Key.M: action = TacticalInputAction.OpenConflictMap; return true;
            case Key.J: action = TacticalInputAction.UseRepairConsumable; return true;
            // Each digit key shares its action with an F key, but only the digit looks up a zone
            // id. F1 therefore returns uint.MaxValue while Key1 returns the catalog id.
            case Key.Key1:
            case Key.F1:
                action = TacticalInputAction.QuickWarpAlphaCluster;
                if (physicalKey == Key.Key1) quickWarpZoneId = UniverseZoneSceneCatalog.KeyToZoneId(physicalKey);
                return true;
            case Key.Key2:
            case Key.F2:
                action = TacticalInputAction.QuickWarpIndustrialNebula;
                if (physicalKey == Key.Key2) quickWarpZoneId = UniverseZoneSceneCatalog.KeyToZoneId(physicalKey);
                return true;
            case Key.Key3:
            case Key.F3:
                action = TacticalInputAction.QuickWarpRedShiftHazard;
                if (physicalKey == Key.Key3) quickWarpZoneId = UniverseZoneSceneCatalog.KeyToZoneId(physicalKey);
                return true;
            // Keys 4 and 5 return both an action and a zone id; because the action is not None,
            // the navigator dispatches it and does not use the zone id.
            case Key.Key4: action = TacticalInputAction.UseShieldConsumable; quickWarpZoneId = UniverseZoneSceneCatalog.KeyToZoneId(physicalKey); return true;
            case Key.Key5: action = TacticalInputAction.QuickWarpRecruitInstituteCostalRuins; quickWarpZoneId = UniverseZoneSceneCatalog.KeyToZoneId(physicalKey); return true;
            // These keys return true with action None, so the caller's only use for them is the
            // zone id.
            case Key.Key0:
            case Key.Key6:
            case Key.Key7:
            case Key.Key8: action = TacticalInputAction.None; quickWarpZoneId = UniverseZoneSceneCatalog.KeyToZoneId(physicalKey); return true;
            // Unlisted keys, Key9 included, return false.
            default: action = TacticalInputAction.None; return false;
        }
    }

    /// <summary>
    /// Joypad bindings never carry a zone id and cover five buttons; any other button returns false
    /// with None.
    /// </summary>
    public bool TryMapJoypadButton(JoyButton button, out TacticalInputAction action)
    {
        switch (button)
        {
            case JoyButton.Start: action = TacticalInputAction.TacticalMenu; return true;
            case JoyButton.Y: action = TacticalInputAction.ToggleFrameRole; return true;
            case JoyButton.X: action = TacticalInputAction.ToggleGroundMode; return true;
            case JoyButton.LeftShoulder: action = TacticalInputAction.ToggleSiegeMode; return true;
            case JoyButton.Back: action = TacticalInputAction.ResetFlight; return true;
            default: action = TacticalInputAction.None; return false;
        }
    }
}
