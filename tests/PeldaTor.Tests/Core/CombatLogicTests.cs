/*
 * Tests the core combat and flight simulation without a scene tree, stepping each system tick by
 * tick with fixed inputs and checking exact states and numbers. A radar lock drives a guided
 * missile salvo through FlightRigCombatStepper and the event bus. The same file covers missile
 * fusing and expiry, sub-tick volley spawns, auto-aim lead and clamping, damage by aspect and
 * resistance, and the boost capacitor's drain, lockout and regen. Expected values are worked out
 * from the tick length Dt, so a change to the fixed tick rate moves most of them.
 */
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Events;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Radar;
using BeltaZa.PeldaTor.Core.Simulation;
using BeltaZa.PeldaTor.Core.Weapons;

namespace PeldaTor.Tests.Core;

public class CombatLogicTests
{
    /// <summary>
    /// The tick counts used below (150 ticks for 2.5 s, 45 for 0.75 s, 180 for 3 s) match 60 ticks
    /// a second.
    /// </summary>
    private const float Dt = FixedTickRunner.FixedDeltaTimeSeconds;

    /// <summary>
    /// Faction 2 is the default here, and the tests treat it as the enemy against the friendly
    /// faction 1.
    /// </summary>
    private static TargetCandidate Target(uint id, Vector3 position, byte faction = 2, Vector3 velocity = default) =>
        new(id, position, velocity, faction, true, false, false, false);

    /// <summary>
    /// Gives a point at the given angle to the right of the -Z nose in the XZ plane: 20 degrees at
    /// 500 m gives about (171.0, 0, -469.8).
    /// </summary>
    private static Vector3 OffNose(float degrees, float range) =>
        new(MathF.Sin(degrees * MathF.PI / 180f) * range, 0f, -MathF.Cos(degrees * MathF.PI / 180f) * range);

    /// <summary>
    /// The missile list is copied into an array so LINQ can keep only the missiles still active.
    /// </summary>
    private static GuidedMissile[] Flying(MissileGuidanceStepper stepper) => stepper.Missiles.ToArray().Where(m => m.IsActive).ToArray();

    [Fact]
    public void StepCombat_locks_the_enemy_nearest_the_nose_and_fires_one_guided_salvo()
    {
        var bus = new SimulationEventBus();
        int lockEvents = 0;
        ISimulationEventReader reader = bus;
        reader.OnMissileLocked += _ => lockEvents++;
        var rig = new FlightRigCombatStepper(bus);
        var craft = FlightKinematics.CreateInitial(Vector3.Zero, Quaternion.Identity);
        // A friendly dead ahead is never locked; of the enemies, 20 degrees off the nose beats 25.
        TargetCandidate[] targets = { Target(9, new Vector3(0, 0, -400), faction: 1), Target(8, OffNose(25f, 500f)), Target(7, OffNose(20f, 500f)) };

        void Step(uint tick, bool fire) => rig.StepCombat(craft, Quaternion.Identity, false, fire, Dt, tick, targets, 0);

        // After 44 ticks the radar is still locking target 7. The 45th tick completes the lock,
        // and both stages appear on the bus as events at ticks 1 and 45.
        for (uint tick = 1; tick <= 44; tick++) Step(tick, false);
        Assert.Equal(new RadarLockOnFsmState(RadarLockState.Locking, 7, 44, 0f), rig.RadarState);
        Step(45, false);
        Assert.Equal(RadarLockState.Locked, rig.RadarState.CurrentState);
        Assert.Equal(new[] { new MissileLockedEvent(1, 1, 7, false), new MissileLockedEvent(45, 1, 7, true) }, bus.MissileLockedEvents.ToArray());

        // The first tick with fire held leaves the lock in SalvoRelease and launches a salvo of
        // two missiles.
        Step(46, true);
        Assert.Equal(RadarLockState.SalvoRelease, rig.RadarState.CurrentState);
        Assert.Equal(2, Flying(rig.MissileStepper).Length);
        foreach (GuidedMissile missile in Flying(rig.MissileStepper))
        {
            Assert.Equal(7u, missile.TargetEntityId);
            // Launched along the nose, the first guided step turns by the full 3.5 rad/s for one tick.
            Assert.Equal(MathF.Cos(3.5f * Dt), Vector3.Dot(Vector3.Normalize(missile.Velocity), -Vector3.UnitZ), 4);
            // Target 7 lies to the +X side of the nose, so the first turn gives each missile a
            // positive X velocity while its speed stays at 320.
            Assert.True(missile.Velocity.X > 0f);
            Assert.Equal(320f, missile.Velocity.Length(), 2);
        }

        // The next tick with fire still held moves the radar into Cooldown, and no further
        // missiles are launched.
        Step(47, true);
        Assert.Equal(RadarLockState.Cooldown, rig.RadarState.CurrentState);
        // The 2.5 s cooldown (150 ticks) runs out and the lock is re-checked on the same target.
        for (uint tick = 48; tick <= 200; tick++) Step(tick, false);
        Assert.Equal((RadarLockState.Locked, 7u), (rig.RadarState.CurrentState, rig.RadarState.LockedTargetEntityId));
        // The relock after cooldown does not raise another lock event, so the counter still holds
        // the two from ticks 1 and 45.
        Assert.Equal((2, 2), (Flying(rig.MissileStepper).Length, lockEvents));

        // ClearForTick empties the bus's event list. ResetTargeting then puts the radar back to
        // its initial state and switches off every missile in flight.
        bus.ClearForTick();
        Assert.True(bus.MissileLockedEvents.IsEmpty);
        rig.ResetTargeting();
        Assert.Equal(RadarLockOnFsmState.Initial, rig.RadarState);
        Assert.Empty(Flying(rig.MissileStepper));
    }

