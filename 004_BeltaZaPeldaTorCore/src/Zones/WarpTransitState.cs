/*
 * Tracks one entity's progress through a warp gate as an immutable value that every call replaces
 * rather than mutates. From None, Step checks proximity and approach alignment to start Charging.
 * Charging adds elapsed time while the entity stays in range and aligned, and on reaching the
 * gate's charge time raises the handoff flag and parks in Transitioning. Transitioning does not
 * advance by itself: the zone change is left to whoever reads the flag, and EnterDestinationGrace
 * builds the state that follows, which times out or is broken by combat or boost, both returning
 * to Default.
 */
using System.Runtime.CompilerServices;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Zones
{
    /// <summary>
    /// Immutable machine-state model dictating warp charge sequences, transit durations,
    /// and destination grace profile mechanics.
    /// </summary>
    public readonly record struct WarpTransitState
    {
        public WarpTransitState(
            WarpTransitionPhase Phase,
            uint ActiveGateId,
            uint TargetZoneId,
            uint TargetGateId,
            float TimerSeconds,
            bool IsGraceImmune)
        {
            this.Phase = Phase;
            this.ActiveGateId = ActiveGateId;
            this.TargetZoneId = TargetZoneId;
            this.TargetGateId = TargetGateId;
            this.TimerSeconds = TimerSeconds;
            this.IsGraceImmune = IsGraceImmune;
        }

        public WarpTransitionPhase Phase { get; init; }
        public uint ActiveGateId { get; init; }
        public uint TargetZoneId { get; init; }
        public uint TargetGateId { get; init; }
        public float TimerSeconds { get; init; }
        public bool IsGraceImmune { get; init; }

        public static WarpTransitState Default => new(
            Phase: WarpTransitionPhase.None,
            ActiveGateId: 0,
            TargetZoneId: 0,
            TargetGateId: 0,
            TimerSeconds: 0f,
            IsGraceImmune: false);

        /// <summary>
        /// Evaluates initiation conditions: Entity must be within ActivationRadius and
        /// velocity vector must be aligned with local link normal.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public WarpTransitState TryBeginCharge(in WarpGateDefinition gate, in FlightKinematics kinematics)
        {
            // Any phase other than None returns the state unchanged, so a call during a charge or
            // grace never restarts the timer.
            if (Phase != WarpTransitionPhase.None)
                return this;

            bool isNearby = gate.IsInActivationRadius(kinematics.Position);
            bool isAligned = gate.IsApproachAligned(kinematics.LinearVelocity);

            if (isNearby && isAligned)
            {
                // The target zone and gate ids are copied from the gate here and survive the later
                // `with` copies, so they are still present when the handoff flag is raised.
                return new WarpTransitState(
                    Phase: WarpTransitionPhase.Charging,
                    ActiveGateId: gate.GateId,
                    TargetZoneId: gate.TargetZoneId,
                    TargetGateId: gate.TargetGateId,
                    TimerSeconds: 0f,
                    IsGraceImmune: false);
            }

            return this;
        }

        /// <summary>
        /// Advances temporal timer logic, validating physical exit boundaries and triggering threshold transitions.
        /// </summary>
        public WarpTransitState Step(in WarpGateDefinition gate, in FlightKinematics kinematics, bool hasEngagedCombatOrBoost, float deltaSeconds, out bool executeZoneHandoff)
        {
            executeZoneHandoff = false;

            switch (Phase)
            {
                case WarpTransitionPhase.Charging:
                    return StepCharging(in gate, in kinematics, deltaSeconds, out executeZoneHandoff);

                case WarpTransitionPhase.GraceCloaked:
                    return StepGrace(in gate, hasEngagedCombatOrBoost, deltaSeconds);

                // This phase has no timer and no checks, so it stays put until the caller replaces
                // the whole state.
                case WarpTransitionPhase.Transitioning:
                    return this;

                case WarpTransitionPhase.None:
                default:
                    // Enum values outside the named cases are handled like None and can start a
                    // new charge.
                    return TryBeginCharge(in gate, in kinematics);
            }
        }

        /// <summary>
        /// Initializes destination state scaffolding when a transition handoff completes.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static WarpTransitState EnterDestinationGrace(uint receivingGateId)
        {
            // The target ids are cleared and ActiveGateId becomes the receiving gate. StepGrace
            // reads the grace duration from whichever gate is passed to Step, so the caller should
            // pass this receiving gate.
            return new WarpTransitState(
                Phase: WarpTransitionPhase.GraceCloaked,
                ActiveGateId: receivingGateId,
                TargetZoneId: 0,
                TargetGateId: 0,
                TimerSeconds: 0f,
                IsGraceImmune: true);
        }

        private WarpTransitState StepCharging(in WarpGateDefinition gate, in FlightKinematics kinematics, float deltaSeconds, out bool executeZoneHandoff)
        {
            executeZoneHandoff = false;

            bool stillNearby = gate.IsInActivationRadius(kinematics.Position);
            bool stillAligned = gate.IsApproachAligned(kinematics.LinearVelocity);

            // Losing either range or alignment on any step cancels the charge and returns to
            // Default, discarding the time accumulated so far.
            if (!stillNearby || !stillAligned)
            {
                return WarpTransitState.Default;
            }

            float updatedTimer = this.TimerSeconds + deltaSeconds;

            // For example, with a 3 s charge time and 0.5 s steps, the timer reaches 3.0 on the
            // sixth step, so the handoff is raised during that step. Any overshoot is dropped
            // because the timer resets to zero.
            if (updatedTimer >= gate.WarpChargeTimeSeconds)
            {
                executeZoneHandoff = true;
                return this with
                {
                    Phase = WarpTransitionPhase.Transitioning,
                    TimerSeconds = 0f
                };
            }

            return this with { TimerSeconds = updatedTimer };
        }

        private WarpTransitState StepGrace(in WarpGateDefinition gate, bool hasEngagedCombatOrBoost, float deltaSeconds)
        {
            // Combat or boost is checked before the timer, so it ends grace even on a step where
            // the timer would also have expired.
            if (hasEngagedCombatOrBoost)
            {
                return WarpTransitState.Default;
            }

            float updatedTimer = this.TimerSeconds + deltaSeconds;

            // Returning Default also clears IsGraceImmune, so immunity ends together with the
            // phase and needs no separate reset.
            if (updatedTimer >= gate.WarpGraceDurationSeconds)
            {
                return WarpTransitState.Default;
            }

            return this with { TimerSeconds = updatedTimer };
        }

        /// <summary>
        /// Splits the state into its six fields in constructor order, for use in tuple-style
        /// deconstruction.
        /// </summary>
        public void Deconstruct(
            out WarpTransitionPhase Phase,
            out uint ActiveGateId,
            out uint TargetZoneId,
            out uint TargetGateId,
            out float TimerSeconds,
            out bool IsGraceImmune)
        {
            Phase = this.Phase;
            ActiveGateId = this.ActiveGateId;
            TargetZoneId = this.TargetZoneId;
            TargetGateId = this.TargetGateId;
            TimerSeconds = this.TimerSeconds;
            IsGraceImmune = this.IsGraceImmune;
        }
    }
}
