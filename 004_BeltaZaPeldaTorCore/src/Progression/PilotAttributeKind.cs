namespace BeltaZa.PeldaTor.Core.Progression;

/// <summary>
/// Pilot attribute categories.
/// </summary>
public enum PilotAttributeKind
{
    /// <summary>
    /// Values follow declaration order starting at zero.
    /// </summary>
    Attack,
    Defense,
    Evasion,
    Fuel,
    Spirit,
    Agility
}
