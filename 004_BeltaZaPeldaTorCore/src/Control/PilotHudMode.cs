namespace BeltaZa.PeldaTor.Core.Control;

/// <summary>
/// Discrete presentation domains for the active pilot HUD surface rendering during a session.
/// </summary>
public enum PilotHudMode
{
    /// <summary>
    /// Explicit values keep each mode stable wherever it is stored or compared as a number.
    /// </summary>
    AirborneCombat = 0,
    SpaceportPedestrian = 1,
    ModalTerminalOpen = 2
}
