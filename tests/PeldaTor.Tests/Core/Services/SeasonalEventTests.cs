/*
 * Tests for seasonal live-ops events. One test asks the default engine which event covers a given
 * clock value, then re-registers a disabled copy of one event. The other drives repeated seasonal
 * drops against a single event definition. Those drops share one farm state and one seeded
 * generator, so the daily token cap and its next-day reset are checked in call order.
 */
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.LiveOps;
using BeltaZa.PeldaTor.Core.PvE;

namespace PeldaTor.Tests.Core;

public class SeasonalEventTests
{
    [Fact]
    public void Engine_finds_the_event_whose_window_holds_the_clock()
    {
        // Timestamp 2,050,000,000 falls between the two default event windows, so no event is
        // active there.
        var engine = SeasonalEventEngine.CreateDefault();
        Assert.True(engine.TryGetActiveEvent(1_800_000_000, out var winter));
        Assert.Equal(201u, winter.EventId);
        Assert.False(engine.TryGetActiveEvent(2_050_000_000, out _));
        Assert.True(engine.TryGetActiveEvent(2_101_000_000, out var halloween));
        Assert.Equal(SeasonalEventKind.Halloween, halloween.Kind);

        // Registering a record whose EventId is already held replaces it in place rather than
        // appending. The count is two and slot 0 still carries 201, now disabled, so IsEventActive
        // reports false inside its window.
        engine.RegisterEvent(winter with { IsEnabled = false });
        Assert.Equal((2, 201u), (engine.Events.Count, engine.Events[0].EventId));
        Assert.False(engine.IsEventActive(201, 1_800_000_000));
    }

    [Fact]
    public void Seasonal_drops_grant_tokens_up_to_the_daily_cap_and_reset_the_next_day()
    {
        // The window runs from 0 to 1,000,000, and 120 is the daily cap. The last drop at exactly
        // 1,000,000 is expected to fail even though the daily counter has reset by then.
        var festival = new SeasonalEventDefinition(300, "Phantom Nebula", SeasonalEventKind.Halloween, 0, 1_000_000, 120, 9602);
        // The farm state is passed by ref into every drop, so the daily counter and the lifetime
        // total build up across the calls below.
        var farm = PlayerEventFarmState.CreateInitial(300, 1000);
        // Seed 5 makes the drone's token roll repeatable, though only its 10 to 15 range is
        // asserted.
        var prng = Xoroshiro128StarStar.Create(5);
        var standard = EliteSpawnModifier.CreateStandard();

        // Wraps one drop attempt with fixed spawn arguments and refs to the shared farm and
        // generator. When a drop happens, it also checks that the crate holds the event item, 1.2
        // units above the spawn point.
        bool Drop(long now, MobArchetype archetype, in EliteSpawnModifier elite, out int quantity)
        {
            bool dropped = SeasonalLootModifierDecorator.TryCreateSeasonalDrop(1, Vector3.Zero, in festival, ref farm, now, 7, archetype, in elite, ref prng, out var crate);
            quantity = crate.Quantity;
            Assert.True(!dropped || (crate.Item.Name == "Spooky Ember" && crate.Position == new Vector3(0, 1.2f, 0)));
            return dropped;
        }

        Assert.True(Drop(1000, MobArchetype.AirCruiserBoss, in standard, out int boss));
        // A shiny gold elite triples the 50 boss tokens, but only 70 remain under the cap of 120.
        Assert.True(Drop(2000, MobArchetype.AirCruiserBoss, EliteSpawnModifier.CreateShinyGold(), out int shiny));
        Assert.Equal((50, 70, 120u), (boss, shiny, farm.DailyTokensEarned));
        // With 120 tokens already earned today, a further drop the same day yields nothing.
        Assert.False(Drop(3000, MobArchetype.SwarmDrone, in standard, out _));

        // 86,400 after the first drop is the next day, so the daily counter has reset. The drone
        // grants 10 to 15 tokens, while the lifetime total keeps the earlier 120.
        Assert.True(Drop(1000 + 86_400, MobArchetype.SwarmDrone, in standard, out int drone));
        Assert.InRange(drone, 10, 15);
        Assert.Equal(120u + (uint)drone, farm.TotalTokensEarned);
        Assert.False(Drop(1_000_000, MobArchetype.AirCruiserBoss, in standard, out _));
    }
}
