/*
 * Enumerates selectable input device profiles with fixed numeric values, keyboard-and-mouse being
 * zero.
 */
namespace BeltaZa.PeldaTor.Client.Adapters;

/// <summary>
/// Controller profile identifiers.
/// </summary>
public enum ControllerProfileKind
{
    KeyboardMouse = 0,
    XboxDualSenseGamepad = 1,
    ThrustmasterT16000M = 2,
    LogitechExtreme3DPro = 3,
    VkbGladiatorNxt = 4
}
