using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.PvE.Loot;

/// <summary>
/// Tractor beam settings applied to loot containers near the player.
/// </summary>
public readonly record struct TractorBeamConfig(
    float AttractionRadiusMeters,
    float PullAccelerationMetersPerSecSq,
    float MaxPullSpeedMetersPerSec,
    float CollectionRadiusMeters)
{
    public static TractorBeamConfig CreateDefault()
    {
        return new TractorBeamConfig(
            AttractionRadiusMeters: 45.0f,
            PullAccelerationMetersPerSecSq: 55.0f,
            MaxPullSpeedMetersPerSec: 75.0f,
            CollectionRadiusMeters: 4.5f);
    }
}

/// <summary>
/// Advances floating cargo containers toward the local player when traction beam is active.
/// </summary>
public static class TractorBeamResolver
{
    /// <summary>
    /// Updates all floating containers, pulling unclaimed or claimed-by-player
    /// items toward the player if they're within attraction radius.
    /// Drops items into the InventoryBag once they reach the collection radius.
    /// Returns the number of items picked up this tick.
    /// </summary>
    public static int StepTractorBeam(
        Span<FloatingCargoContainer> containers,
        Vector3 playerPosition,
        uint playerEntityId,
        in TractorBeamConfig config,
        Inventory.InventoryBag targetInventory,
        float dt)
    {
        ArgumentNullException.ThrowIfNull(targetInventory);
        int pickedUpCount = 0;

        // Squared radii let the loop compare LengthSquared and skip a square root for containers
        // outside attraction range; default 45 m gives 2025.
        float attractionRadiusSq = config.AttractionRadiusMeters * config.AttractionRadiusMeters;
        float collectionRadiusSq = config.CollectionRadiusMeters * config.CollectionRadiusMeters;

        for (int i = 0; i < containers.Length; i++)
        {
            ref FloatingCargoContainer container = ref containers[i];
            // Containers marked collected or out of lifetime are left untouched, so a slot stays
            // in the span and keeps being skipped.
            if (!container.IsActive) continue;

            // Only process items unclaimed (claimedByEntityId = 0) or explicitly claimed by local player.
            if (container.ClaimedByEntityId != 0 && container.ClaimedByEntityId != playerEntityId)
                continue;

            // Decrement dynamic decay lifetime
            float remainingLifetime = container.LifetimeSeconds - dt;
            // An expired container is marked collected without entering the inventory and without
            // counting toward the return value.
            if (remainingLifetime <= 0f)
            {
                container = container.AsCollected();
                continue;
            }

            Vector3 vecToPlayer = playerPosition - container.Position;
            float distSq = vecToPlayer.LengthSquared();

            // Collection takes priority over pulling, so a container inside 4.5 m is never moved
            // again this tick.
            if (distSq <= collectionRadiusSq)
            {
                // Reached player collection radius: transfer directly into inventory bag.
                bool added = targetInventory.TryAddItem(container.Item, container.Quantity, out int remaining);
                // A partial add leaves the container active with only the units the bag refused,
                // so they are offered again next tick.
                if (added && remaining == 0)
                {
                    container = container.AsCollected();
                    pickedUpCount++;
                }
                else
                {
                    container = container with { Quantity = remaining };
                }
            }
            else if (distSq <= attractionRadiusSq)
            {
                // Accelerate directionally towards player center.
                float dist = MathF.Sqrt(distSq);
                // Near-zero distance gives no direction, avoiding a divide by a tiny length.
                Vector3 directionToPlayer = dist > 0.001f ? vecToPlayer / dist : Vector3.Zero;

                Vector3 newVelocity = container.Velocity + directionToPlayer * config.PullAccelerationMetersPerSecSq * dt;
                float newSpeed = newVelocity.Length();
                // With defaults, a container starting at rest gains 55 m/s each second and is
                // capped at 75 m/s after about 1.4 s.
                if (newSpeed > config.MaxPullSpeedMetersPerSec && newSpeed > 0.001f)
                {
                    newVelocity = (newVelocity / newSpeed) * config.MaxPullSpeedMetersPerSec;
                }

                // Position uses the already updated velocity, so pull motion is semi-implicit
                // Euler.
                Vector3 newPosition = container.Position + newVelocity * dt;
                container = container.WithMotion(newPosition, newVelocity, remainingLifetime);
            }
            else
            {
                // Decaying drift movement (slows down if out of tractor beam reach).
                Vector3 drift = container.Velocity * MathF.Max(0f, 1.0f - 1.5f * dt);
                Vector3 newPosition = container.Position + drift * dt;
                container = container.WithMotion(newPosition, drift, remainingLifetime);
            }
        }

        return pickedUpCount;
    }
}