    [Fact]
    public void Missile_reports_its_fuse_hit_stays_active_and_expires_in_place()
    {
        var stepper = new MissileGuidanceStepper(4);
        uint id = stepper.Spawn(Vector3.Zero, -Vector3.UnitZ, 1, 7, speed: 100f, proximityRadius: 8f, lifetimeSeconds: 0.25f);
        // 0.05 rad off the nose, well inside one 0.35 rad turn step: the missile snaps onto the line.
        TargetCandidate[] targets = { Target(7, new Vector3(1, 0, -20)) };
        Span<uint> hits = stackalloc uint[2];
        Span<uint> victims = stackalloc uint[2];

        // With a 0.1 s tick and 100 m/s speed, each step moves 10 m. The target is about 20.02 m
        // out, so after the first step it is still about 10 m away, outside the 8 m fuse.
        stepper.StepTick(0.1f, targets, out int hitCount, hits, victims);
        Assert.Equal(0, hitCount);
        // The second 10 m step ends within a few centimetres of the target and inside the fuse, so
        // one hit pairs this missile with victim 7.
        stepper.StepTick(0.1f, targets, out hitCount, hits, victims);
        Assert.Equal(1, hitCount);
        Assert.Equal((id, 7u), (hits[0], victims[0]));
        Assert.True(stepper.Missiles[0].IsActive);

        // 0.05 s of life left against a 0.1 s tick: it is switched off without moving.
        stepper.StepTick(0.1f, targets, out hitCount, hits, victims);
        Assert.False(stepper.Missiles[0].IsActive);
        Assert.True(Vector3.Distance(targets[0].Position, stepper.Missiles[0].Position) < 0.1f);
    }

    /// <summary>
    /// Fires a single volley from the origin facing -Z with fire held, on tick 0, into a fresh
    /// pool, and returns the first projectile spawned.
    /// </summary>
    private static BallisticProjectile Fire(in StandardWeaponSpec spec, TargetCandidate[] targets, Vector3 craftVelocity = default)
    {
        var pool = new ProjectileSimulationPool(4);
        StandardVolleyWeaponStepper.Instance.StepAndSpawnVolley(spec, StandardWeaponState.Initial, true, Vector3.Zero, Quaternion.Identity, craftVelocity, Dt, 0, 1, pool, targets);
        return pool.Projectiles[0];
    }

    [Fact]
    public void Volley_fired_mid_tick_inherits_craft_velocity_and_counts_its_step_and_cooldown_from_the_shot()
    {
        var pool = new ProjectileSimulationPool(4);
        // A quarter of the way into the tick: the shot's first move covers the other three quarters.
        StandardWeaponState state = StandardVolleyWeaponStepper.Instance.StepAndSpawnVolley(StandardWeaponSpec.CreateDefaultVulcan(),
            StandardWeaponState.Initial, true, Vector3.Zero, Quaternion.Identity, new Vector3(0, 0, -100), Dt, 0, 1, pool, default, 0, null, new SubTickFraction(64));
        // The velocity -950 is the 850 m/s muzzle speed along -Z plus the craft's 100 m/s along
        // -Z.
        Assert.Equal(new Vector3(0, 0, -950), pool.Projectiles[0].Velocity);
        // The cooldown still to run is the 0.1 s reattack time plus the quarter tick before the
        // shot.
        Assert.Equal(0.1f + 0.25f * Dt, state.ReattackCooldownRemaining, 5);

        pool.StepTick(Dt);
        // The first pool step moves the shot only 0.75 of a tick, and the second a full tick,
        // which makes 1.75 ticks of travel in all.
        Assert.Equal(-950f * 0.75f * Dt, pool.Projectiles[0].Position.Z, 3);
        pool.StepTick(Dt);
        Assert.Equal(-950f * 1.75f * Dt, pool.Projectiles[0].Position.Z, 3);
    }

