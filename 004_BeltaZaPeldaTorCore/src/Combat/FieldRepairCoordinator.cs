using System;
using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Coordinates emergency field repairs, nanite kits, shield batteries, and hull patches.
/// Allocation-free and integrated with the simulation tick cycle.
/// </summary>
public sealed class FieldRepairCoordinator
{
    /// <summary>
    /// Four concurrent over-time repairs at most; a fifth kit overwrites slot 0, dropping whatever
    /// remains of that repair.
    /// </summary>
    private readonly ActiveFieldRepair[] _activeRepairs = new ActiveFieldRepair[MaxActiveRepairs];
    private const int MaxActiveRepairs = 4;
    /// <summary>
    /// Shared by shield cells and hull patches, but each keeps its own cooldown, so one item never
    /// blocks the other.
    /// </summary>
    private const float InstantCellCooldownSeconds = 45.0f;

    // Built-in repair consumable item IDs
    public const uint NaniteRepairKitItemId = 8001;
    public const uint ShieldBatteryCellItemId = 8002;
    public const uint HullPatchItemId = 8003;

    /// <summary>
    /// Gets the remaining emergency cooldown for instant shield recharge cells.
    /// </summary>
    public float ShieldBatteryCooldown { get; private set; }

    /// <summary>
    /// Gets the remaining emergency cooldown for instant hull repair patches.
    /// </summary>
    public float HullPatchCooldown { get; private set; }

    /// <summary>
    /// Attempts to use a repair consumable from the unified grid inventory bag.
    /// Removes the item on success, enforces cooldowns, and updates the active frame vitals state.
    /// </summary>
    public bool TryUseConsumable(
        uint itemId,
        InventoryBag inventory,
        ref FrameVitalsState vitals,
        out string statusMessage)
    {
        ArgumentNullException.ThrowIfNull(inventory);

        // A destroyed craft consumes nothing: this check runs before any inventory removal.
        if (!vitals.IsAlive)
        {
            statusMessage = "CRAFT DESTROYED";
            return false;
        }

        return itemId switch
        {
            NaniteRepairKitItemId => TryApplyNaniteKit(itemId, inventory, out statusMessage),
            ShieldBatteryCellItemId => TryApplyShieldCell(itemId, inventory, ref vitals, out statusMessage),
            HullPatchItemId => TryApplyHullPatch(itemId, inventory, ref vitals, out statusMessage),
            _ => FailUnknown(out statusMessage)
        };
    }

    /// <summary>
    /// Integrates field repair over-time effects into the frame vitals step.
    /// Zero allocations, pure struct operations.
    /// </summary>
    public FrameVitalsState StepTick(in FrameVitalsState currentVitals, float dt)
    {
        // Step consumable cooldowns
        if (ShieldBatteryCooldown > 0.0f)
        {
            // Clamped at zero so the > 0 checks in the apply methods reopen use exactly once the
            // time has run out.
            ShieldBatteryCooldown = MathF.Max(0.0f, ShieldBatteryCooldown - dt);
        }

        if (HullPatchCooldown > 0.0f)
        {
            HullPatchCooldown = MathF.Max(0.0f, HullPatchCooldown - dt);
        }

        // Cooldowns keep running while dead, but active repairs are neither applied nor aged, so
        // they resume if the craft revives.
        if (!currentVitals.IsAlive)
        {
            return currentVitals;
        }

        float shieldDelta = 0.0f;
        float hullDelta = 0.0f;

        for (int i = 0; i < _activeRepairs.Length; i++)
        {
            ref var repair = ref _activeRepairs[i];
            if (!repair.IsActive)
            {
                continue;
            }

            shieldDelta += repair.ShieldPerSecond * dt;
            hullDelta += repair.HullPerSecond * dt;

            // The last tick still heals for the full dt, so a 5s kit stepped at 0.3s heals over 17
            // ticks (5.1s) rather than exactly 5s.
            float nextRemaining = repair.RemainingSeconds - dt;
            repair = nextRemaining > 0.0f
                ? repair with { RemainingSeconds = nextRemaining }
                : default;
        }

        // Returns the same value untouched when nothing heals, which skips the clamp and the
        // shield gate update.
        if (shieldDelta <= 0.0f && hullDelta <= 0.0f)
        {
            return currentVitals;
        }

        // Heal is capped at the maximum; the kit's 100/s shield and 80/s hull at dt 0.1 add 10 and
        // 8 per tick.
        float nextShield = MathF.Min(currentVitals.MaxShieldPoints, currentVitals.ShieldPoints + shieldDelta);
        float nextHull = MathF.Min(currentVitals.MaxHullIntegrity, currentVitals.HullIntegrity + hullDelta);

        return currentVitals with
        {
            ShieldPoints = nextShield,
            HullIntegrity = nextHull,
            HasShieldGateActive = currentVitals.HasShieldGateActive || nextShield > 0.0f
        };
    }

