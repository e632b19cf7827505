using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Control
{
    /// <summary>
    /// Captures the state of on-screen touch/virtual controls as they'd appear to the state machine.
    /// Unlike real touch rays, virtual controls are absolute directional inputs that don't degrade over time.
    /// </summary>
    public readonly record struct VirtualTouchState(
        bool IsActive,
        Vector2 SteeringOffsetNormalized,
        bool IsAfterburnerHeld,
        bool IsAirBrakeHeld,
        bool IsPrimaryFireHeld,
        bool IsSecondaryFireHeld,
        bool IsFreeLookHeld,
        bool IsRollLeftHeld,
        bool IsRollRightHeld,
        bool IsThrottleForwardHeld = false,
        bool IsThrottleReverseHeld = false,
        bool IsSiegeToggleRequested = false,
        bool IsRoleSwapRequested = false,
        bool IsNavMenuRequested = false)
    {
        /// <summary>
        /// Every flag is false and steering is zero, so this yields no requested action and reports
        /// the controls as inactive.
        /// </summary>
        public static readonly VirtualTouchState Neutral = new(
            IsActive: false,
            SteeringOffsetNormalized: Vector2.Zero,
            IsAfterburnerHeld: false,
            IsAirBrakeHeld: false,
            IsPrimaryFireHeld: false,
            IsSecondaryFireHeld: false,
            IsFreeLookHeld: false,
            IsRollLeftHeld: false,
            IsRollRightHeld: false,
            IsThrottleForwardHeld: false,
            IsThrottleReverseHeld: false,
            IsSiegeToggleRequested: false,
            IsRoleSwapRequested: false,
            IsNavMenuRequested: false);

        /// <summary>
        /// Extracts a tactical action from transient request flags. Returns false if no requests are active.
        /// </summary>
        public bool TryGetRequestedAction(out TacticalInputAction action)
        {
            // Requests are checked in a fixed priority: nav menu, then siege toggle, then role
            // swap. When several are set in one state, only the first is reported and the rest are
            // dropped for this call.
            if (IsNavMenuRequested)
            {
                action = TacticalInputAction.TacticalMenu;
                return true;
            }
            if (IsSiegeToggleRequested)
            {
                action = TacticalInputAction.ToggleSiegeMode;
                return true;
            }
            if (IsRoleSwapRequested)
            {
                action = TacticalInputAction.ToggleFrameRole;
                return true;
            }

            // Default for no request
            action = TacticalInputAction.ThrottleBoost;
            // On false the out value is ThrottleBoost only because an out parameter must be
            // assigned; callers must check the return value rather than the action.
            return false;
        }
    }
}
