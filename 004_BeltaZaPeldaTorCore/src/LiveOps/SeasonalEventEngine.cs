/*
 * Keeps a small registry of seasonal event definitions keyed by EventId and answers whether events
 * are active at a given UTC-seconds time. A caller can take the first active event from
 * TryGetActiveEvent and pass it to SeasonalLootModifierDecorator. The decorator rolls a token
 * quantity for a kill and routes it through the player's farm state, which is passed by ref and
 * updated in place. Only when tokens are granted does it build a themed floating cargo container.
 * The shared PRNG is also passed by ref, so each draw advances the caller's generator.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.PvE;
using BeltaZa.PeldaTor.Core.PvE.Loot;

namespace BeltaZa.PeldaTor.Core.LiveOps
{
    /// <summary>
    /// Normative scheduling framework tracking seasonal festival events based on authoritative server wall-clock ticks.
    /// </summary>
    public sealed class SeasonalEventEngine
    {
        /// <summary>
        /// The capacity is only an initial size; the list grows past eight entries.
        /// </summary>
        private readonly List<SeasonalEventDefinition> _events = new List<SeasonalEventDefinition>(capacity: 8);

        public IReadOnlyList<SeasonalEventDefinition> Events => _events;

        /// <summary>
        /// Upsert by linear scan: a repeated EventId overwrites the existing entry at its original
        /// index, so registration order is kept and ids stay unique.
        /// </summary>
        public void RegisterEvent(in SeasonalEventDefinition definition)
        {
            for (int i = 0; i < _events.Count; i++)
            {
                if (_events[i].EventId == definition.EventId)
                {
                    _events[i] = definition;
                    return;
                }
            }
            _events.Add(definition);
        }

        /// <summary>
        /// An unregistered id yields false rather than an error.
        /// </summary>
        public bool IsEventActive(uint eventId, long currentUtcSeconds)
        {
            for (int i = 0; i < _events.Count; i++)
            {
                if (_events[i].EventId == eventId)
                {
                    return _events[i].IsActive(currentUtcSeconds);
                }
            }
            return false;
        }

        /// <summary>
        /// When event windows overlap, the earliest-registered active event wins; with none active,
        /// the out value is default and false is returned.
        /// </summary>
        public bool TryGetActiveEvent(long currentUtcSeconds, out SeasonalEventDefinition activeEvent)
        {
            for (int i = 0; i < _events.Count; i++)
            {
                if (_events[i].IsActive(currentUtcSeconds))
                {
                    activeEvent = _events[i];
                    return true;
                }
            }
            activeEvent = default;
            return false;
        }

        /// <summary>
        /// The second window begins at 2100000000, after the first ends at 2000000000, so these two
        /// defaults never overlap.
        /// </summary>
        public static SeasonalEventEngine CreateDefault()
        {
            var engine = new SeasonalEventEngine();

            // 1. Winter Festival: Glacial Convergence
            var winterFest = new SeasonalEventDefinition(
                EventId: 201u,
                Name: "Winter Festival: Glacial Convergence",
                Kind: SeasonalEventKind.WinterFest,
                StartUtcSeconds: 1700000000L, // Nov 2023
                EndUtcSeconds: 2000000000L,   // May 2033
                DailyFarmCap: 500u,
                EventCurrencyItemId: 9601u,
                ThemedShaderVariantId: 8001u,
                RemixEnabled: true
            );
            engine.RegisterEvent(in winterFest);

            // 2. Halloween Spooktacular (Offset window)
            var halloween = new SeasonalEventDefinition(
                EventId: 202u,
                Name: "Halloween Spooktacular: Phantom Nebula",
                Kind: SeasonalEventKind.Halloween,
                StartUtcSeconds: 2100000000L,
                EndUtcSeconds: 2102000000L,
                DailyFarmCap: 500u,
                EventCurrencyItemId: 9602u,
                ThemedShaderVariantId: 8002u,
                RemixEnabled: false
            );
            engine.RegisterEvent(in halloween);

            return engine;
        }
    }

    /// <summary>
    /// Fully decorates incoming PvE combat loot drops based on active seasonal event definitions.
    /// Grants themed event-currency templates while strictly enforcing daily per-player anti-farm locks.
    /// </summary>
    public static class SeasonalLootModifierDecorator
    {
        /// <summary>
        /// Returns false with a default container when the event is inactive, the farm guard
        /// rejects the grant, or zero tokens are granted. Regular mobs consume one PRNG draw for
        /// the roll, and a successful grant consumes three more for the velocity.
        /// </summary>
        public static bool TryCreateSeasonalDrop(
            uint containerId,
            Vector3 dropPosition,
            in SeasonalEventDefinition activeEvent,
            ref PlayerEventFarmState farmState,
            long currentUtcSeconds,
            uint recipientEntityId,
            MobArchetype archetype,
            in EliteSpawnModifier eliteModifier,
            ref Xoroshiro128StarStar prng,
            out FloatingCargoContainer seasonalDrop)
        {
            seasonalDrop = default;

            if (!activeEvent.IsActive(currentUtcSeconds))
            {
                return false;
            }

            // 1. Baseline event-currency token drop based on target archetype
            uint baselineRoll = archetype == MobArchetype.AirCruiserBoss 
                ? 50u 
                : (10u + (prng.NextUInt32() % 6u)); // 10-15 quantity for regular mobs

            // Scale with elite drop rate multiplier
            if (eliteModifier.Kind != EliteModifierKind.None)
            {
                // The cast truncates toward zero. For example, 12 × 1.5 gives 18, while 13 × 0.5 =
                // 6.5 becomes 6.
                baselineRoll = (uint)((float)baselineRoll * eliteModifier.DropRateMultiplier);
            }

            // 2. Delegate mutation to atomic anti-farm guard
            if (!farmState.TryAddTokens(baselineRoll, activeEvent.DailyFarmCap, currentUtcSeconds, out farmState, out uint actualGranted))
            {
                // After this point, farmState holds the updated counters returned by the guard.
                return false; // Daily ceiling reached, guard suppresses seasonal loot
            }

            // A zero grant can occur when the remaining daily allowance or the scaled roll is
            // zero; no empty container is spawned.
            if (actualGranted == 0u)
            {
                return false;
            }

            // 3. Create and inject themed cargo container holding the seasonal event token
            string currencyName = activeEvent.Kind switch
            {
                SeasonalEventKind.Halloween => "Spooky Ember",
                SeasonalEventKind.LunarNewYear => "Crimson Envelope",
                SeasonalEventKind.SummerSolstice => "Solar Crest",
                _ => "Festive Candy Cane"
            };

            // The token item uses the event's currency id. WinterFest and any unlisted kind fall
            // through to the default currency name.
            var inventoryData = BeltaZa.PeldaTor.Core.Inventory.InventoryItemData.CreateMineral(
                itemId: activeEvent.EventCurrencyItemId,
                name: currencyName,
                unitWeightKg: 0.05f,
                maxStack: 999
            );

            // The x and z components are centred on zero, and y is offset by +2 so the container
            // is always thrown upward. If NextSingle returns values in [0,1), x and z fall in
            // [-3,3) and y in [2,7).
            Vector3 ejectLinearVelocity = new Vector3(
                x: (prng.NextSingle() - 0.5f) * 6f,
                y: (prng.NextSingle() * 5f) + 2f,
                z: (prng.NextSingle() - 0.5f) * 6f
            );

            // The container spawns 1.2 m above the drop point, is claimed by the recipient, and
            // carries the granted quantity for 45 seconds.
            seasonalDrop = new FloatingCargoContainer(
                ContainerId: containerId,
                Position: dropPosition + new Vector3(0f, 1.2f, 0f),
                Velocity: ejectLinearVelocity,
                Item: inventoryData,
                Quantity: (int)actualGranted,
                LifetimeSeconds: 45f,
                IsCollected: false,
                ClaimedByEntityId: recipientEntityId,
                SourceEliteKind: eliteModifier.Kind
            );

            return true;
        }
    }
}
