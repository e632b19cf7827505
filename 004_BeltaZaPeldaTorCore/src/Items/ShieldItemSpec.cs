using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Specifies the static mechanical statistics and recharge parameters for a shield item module.
/// </summary>
public readonly record struct ShieldItemSpec(
    uint ItemId,
    string Name,
    FrameRole AllowedFrameRole,
    float MaxShieldPoints,
    float RechargeDelaySeconds,
    float RegenRatePerSecond,
    float ExplosiveSplashMitigationPercent)
{
    /// <summary>Checks if this shield item is compatible with a specific frame role.</summary>
    public bool CanMountOn(FrameRole role) =>
        AllowedFrameRole == FrameRole.Universal || AllowedFrameRole == role;

    /// <summary>Creates a baseline rapid-cycle pulse shield (Aero/Scout compatible).</summary>
    public static ShieldItemSpec CreateRapidCyclePulseShield(
        uint itemId = 401,
        string name = "AeroPulse Rapid-Cycle Matrix") =>
        new(
            itemId,
            name,
            FrameRole.Interceptor, // Aero / Scout compatible
            MaxShieldPoints: 850f,
            RechargeDelaySeconds: 1.8f,
            RegenRatePerSecond: 280f,
            ExplosiveSplashMitigationPercent: 0.05f);

    /// <summary>Creates a baseline fortress hardened dome shield (Fortress/Assault Hybrid).</summary>
    public static ShieldItemSpec CreateHardenedFortressDome(
        uint itemId = 402,
        string name = "Bastion Fortress Hardened Dome") =>
        new(
            itemId,
            name,
            FrameRole.AssaultHybrid, // Fortress / Assault Hybrid compatible
            MaxShieldPoints: 3600f,
            RechargeDelaySeconds: 6.0f,
            RegenRatePerSecond: 130f,
            ExplosiveSplashMitigationPercent: 0.2f);
}
