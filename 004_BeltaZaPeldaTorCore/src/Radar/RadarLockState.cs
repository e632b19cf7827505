namespace BeltaZa.PeldaTor.Core.Radar;

/// <summary>
/// Stage of the radar target lock cycle.
/// </summary>
public enum RadarLockState
{
    /// <summary>
    /// Idle is the default value; the stages are listed in cycle order.
    /// </summary>
    Idle,
    Scanning,
    Locking,
    Locked,
    SalvoRelease,
    Cooldown
}