    [Fact]
    public void Auto_aim_leads_a_target_within_its_cone_and_otherwise_fires_straight()
    {
        // The with-expression copies the default Vulcan spec and changes only the cone to 0.2 rad
        // and the range to 2000 m.
        var spec = StandardWeaponSpec.CreateDefaultVulcan() with { AutoAimAngleRad = 0.2f, MaxRangeMeters = 2000f };
        TargetCandidate[] crossing = { Target(5, new Vector3(0, 0, -850), velocity: new Vector3(85, 0, 0)) };

        // At 850 m/s against 85 m/s across, the intercept direction has a sideways share of exactly 85/850.
        Assert.Equal(85f, Fire(spec, crossing).Velocity.X, 2);
        // Flying alongside the target needs no lead: only the inherited 85 m/s goes sideways.
        Assert.Equal(85f, Fire(spec, crossing, craftVelocity: new Vector3(85, 0, 0)).Velocity.X, 2);

        // Leading the crossing target needs asin(85/850), about 0.1002 rad. With the cone cut to
        // 0.05 rad, the shot is clamped to exactly 0.05 rad, still turned toward +X.
        BallisticProjectile clamped = Fire(spec with { AutoAimAngleRad = 0.05f }, crossing);
        Assert.Equal(MathF.Cos(0.05f), Vector3.Dot(Vector3.Normalize(clamped.Velocity), -Vector3.UnitZ), 5);
        Assert.True(clamped.Velocity.X > 0f);

        // With no targets, and with a target 45 degrees (about 0.785 rad) off the nose, well
        // outside the 0.2 rad cone, the shot flies straight at 850 m/s.
        Assert.Equal(new Vector3(0, 0, -850), Fire(spec, Array.Empty<TargetCandidate>()).Velocity);
        Assert.Equal(new Vector3(0, 0, -850), Fire(spec, new[] { Target(5, OffNose(45f, 500f)) }).Velocity);
    }

    [Fact]
    public void Damage_resolver_applies_aspect_resistance_cap_true_damage_and_shield_penetration()
    {
        // No defence or evasion and zero crit chance: every hit lands whole without drawing a number.
        var vitals = FrameVitalsState.CreateDefault(100f, 1000f, 0f, 0f, 0f, 0u,
            kineticResistance: 0.95f, thermalResistance: 0.5f, flankDamageBonus: 0.5f, rearDamageBonus: 1f);
        var prng = new Xoroshiro128StarStar(1, 2);
        DamageResolutionResult Hit(DamageKind kind, Vector3 incoming, bool penetrating = false, float variance = 0f, float raw = 100f) =>
            CombatDamageResolver.ResolveDamage(vitals, raw, 0f, 0f, ref prng, criticalProbability: 0f, variancePercentage: variance,
                damageType: kind, targetForward: -Vector3.UnitZ, incomingDirection: incoming, isShieldPenetrating: penetrating);

        // The target faces -Z, so a shot travelling +Z meets it head on: 100 at 50% thermal
        // resistance leaves 50. A hit from the side adds the 0.5 flank bonus (75), and one from
        // behind adds the 1.0 rear bonus (100).
        Assert.Equal(50f, Hit(DamageKind.Thermal, Vector3.UnitZ).TotalDamageDealt, 3);
        Assert.Equal(75f, Hit(DamageKind.Thermal, Vector3.UnitX).TotalDamageDealt, 3);
        Assert.Equal(100f, Hit(DamageKind.Thermal, -Vector3.UnitZ).TotalDamageDealt, 3);
        // The 0.95 kinetic resistance is capped, since 100 leaves 10 rather than 5, so the cap
        // works out to 90%.
        Assert.Equal(10f, Hit(DamageKind.Kinetic, Vector3.UnitZ).TotalDamageDealt, 3);

        DamageResolutionResult trueHit = Hit(DamageKind.True, Vector3.UnitZ, raw: 150f);
        // True damage ignores resistance: the 100-point shield absorbs the first 100 of 150 and
        // the hull takes the other 50.
        Assert.Equal((100f, 50f), (trueHit.ShieldAbsorbed, trueHit.HullDamage));

        DamageResolutionResult penetrating = Hit(DamageKind.Thermal, Vector3.UnitZ, penetrating: true);
        Assert.Equal((0f, 50f), (penetrating.ShieldAbsorbed, penetrating.HullDamage));
        // A penetrating hit skips the shield entirely, so the shield stays at 100 and the 50
        // thermal damage comes off the 1000 hull.
        Assert.Equal((100f, 950f), (penetrating.UpdatedVitals.ShieldPoints, penetrating.UpdatedVitals.HullIntegrity));

        Xoroshiro128StarStar copy = prng;
        // The expected figure is 100 scaled by one draw in [-0.1, 0.1] taken from the generator
        // state held in copy, and the test requires the resolver to make that same draw. Either
        // way the result must lie between 90 and 110.
        float expected = 100f * (1f + copy.NextSingle(-0.1f, 0.1f));
        float varied = Hit(DamageKind.True, Vector3.UnitZ, variance: 0.1f).TotalDamageDealt;
        Assert.Equal(expected, varied, 3);
        Assert.InRange(varied, 90f, 110f);
    }

