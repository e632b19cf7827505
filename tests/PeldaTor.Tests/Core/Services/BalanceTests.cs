/*
 * Checks that the Monte Carlo balance evaluation repeats for a fixed seed, that it credits each
 * win to the caller's own role slot, and that it flags a one-sided matchup. It also checks a
 * single duel's shot count and its timeout decision.
 */
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Combat.Balance;
using BeltaZa.PeldaTor.Core.Frames;

namespace PeldaTor.Tests.Core;

public class BalanceTests
{
    /// <summary>
    /// Runs 20 iterations of the matchup from a PRNG built from the given seed.
    /// </summary>
    private static MatchupBalanceSummary Evaluate(FrameRole role1, FrameRole role2, ulong seed)
    {
        var prng = Xoroshiro128StarStar.Create(seed);
        return MonteCarloBalanceEvaluator.EvaluateMatchup(role1, 0, role2, 0, 20, ref prng);
    }

    [Fact]
    public void Monte_Carlo_matchups_repeat_per_seed_and_flag_a_lopsided_pairing_from_either_side()
    {
        var mirror = Evaluate(FrameRole.Interceptor, FrameRole.Interceptor, 42);
        // The same seed yields an equal summary, and each of the 20 iterations names a winner.
        Assert.Equal(mirror, Evaluate(FrameRole.Interceptor, FrameRole.Interceptor, 42));
        Assert.Equal(20, mirror.Team1Wins + mirror.Team2Wins);

        // Slots alternate between iterations; the wins still land on the caller's roles.
        var bomberFirst = Evaluate(FrameRole.Bomber, FrameRole.Interceptor, 7);
        var bomberSecond = Evaluate(FrameRole.Interceptor, FrameRole.Bomber, 7);
        // The Bomber wins all 20 in either slot, and both summaries fall outside the balance
        // envelope.
        Assert.Equal((20, false), (bomberFirst.Team1Wins, bomberFirst.IsWithinBalanceEnvelope));
        Assert.Equal((20, false), (bomberSecond.Team2Wins, bomberSecond.IsWithinBalanceEnvelope));
    }

    [Fact]
    public void Duel_fires_at_each_weapon_cadence_and_times_out_on_remaining_health()
    {
        var prng = Xoroshiro128StarStar.Create(3);
        var bomber = CombatParticipantProfile.CreateForRole(FrameRole.Bomber);
        var duel = MonteCarloCombatSimulator.Simulate1v1Duel(bomber, CombatParticipantProfile.CreateForRole(FrameRole.Interceptor), ref prng);
        // No kill within the 60 s cap: one shot every 2.5 s against one every 2 s, the harder hitter wins.
        Assert.Equal((1, 60f, 24, 30), (duel.WinnerTeam, MathF.Round(duel.DurationSeconds), duel.Team1Shots, duel.Team2Shots));
        Assert.True(duel.Team1DamageDealt > duel.Team2DamageDealt);
    }
}