    private bool TryApplyNaniteKit(uint itemId, InventoryBag inventory, out string msg)
    {
        // The kit has no cooldown, so stacking is limited only by inventory and the four slots.
        if (!inventory.TryRemoveItem(itemId, 1))
        {
            msg = "OUT OF NANITE REPAIR KITS";
            return false;
        }

        // Install the nanite over-time repair matrix (+100 shield/sec, +80 hull/sec for 5s)
        int slotIndex = FindAvailableRepairSlot();
        _activeRepairs[slotIndex] = new ActiveFieldRepair(
            itemId,
            RepairKind.HealOverTime,
            ShieldPerSecond: 100.0f,
            HullPerSecond: 80.0f,
            RemainingSeconds: 5.0f);

        msg = "NANITE REPAIR MATRIX ACTIVATED (5.0s)";
        return true;
    }

    private bool TryApplyShieldCell(uint itemId, InventoryBag inventory, ref FrameVitalsState vitals, out string msg)
    {
        // Cooldown is checked before removal so a rejected use never costs an item.
        if (ShieldBatteryCooldown > 0.0f)
        {
            msg = $"SHIELD CELL RECHARGING ({ShieldBatteryCooldown:F1}s)";
            return false;
        }

        if (!inventory.TryRemoveItem(itemId, 1))
        {
            msg = "OUT OF SHIELD CELLS";
            return false;
        }

        // Instantly restore 600 shield and clear the shield recharge delay
        float nextShields = MathF.Min(vitals.MaxShieldPoints, vitals.ShieldPoints + 600.0f);
        // Clearing the recharge delay lets natural shield regeneration start at once on top of the
        // +600.
        vitals = vitals with
        {
            ShieldPoints = nextShields,
            ShieldRechargeDelayTicks = 0,
            HasShieldGateActive = true
        };

        ShieldBatteryCooldown = InstantCellCooldownSeconds;
        msg = "EMERGENCY SHIELD CELL RESTORED (+600 SHIELD)";
        return true;
    }

    private bool TryApplyHullPatch(uint itemId, InventoryBag inventory, ref FrameVitalsState vitals, out string msg)
    {
        if (HullPatchCooldown > 0.0f)
        {
            msg = $"HULL PATCH RECHARGING ({HullPatchCooldown:F1}s)";
            return false;
        }

        if (!inventory.TryRemoveItem(itemId, 1))
        {
            msg = "OUT OF HULL PATCHES";
            return false;
        }

        // Patch does not touch the shield gate or recharge delay; 400 hull over a max of 1000 from
        // 700 yields 1000, not 1100.
        float nextHull = MathF.Min(vitals.MaxHullIntegrity, vitals.HullIntegrity + 400.0f);
        vitals = vitals with { HullIntegrity = nextHull };

        HullPatchCooldown = InstantCellCooldownSeconds;
        msg = "EMERGENCY HULL PATCH RESTORED (+400 HULL)";
        return true;
    }

    private int FindAvailableRepairSlot()
    {
        for (int i = 0; i < _activeRepairs.Length; i++)
        {
            if (!_activeRepairs[i].IsActive)
            {
                return i;
            }
        }

        // Overwrite slot 0 when all slots are occupied
        return 0;
    }

    private static bool FailUnknown(out string msg)
    {
        msg = "UNKNOWN REPAIR CONSUMABLE";
        return false;
    }
}