    [Fact]
    public void Boost_capacitor_locks_out_when_empty_waits_before_regen_and_refills_on_reset()
    {
        var stepper = new DeterministicFlightStepper(FlightHullProfile.DefaultInterceptor);
        // The runner's SpecificEnergy is read as the tank level, while the lockout flag and
        // capacitor state are read from the stepper, so both views have to agree. The tank starts
        // at 1.
        var runner = new FixedTickRunner(stepper, FlightKinematics.CreateInitial(Vector3.Zero, Quaternion.Identity, specificEnergy: 1f));
        FlightInput boost = FlightInput.Neutral() with { IsAfterburnerActive = true };
        float Energy() => runner.CurrentState.SpecificEnergy;

        // Drain is 25/s (0.4167 a tick): the third tick would overdraw, so the tank empties and locks.
        runner.StepTicks(3, boost);
        // Two ticks use about 0.833 of the 1.0 in the tank. The third tick would need more than
        // the 0.167 left, so the tank drops to 0 and the lockout engages.
        Assert.Equal((0f, true), (Energy(), stepper.IsBoostDepletionLocked));
        runner.StepTicks(179, boost);
        Assert.Equal(0f, Energy());
        // After the 3 s lockout it regenerates at 15/s (0.25 a tick) and re-engages at 25% of 100.
        runner.StepTicks(99, boost);
        // 99 regen ticks at 0.25 each give 24.75, still below the 25 needed to re-engage, so the
        // lockout holds until the next tick reaches 25.
        Assert.Equal((24.75f, true), (Energy(), stepper.IsBoostDepletionLocked));
        runner.StepTicks(1, boost);
        Assert.False(stepper.IsBoostDepletionLocked);

        runner.StepTicks(1, boost);
        // One boost tick drains 25 × Dt from the 25 in the tank.
        Assert.Equal(25f - 25f * Dt, Energy(), 3);
        // Boosting holds regen back for 0.75 s (45 ticks).
        runner.StepTicks(44, FlightInput.Neutral());
        Assert.Equal(25f - 25f * Dt, Energy(), 3);
        runner.StepTicks(1, FlightInput.Neutral());
        // On the 45th neutral tick regen resumes and adds 0.25.
        Assert.Equal(25.25f - 25f * Dt, Energy(), 3);

        runner.StepTicks(60, boost);
        // Sixty boost ticks need 25 of energy, which is more than the 25.25 - 25 × Dt in the tank,
        // so the lockout engages again.
        Assert.True(stepper.IsBoostDepletionLocked);
        runner.Reset(FlightKinematics.CreateInitial(Vector3.Zero, Quaternion.Identity));
        // Reset refills the capacitor to 100 and clears the lockout, so the next boost tick drains
        // from a full tank.
        Assert.Equal(BoostCapacitorState.CreateFull(100f), stepper.BoostCapacitorState);
        runner.StepTicks(1, boost);
        Assert.Equal(100f - 25f * Dt, Energy(), 3);
    }
}
