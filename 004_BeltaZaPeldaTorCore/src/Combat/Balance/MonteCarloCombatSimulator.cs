/*
 * Runs one fixed-step 1v1 duel between two profiles and reports the winner, duration, damage dealt
 * and shot counts. Each tick, both sides regenerate, then both attacks are computed, and only
 * afterwards are both results applied and deaths checked, so exchanges are simultaneous.
 * TryExecuteAttack owns each side's heat, overheat and reattack timers and passes the shared
 * generator on to CombatDamageResolver. The duel ends on the first tick with a casualty or at a
 * fixed tick cap.
 */
using System;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.Combat.Balance;

/// <summary>
/// Coordinates fixed-step 1v1 combat match simulations between two combat profiles.
/// Executes overheat heat-build-up, timer cooldowns, overheat penalties
/// and damage resolution rolls frame-by-frame at 60Hz.
/// </summary>
public static class MonteCarloCombatSimulator
{
    private const float FixedDeltaTime = 1.0f / 60.0f;
    /// <summary>
    /// 3600 ticks at 1/60 s is 60 simulated seconds. A duel that reaches the cap is decided by
    /// remaining shield and hull ratios.
    /// </summary>
    private const int MaxMatchTicks = 3600; // Cap match at 60 seconds to prevent infinite loops

    /// <summary>
    /// Per-side timers persist across ticks; because this is a struct, TryExecuteAttack must
    /// receive it by ref for its updates to stick.
    /// </summary>
    private struct CombatantState
    {
        public FrameVitalsState Vitals;
        public float ReattackCooldown;
        public float Heat;
        public bool IsOverheated;
        public float PenaltyTimer;

        public CombatantState(FrameVitalsState vitals, float cd, float heat, bool overheated, float penalty)
        {
            Vitals = vitals;
            ReattackCooldown = cd;
            Heat = heat;
            IsOverheated = overheated;
            PenaltyTimer = penalty;
        }
    }

    /// <summary>
    /// Simulates a complete 1v1 combat duel between two fully populated physical combat profiles.
    /// Both combatants execute concurrent cycles using independent, seeded jitter initial phases.
    /// </summary>
    public static CombatMatchupResult Simulate1v1Duel(
        in CombatParticipantProfile p1,
        in CombatParticipantProfile p2,
        ref Xoroshiro128StarStar prng)
    {
        // Starting cooldowns are random fractions of each side's reattack time, so first shots are
        // staggered instead of both landing on tick zero. The generator is drawn side one first,
        // then side two.
        float initialJitter1 = prng.NextSingle() * p1.Weapon.ReattackTimeSeconds;
        float initialJitter2 = prng.NextSingle() * p2.Weapon.ReattackTimeSeconds;

        var state1 = new CombatantState(p1.Vitals, initialJitter1, 0.0f, false, 0.0f);
        var state2 = new CombatantState(p2.Vitals, initialJitter2, 0.0f, false, 0.0f);

        float team1DamageDealt = 0.0f;
        float team2DamageDealt = 0.0f;
        int team1ShotsFired = 0;
        int team1ShotsHit = 0;
        int team2ShotsFired = 0;
        int team2ShotsHit = 0;

        for (int tick = 0; tick < MaxMatchTicks; tick++)
        {
            // 1. Update independent health/shield regeneration for both
            state1.Vitals = state1.Vitals.StepTick(FixedDeltaTime);
            state2.Vitals = state2.Vitals.StepTick(FixedDeltaTime);

            // 2. Execute attacks for both
            var attackResult1 = TryExecuteAttack(ref state1, p1, p2, state2.Vitals, ref prng, ref team1ShotsFired);
            // Both attacks are computed before either result is applied or any death check runs,
            // so a side destroyed this tick still fires its shot.
            var attackResult2 = TryExecuteAttack(ref state2, p2, p1, state1.Vitals, ref prng, ref team2ShotsFired);

            if (attackResult1.HasValue)
            {
                state2.Vitals = attackResult1.Value.UpdatedVitals;
                team1DamageDealt += attackResult1.Value.TotalDamageDealt;
                if (attackResult1.Value.IsHit) team1ShotsHit++;
            }

            if (attackResult2.HasValue)
            {
                state1.Vitals = attackResult2.Value.UpdatedVitals;
                team2DamageDealt += attackResult2.Value.TotalDamageDealt;
                if (attackResult2.Value.IsHit) team2ShotsHit++;
            }

            // 3. Evaluate collapse/survival states
            bool p1Alive = state1.Vitals.IsAlive;
            bool p2Alive = state2.Vitals.IsAlive;

            if (!p1Alive && !p2Alive)
            {
                // If both are destroyed on the same tick, the side with more total damage dealt
                // wins, and an exact tie goes to team 1.
                int winner = team1DamageDealt >= team2DamageDealt ? 1 : 2;
                // Duration is tick times the step: a kill on tick 0 reports 0 s, and one on tick
                // 119 reports about 1.98 s.
                return new CombatMatchupResult(winner, tick * FixedDeltaTime, team1DamageDealt, team2DamageDealt, team1ShotsFired, team1ShotsHit, team2ShotsFired, team2ShotsHit);
            }
            else if (!p2Alive)
            {
                return new CombatMatchupResult(1, tick * FixedDeltaTime, team1DamageDealt, team2DamageDealt, team1ShotsFired, team1ShotsHit, team2ShotsFired, team2ShotsHit);
            }
            else if (!p1Alive)
            {
                return new CombatMatchupResult(2, tick * FixedDeltaTime, team1DamageDealt, team2DamageDealt, team1ShotsFired, team1ShotsHit, team2ShotsFired, team2ShotsHit);
            }
        }

        // Timeout: winner is whoever has the higher remaining health/shield ratio
        float ratio1 = state1.Vitals.ShieldRatio + state1.Vitals.HullRatio;
        float ratio2 = state2.Vitals.ShieldRatio + state2.Vitals.HullRatio;
        // The higher sum of shield and hull ratios wins, and an equal sum goes to team 1.
        int timeoutWinner = ratio1 >= ratio2 ? 1 : 2;

        return new CombatMatchupResult(timeoutWinner, MaxMatchTicks * FixedDeltaTime, team1DamageDealt, team2DamageDealt, team1ShotsFired, team1ShotsHit, team2ShotsFired, team2ShotsHit);
    }

