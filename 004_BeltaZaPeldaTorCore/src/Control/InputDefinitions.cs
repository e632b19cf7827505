/*
 * Declares the kinds of input device and the tactical actions that can be bound to input. The
 * action values follow declaration order, apart from one alias.
 */
namespace BeltaZa.PeldaTor.Core.Control;

/// <summary>
/// Kind of input device in use.
/// </summary>
public enum InputDeviceType
{
    KeyboardMouse,
    Xbox,
    PlayStation,
    NintendoSwitch,
    GenericGamepad,
    MobileTouch
}

/// <summary>
/// Bindable tactical input actions.
/// </summary>
public enum TacticalInputAction
{
    ThrottleBoost,
    AirBrake,
    PrimaryFire,
    SecondaryFire,
    ToggleFrameRole,
    ToggleGroundMode,
    ToggleSiegeMode,
    FreeLook,
    ResetFlight,
    TacticalMenu,
    /// <summary>
    /// PauseMenu takes TacticalMenu's value of 9, so the two cannot be told apart at run time and
    /// cannot both be case labels in one switch.
    /// </summary>
    PauseMenu = TacticalMenu,
    CycleTarget,
    /// <summary>
    /// None has the value 11, not 0, so a default or zeroed action reads as ThrottleBoost.
    /// </summary>
    None,
    OpenWorkbench,
    OpenCharacterSheet,
    OpenInventoryGrid,
    OpenEventHub,
    OpenQuestJournal,
    OpenConflictMap,
    ToggleFlightAssist,
    UseRepairConsumable,
    UseShieldConsumable,
    QuickWarpAlphaCluster,
    QuickWarpIndustrialNebula,
    QuickWarpRedShiftHazard,
    QuickWarpOryx,
    QuickWarpClaudiaBurg,
    QuickWarpGarmada,
    QuickWarpFontSystem,
    QuickWarpValencia,
    QuickWarpLofiMine,
    QuickWarpEmitballOlympiad,
    QuickWarpRecruitInstituteCostalRuins
}
