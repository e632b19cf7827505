namespace BeltaZa.PeldaTor.Core.Simulation;

/// <summary>
/// Lifecycle record: Active with optional invulnerability, or Destroyed with a countdown until
/// respawn.
/// </summary>
public readonly record struct PlayerLifecycleState(
    PlayerLifecycleKind Kind,
    float StateTimerSeconds,
    float InvulnerabilityRemainingSeconds,
    bool IsFlightInputDisabled
)
{
    /// <summary>Alive while in the Active lifecycle state.</summary>
    public bool IsAlive => Kind == PlayerLifecycleKind.Active;

    /// <summary>Damage/incoming damage is zero if invulnerable or destroyed.</summary>
    public bool IsInvulnerable => InvulnerabilityRemainingSeconds > 0f || Kind == PlayerLifecycleKind.Destroyed;

    /// <summary>Clean Active spawn state.</summary>
    public static readonly PlayerLifecycleState Initial = new(
        Kind: PlayerLifecycleKind.Active,
        StateTimerSeconds: 0f,
        InvulnerabilityRemainingSeconds: 0f,
        IsFlightInputDisabled: false
    );
}
