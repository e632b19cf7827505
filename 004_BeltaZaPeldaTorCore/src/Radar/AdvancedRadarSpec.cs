/*
 * Bundles the lock-on and salvo limits for an advanced radar as one immutable value, and
 * CreateDefault supplies a single fixed set of tuning numbers.
 */
namespace BeltaZa.PeldaTor.Core.Radar;

public readonly record struct AdvancedRadarSpec(float MaxLockRange,
											    float LockOnConeAngleRad,
											    uint RequiredLockTicks,
											    float SalvoCooldownSeconds,
											    uint MissilesPerSalvo)
{
	public static AdvancedRadarSpec CreateDefault()
	{
		return new AdvancedRadarSpec(MaxLockRange: 1200f,
								    LockOnConeAngleRad: 0.523599f,
									RequiredLockTicks: 45u,
									SalvoCooldownSeconds: 2.5f,
									MissilesPerSalvo: 2u);
	}
}
