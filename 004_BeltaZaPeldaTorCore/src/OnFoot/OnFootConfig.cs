/*
 * Holds the tuning values for on-foot movement as an immutable record struct, with speeds in
 * metres per second, accelerations in metres per second squared and timing windows counted in
 * ticks.
 */
namespace BeltaZa.PeldaTor.Core.OnFoot;

/// <summary>
/// As a readonly record struct, two configs compare equal by value, and a variant can be made from
/// Default with a with-expression.
/// </summary>
public readonly record struct OnFootConfig(
    float WalkSpeedMps,
    float JogSpeedMps,
    float SprintSpeedMps,
    float CrouchSpeedMps,
    float AccelerationMps2,
    float DecelerationMps2,
    float AirControlFraction,
    float JumpSpeedMps,
    float GravityMps2,
    float TerminalFallSpeedMps,
    float TurnRateRadPerSecond,
    float InputDeadzone,
    float StepHeightMeters,
    float HardLandingSpeedMps,
    int LandingRecoveryTicks,
    float LandingSpeedFactor,
    int CoyoteTicks,
    int JumpBufferTicks)
{
    /// <summary>
    /// Each read builds a new value; its speeds rise from crouch 1.4 through walk 1.6 and jog 4.0
    /// to sprint 6.5.
    /// </summary>
    public static OnFootConfig Default => new(
        WalkSpeedMps: 1.6f,
        JogSpeedMps: 4.0f,
        SprintSpeedMps: 6.5f,
        CrouchSpeedMps: 1.4f,
        AccelerationMps2: 20.0f,
        DecelerationMps2: 26.0f,
        AirControlFraction: 0.35f,
        JumpSpeedMps: 5.2f,
        GravityMps2: 16.0f,
        TerminalFallSpeedMps: 40.0f,
        TurnRateRadPerSecond: 12.0f,
        InputDeadzone: 0.10f,
        StepHeightMeters: 0.35f,
        HardLandingSpeedMps: 5.5f,
        LandingRecoveryTicks: 14,
        LandingSpeedFactor: 0.40f,
        CoyoteTicks: 6,
        JumpBufferTicks: 6);
}
