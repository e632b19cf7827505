/*
 * Maps each logical control action to the short label shown on screen for the active input device,
 * then builds bracketed prompt text from that label. GetGlyphLabel does the lookup with an outer
 * switch on the action and an inner switch on the device. FormatPrompt is the only caller shown,
 * and it adds just the brackets and the description. Neither method keeps state, so the same pair
 * always gives the same text. A missing or unrecognised action or device never throws; it falls
 * through to the "---" placeholder.
 */
namespace BeltaZa.PeldaTor.Core.Control;

/// <summary>
/// Deterministic static database mapping logical action commands
/// to device physical input glyph labels.
/// </summary>
public static class InputGlyphCatalog
{
    /// <summary>
    /// Resolves the label mapping to a logical action and target hardware device.
    /// </summary>
    /// <param name="action">The abstract logical simulation command.</param>
    /// <param name="device">The current hardware interface head device.</param>
    /// <returns>Readable human-readable glyph prompt string (e.g., "SPACE", "X", "RT").</returns>
    public static string GetGlyphLabel(TacticalInputAction action, InputDeviceType device)
    {
        // Each action arm carries its own device switch, so a new action needs a label for every
        // device, and a new device needs an entry in every arm. Without that entry, the pair
        // quietly shows "---". Labels repeat across devices. For example, "X" is the keyboard key
        // for ToggleSiegeMode and also the Xbox button for ToggleGroundMode, so a label alone does
        // not identify a device. GenericGamepad uses numbered face buttons (BTN 0 to BTN 3) but
        // trigger and bumper names such as RT and LB. CycleTarget returns "R3" for every gamepad
        // type.
        return action switch
        {
            TacticalInputAction.ThrottleBoost => device switch
            {
                InputDeviceType.KeyboardMouse => "SPACE",
                InputDeviceType.Xbox => "A",
                InputDeviceType.PlayStation => "✕",
                InputDeviceType.NintendoSwitch => "B",
                InputDeviceType.GenericGamepad => "BTN 0",
                _ => "---"
            },
            TacticalInputAction.AirBrake => device switch
            {
                InputDeviceType.KeyboardMouse => "SHIFT",
                InputDeviceType.Xbox => "B",
                InputDeviceType.PlayStation => "○",
                InputDeviceType.NintendoSwitch => "A",
                InputDeviceType.GenericGamepad => "BTN 1",
                _ => "---"
            },
            TacticalInputAction.PrimaryFire => device switch
            {
                InputDeviceType.KeyboardMouse => "LMB",
                InputDeviceType.Xbox => "RT",
                InputDeviceType.PlayStation => "R2",
                InputDeviceType.NintendoSwitch => "ZR",
                InputDeviceType.GenericGamepad => "RT",
                _ => "---"
            },
            TacticalInputAction.SecondaryFire => device switch
            {
                InputDeviceType.KeyboardMouse => "RMB",
                InputDeviceType.Xbox => "LT",
                InputDeviceType.PlayStation => "L2",
                InputDeviceType.NintendoSwitch => "ZL",
                InputDeviceType.GenericGamepad => "LT",
                _ => "---"
            },
            TacticalInputAction.ToggleFrameRole => device switch
            {
                InputDeviceType.KeyboardMouse => "TAB",
                InputDeviceType.Xbox => "Y",
                InputDeviceType.PlayStation => "△",
                InputDeviceType.NintendoSwitch => "X",
                InputDeviceType.GenericGamepad => "BTN 3",
                _ => "---"
            },
            TacticalInputAction.ToggleGroundMode => device switch
            {
                InputDeviceType.KeyboardMouse => "G",
                InputDeviceType.Xbox => "X",
                InputDeviceType.PlayStation => "□",
                InputDeviceType.NintendoSwitch => "Y",
                InputDeviceType.GenericGamepad => "BTN 2",
                _ => "---"
            },
            TacticalInputAction.ToggleSiegeMode => device switch
            {
                InputDeviceType.KeyboardMouse => "X",
                InputDeviceType.Xbox => "LB",
                InputDeviceType.PlayStation => "L1",
                InputDeviceType.NintendoSwitch => "L",
                InputDeviceType.GenericGamepad => "LB",
                _ => "---"
            },
            TacticalInputAction.FreeLook => device switch
            {
                InputDeviceType.KeyboardMouse => "ALT",
                InputDeviceType.Xbox => "RB",
                InputDeviceType.PlayStation => "R1",
                InputDeviceType.NintendoSwitch => "R",
                InputDeviceType.GenericGamepad => "RB",
                _ => "---"
            },
            TacticalInputAction.ResetFlight => device switch
            {
                InputDeviceType.KeyboardMouse => "R",
                InputDeviceType.Xbox => "BACK",
                InputDeviceType.PlayStation => "SHARE",
                InputDeviceType.NintendoSwitch => "-",
                InputDeviceType.GenericGamepad => "SELECT",
                _ => "---"
            },
            TacticalInputAction.TacticalMenu => device switch
            {
                InputDeviceType.KeyboardMouse => "ESC",
                InputDeviceType.Xbox => "START",
                InputDeviceType.PlayStation => "OPTIONS",
                InputDeviceType.NintendoSwitch => "+",
                InputDeviceType.GenericGamepad => "START",
                _ => "---"
            },
            TacticalInputAction.CycleTarget => device switch
            {
                InputDeviceType.KeyboardMouse => "E",
                InputDeviceType.Xbox => "R3",
                InputDeviceType.PlayStation => "R3",
                InputDeviceType.NintendoSwitch => "R3",
                InputDeviceType.GenericGamepad => "R3",
                _ => "---"
            },
            _ => "---"
        };
    }

    /// <summary>
    /// Formats a combined, human-readable command prompt string (e.g., "[A] Ship Affinity").
    /// </summary>
    /// <param name="action">The logical command workflow.</param>
    /// <param name="device">The active hardware head device.</param>
    /// <param name="actionDescription">Localized text describing the action (e.g., "Ship Affinity", "Fleet Mode").</param>
    /// <returns>The composed prompt string formatting (e.g., "[A] Fleet Mode").</returns>
    public static string FormatPrompt(TacticalInputAction action, InputDeviceType device, string actionDescription)
    {
        // The result is the label in square brackets, then one space, then the description exactly
        // as passed in. For example, PrimaryFire with PlayStation and "Fire" traces to "R2" and
        // gives "[R2] Fire". An unmapped pair gives "[---] Fire". A null description prints as
        // empty text, which leaves "[R2] " with a trailing space.
        return $"[{GetGlyphLabel(action, device)}] {actionDescription}";
    }
}
