using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Persistence;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Territory
{
    /// <summary>
    /// Server-authoritative controller for Strategic Points / Outposts.
    /// Manages timed peacetime, war declarations, bunker layout references,
    /// and core volumetric hit routing into the deterministic StrategicPointSimulator.
    /// </summary>
    public sealed class StrategicPointZoneController
    {
        private const uint TicksPerSecond = 60;

        /// <summary>
        /// Not readonly, because Initialize replaces the definition.
        /// </summary>
        private StrategicPointZoneDefinition _definition;
        /// <summary>
        /// One simulator lives for the whole life of the controller and is reinitialized each cycle
        /// rather than replaced.
        /// </summary>
        private readonly StrategicPointSimulator _simulator = new();

        private StrategicPointZoneStateKind _state;
        private ZoneFaction _controllingFaction;
        private uint _remainingStateTicks;

        /// <summary>
        /// Configuration parameters of this strategic point zone.
        /// </summary>
        public StrategicPointZoneDefinition Definition => _definition;

        /// <summary>
        /// Current operational state phase of the point zone.
        /// </summary>
        public StrategicPointZoneStateKind State => _state;

        /// <summary>
        /// Current controlling faction.
        /// </summary>
        public ZoneFaction ControllingFaction => _controllingFaction;

        /// <summary>
        /// Timed ticks remaining until the next cycle transition.
        /// </summary>
        public uint RemainingStateTicks => _remainingStateTicks;

        /// <summary>
        /// Active interior bunker siege simulator.
        /// </summary>
        public StrategicPointSimulator Simulator => _simulator;

        /// <summary>
        /// Configures and resets the strategic point zone operational parameters.
        /// </summary>
        /// <param name="definition">Strategic point definition properties.</param>
        public void Initialize(in StrategicPointZoneDefinition definition)
        {
            _definition = definition;
            _controllingFaction = definition.InitialOwner;
            _state = StrategicPointZoneStateKind.ControlledPeace;
            // Durations are given in seconds and held in ticks; the default 7200 s of peace is
            // 432000 ticks at 60 ticks per second. A uint product above about 71.5 million seconds
            // would overflow.
            _remainingStateTicks = definition.PeaceDurationSeconds * TicksPerSecond;

            // The simulator is keyed by ZoneId, while the persisted snapshot uses OutpostId.
            // Shield regeneration and emitter health are fixed numbers that are not taken from the
            // definition.
            var config = new StrategicPointCoreConfig(
                ZoneId: definition.ZoneId,
                CoreWorldPosition: definition.CorePosition,
                MaxShield: definition.MaxShield,
                MaxHull: definition.MaxHull,
                SkirmishDurationTicks: definition.SiegeDurationSeconds * TicksPerSecond,
                BaseShieldRegenPerSec: 150.0f,
                EmitterShieldRegenBonusPerSec: 100.0f,
                EmitterMaxHealth: 2500.0f);

            _simulator.Initialize(in config, _controllingFaction);
        }

        /// <summary>
        /// Executes server tick execution matrix modulating active time lifecycle course.
        /// </summary>
        public void StepTick()
        {
            // The countdown stops at zero rather than wrapping, so a state whose timer is already
            // zero moves on during this same tick.
            if (_remainingStateTicks > 0)
            {
                _remainingStateTicks--;
            }

            switch (_state)
            {
                case StrategicPointZoneStateKind.ControlledPeace:
                    if (_remainingStateTicks == 0)
                    {
                        // Both automatic escalations reuse the public methods, so a state changed
                        // by hand starts with the same timer as a timed one.
                        TriggerSiegeWarning();
                    }
                    break;

                case StrategicPointZoneStateKind.SiegeWarning:
                    if (_remainingStateTicks == 0)
                    {
                        StartActiveSiege();
                    }
                    break;

                case StrategicPointZoneStateKind.ActiveSiege:
                    // Simulate bunker assault resolution
                    _simulator.StepTick();

                    // Evaluate victory conditions
                    if (_simulator.State == StrategicPointStateKind.Captured)
                    {
                        _state = StrategicPointZoneStateKind.OwnershipTransfer;
                        // Ownership passes to whichever faction the simulator reports as
                        // victorious; the outpost then holds a 30-second result phase of 1800
                        // ticks.
                        _controllingFaction = _simulator.VictoriousFaction;
                        _remainingStateTicks = 30 * TicksPerSecond;
                    }
                    else if (_remainingStateTicks == 0 || _simulator.State == StrategicPointStateKind.Defended)
                    {
                        _state = StrategicPointZoneStateKind.Defended;
                        _remainingStateTicks = 30 * TicksPerSecond;
                    }
                    break;

                case StrategicPointZoneStateKind.OwnershipTransfer:
                case StrategicPointZoneStateKind.Defended:
                    if (_remainingStateTicks == 0)
                    {
                        _state = StrategicPointZoneStateKind.ControlledPeace;
                        _remainingStateTicks = _definition.PeaceDurationSeconds * TicksPerSecond;
                        // The simulator is rebuilt only after the phase and timer are reset, so
                        // the new core belongs to the faction that holds the outpost after the
                        // result.
                        ReinitializeCoreForPeace();
                    }
                    break;
            }
        }

        /// <summary>
        /// Escalates the outpost cycle into Warning Phase.
        /// </summary>
        public void TriggerSiegeWarning()
        {
            _state = StrategicPointZoneStateKind.SiegeWarning;
            // This can be called in any state. It sets the warning timer and leaves ownership and
            // the simulator unchanged.
            _remainingStateTicks = _definition.WarningDurationSeconds * TicksPerSecond;
        }

        /// <summary>
        /// Escalates the outpost cycle into Active Siege Engagement Phase.
        /// </summary>
        public void StartActiveSiege()
        {
            _state = StrategicPointZoneStateKind.ActiveSiege;
            _remainingStateTicks = _definition.SiegeDurationSeconds * TicksPerSecond;
            // The skirmish starts once the siege timer is set; the simulator is stepped only while
            // the phase is ActiveSiege.
            _simulator.StartSkirmish();
        }

        /// <summary>
        /// Absorbs incoming projectile damage emitted directly at the Bunker Core.
        /// </summary>
        /// <param name="damage">Applied hit damage value.</param>
        /// <param name="attackingFaction">Zone faction engaging the bunker core.</param>
        public void ApplyDamageToCore(float damage, ZoneFaction attackingFaction)
        {
            // Hits outside an active siege are dropped, so the core cannot be worn down during
            // peace or warning.
            if (_state != StrategicPointZoneStateKind.ActiveSiege)
            {
                return;
            }
            _simulator.ApplyDamageToCore(damage, attackingFaction);
        }

        /// <summary>
        /// Absorbs incoming projectile damage directed at an individual external core emitter.
        /// </summary>
        /// <param name="emitterId">Target emitter identification ID.</param>
        /// <param name="damage">Applied projectile hit damage.</param>
        /// <param name="attackingFaction">Zone faction executing the hit.</param>
        /// <returns>The simulator's result for the emitter hit; false outside an active siege.</returns>
        public bool ApplyDamageToEmitter(uint emitterId, float damage, ZoneFaction attackingFaction)
        {
            if (_state != StrategicPointZoneStateKind.ActiveSiege)
            {
                return false;
            }
            return _simulator.ApplyDamageToEmitter(emitterId, damage, attackingFaction);
        }

        /// <summary>
        /// Authoritative interaction predicate determining if interior hangar docking bays are accessible.
        /// </summary>
        /// <param name="faction">Faction pilot requesting hangar access.</param>
        /// <returns>True if airlock docking sequence is fully authorized.</returns>
        public bool IsDockingAllowed(ZoneFaction faction)
        {
            // Docking is open only to the owning faction and only in peace; warning, siege and
            // both result phases close the bays to every faction.
            return faction == _controllingFaction && _state == StrategicPointZoneStateKind.ControlledPeace;
        }

        /// <summary>
        /// Authoritative standing predicate determining if exterior AI defense turrets classify the player faction as hostile.
        /// </summary>
        /// <param name="faction">Faction pilot vessel entering turret zones.</param>
        /// <returns>True if the player ship is classified as hostile.</returns>
        public bool AreTurretsHostileTo(ZoneFaction faction)
        {
            // Neutral ships are never targeted, and during OwnershipTransfer no faction is treated
            // as hostile, because the owner has just changed.
            return faction != _controllingFaction && faction != ZoneFaction.Neutral && _state != StrategicPointZoneStateKind.OwnershipTransfer;
        }

        /// <summary>
        /// Extracts an immutable persistence snapshot reflecting current integrity and ownership.
        /// </summary>
        public PersistentStrategicPointState GetPersistentState()
        {
            // Integrity is hull over max hull, clamped to 0..1; a zero or negative max hull
            // reports full integrity instead of dividing by zero. E.g. 1500 hull of 2000 gives
            // 0.75.
            var integrityPercent = _definition.MaxHull > 0 ? Math.Clamp(_simulator.CurrentHull / _definition.MaxHull, 0.0f, 1.0f) : 1.0f;
            // The remaining ticks are converted back to seconds; 450 ticks gives 7.5 s.
            var cooldown = _remainingStateTicks / (float)TicksPerSecond;

            return new PersistentStrategicPointState(
                PointId: _definition.OutpostId,
                ControllingFactionId: (byte)_controllingFaction,
                CoreIntegrity: integrityPercent,
                IsUnderSiege: _state == StrategicPointZoneStateKind.ActiveSiege,
                SiegeOrPeaceTimerSeconds: cooldown,
                AreFlakTurretsOperational: _state != StrategicPointZoneStateKind.OwnershipTransfer);
        }

        private void ReinitializeCoreForPeace()
        {
            var config = new StrategicPointCoreConfig(
                ZoneId: _definition.ZoneId,
                CoreWorldPosition: _definition.CorePosition,
                MaxShield: _definition.MaxShield,
                MaxHull: _definition.MaxHull,
                SkirmishDurationTicks: _definition.SiegeDurationSeconds * TicksPerSecond,
                BaseShieldRegenPerSec: 150.0f,
                EmitterShieldRegenBonusPerSec: 100.0f,
                EmitterMaxHealth: 2500.0f);

            _simulator.Initialize(in config, _controllingFaction);
        }
    }
}