    private static DamageResolutionResult? TryExecuteAttack(
        ref CombatantState attacker,
        in CombatParticipantProfile attProfile,
        in CombatParticipantProfile tarProfile,
        in FrameVitalsState targetVitals,
        ref Xoroshiro128StarStar prng,
        ref int shotsFired)
    {
        // Handle overheat state
        if (attacker.IsOverheated)
        {
            // While overheated, a side neither cools nor counts down its reattack cooldown; only
            // the penalty timer runs, so the cooldown stays frozen.
            attacker.PenaltyTimer -= FixedDeltaTime;
            if (attacker.PenaltyTimer <= 0.0f)
            {
                attacker.IsOverheated = false;
                // Heat restarts at zero when the penalty ends, but this tick still returns no
                // attack; the cooldown resumes next tick.
                attacker.Heat = 0.0f;
            }
            return null;
        }

        // Cool down heat
        attacker.Heat = MathF.Max(0.0f, attacker.Heat - (attProfile.Weapon.CoolingRatePerSecond * FixedDeltaTime));

        // Cooldown timer
        attacker.ReattackCooldown -= FixedDeltaTime;
        // The tolerance absorbs float drift from repeatedly subtracting 1/60, so a cooldown that
        // should reach zero fires on that tick.
        if (attacker.ReattackCooldown <= 0.0001f)
        {
            shotsFired++;

            // Higher relative maneuverability shortens the reattack interval
            float maneuveringScale = attProfile.ManeuverabilityRating / ((attProfile.ManeuverabilityRating + tarProfile.ManeuverabilityRating) * 0.5f);
            // Adding rather than assigning carries any overshoot into the next interval. The scale
            // is the attacker's maneuverability over the pair's mean: equal ratings give 1, while
            // 1.5 against 0.5 gives 1.5 and cuts a 2.0 s interval to about 1.33 s.
            attacker.ReattackCooldown += attProfile.Weapon.ReattackTimeSeconds / maneuveringScale;

            // Add heat
            attacker.Heat += attProfile.Weapon.HeatPerShot;
            // The threshold is checked after this tick's cooling, and the shot that crosses it
            // still resolves below. The penalty only blocks attacks from the next tick on.
            if (attacker.Heat >= attProfile.Weapon.OverheatThreshold)
            {
                attacker.IsOverheated = true;
                attacker.PenaltyTimer = attProfile.Weapon.PenaltyCoolingDurationSeconds;
            }

            // Resolve standard weapon volley
            return CombatDamageResolver.ResolveDamage(
                targetVitals,
                attProfile.Weapon.Damage,
                attProfile.Weapon.PierceRating,
                attProfile.AccuracyRating,
                ref prng);
        }

        // Null means no shot this tick, and the caller leaves the target untouched. shotsFired was
        // incremented before the hit roll, while hits are counted by the caller from IsHit.
        return null;
    }
}
