using System.Numerics;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Pure range / cooldown gating for the kiting behavior: disengage, fire and
/// lateral-strafe direction decisions.
/// </summary>
public static class MinimumRangeKeeper
{
    /// <summary>
    /// Hysteresis factor protects against disengage<->approach flapping at the exact
    /// <see cref="MobArchetypeTuningSpec.MinimumEngagementRangeMeters"/> boundary. Once a mob is
    /// disengaging, it must back off until distance >= MinRange * <see cref="ReengageHysteresisFactor"/>
    /// before leaving Disengage.
    /// </summary>
    public const float ReengageHysteresisFactor = 1.25f;

    /// <summary>
    /// Returns true when the mob's AI behavior should be overridden to
    /// <see cref="MobAiBehaviorKind.Disengage"/> for this tick.
    /// </summary>
    public static bool ShouldDisengage(MobAiBehaviorKind currentBehavior, float distanceMeters, float minimumRangeMeters)
    {
        // A zero or negative minimum range disables disengage entirely, which is the tuning
        // default for archetypes without a minimum range.
        if (minimumRangeMeters <= 0f)
        {
            return false;
        }
        // Example: with a 100m minimum, an approaching mob disengages under 100m but keeps
        // disengaging until it reaches 125m.
        var effectiveMin = currentBehavior == MobAiBehaviorKind.Disengage
            ? minimumRangeMeters * ReengageHysteresisFactor
            : minimumRangeMeters;
        return distanceMeters < effectiveMin;
    }

    /// <summary>
    /// Fire gate: emit only when the player is inside the [minimum, engagement] window AND the
    /// fire cooldown has elapsed.
    /// </summary>
    public static bool TryFire(
        in MobArchetypeTuningSpec tuning,
        float distanceMeters,
        float cooldownSeconds,
        out float newCooldownSeconds)
    {
        // Both range bounds are inclusive. When the minimum exceeds the engagement range the
        // window is empty and the mob never fires.
        if (distanceMeters >= tuning.MinimumEngagementRangeMeters &&
            distanceMeters <= tuning.EngagementRangeMeters &&
            cooldownSeconds <= 0f)
        {
            // The cooldown is reset to the full interval rather than added to any negative
            // remainder, so overshoot from a long tick is lost.
            newCooldownSeconds = tuning.PrimaryFireIntervalSeconds;
            return true;
        }
        // Cooldown is not decremented here; the caller counts it down between calls.
        newCooldownSeconds = cooldownSeconds;
        return false;
    }

    /// <summary>
    /// Horizontal perpendicular of the target direction for the strafe
    /// path. Returns <see cref="Vector3.UnitX"/> on degenerate vertical-target alignment so
    /// the strafe sign stays well-defined for any input.
    /// </summary>
    public static Vector3 HorizontalPerpendicular(Vector3 directionToTarget)
    {
        // Crossing with world up gives a vector with no Y component, so strafing stays horizontal.
        // Its length shrinks toward zero as the target approaches straight up or down.
        var cross = Vector3.Cross(directionToTarget, Vector3.UnitY);
        return cross.LengthSquared() > DegenerateCrossLengthSquared
            ? Vector3.Normalize(cross)
            : Vector3.UnitX;
    }

    /// <summary>
    /// Squared-length floor under which the horizontal-perpendicular cross product is treated
    /// as degenerate (target nearly vertical).
    /// </summary>
    private const float DegenerateCrossLengthSquared = 1e-6f;
}
