using System;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.Combat.Balance;

/// <summary>
/// Aggregated diagnostics summary record structure type containing averaged outcome metrics across a simulated matchup series.
/// </summary>
public readonly record struct MatchupBalanceSummary(
    string MatchupName,
    int TotalSimulations,
    int Team1Wins,
    int Team2Wins,
    float Team1WinRate,
    float AverageTtkSeconds,
    float AverageTeam1HitRate,
    float AverageTeam2HitRate,
    bool IsWithinBalanceEnvelope);

/// <summary>
/// Coordinates Monte Carlo simulation runs to evaluate tactical equilibrium,
/// validating that each combat configuration's win rate stays within its balance envelope.
/// </summary>
public static class MonteCarloBalanceEvaluator
{
    /// <summary>
    /// Evaluates a series of 1v1 duels between two frame roles/tiers.
    /// To ensure fair symmetry, team slots are alternated between iterations.
    /// </summary>
    public static MatchupBalanceSummary EvaluateMatchup(
        FrameRole role1,
        int tier1,
        FrameRole role2,
        int tier2,
        int iterations,
        ref Xoroshiro128StarStar prng)
    {
        // Profiles are built once and reused for every iteration; only the seeded generator
        // advances between duels.
        var profile1 = CombatParticipantProfile.CreateForRole(role1, tier1);
        var profile2 = CombatParticipantProfile.CreateForRole(role2, tier2);

        int team1Wins = 0;
        int team2Wins = 0;
        float totalDurationSeconds = 0.0f;
        float totalTeam1HitRatio = 0.0f;
        float totalTeam2HitRatio = 0.0f;

        for (int i = 0; i < iterations; i++)
        {
            // Odd iterations swap slots so profile1 runs as the simulator's second participant,
            // cancelling any advantage from update order within a tick.
            bool isSwapped = (i % 2) == 1;

            CombatMatchupResult result;
            if (isSwapped)
            {
                result = MonteCarloCombatSimulator.Simulate1v1Duel(profile2, profile1, ref prng);
            }
            else
            {
                result = MonteCarloCombatSimulator.Simulate1v1Duel(profile1, profile2, ref prng);
            }

            // On swapped iterations the simulator's team numbers are reversed, so the winner is
            // mapped back to the caller's role1/role2 numbering.
            int adjustedWinner = isSwapped ? (result.WinnerTeam == 1 ? 2 : 1) : result.WinnerTeam;

            if (adjustedWinner == 1)
            {
                team1Wins++;
            }
            else
            {
                // Every duel has a winner, so any result other than 1 counts for team 2 and the
                // two win counts always sum to iterations.
                team2Wins++;
            }

            totalDurationSeconds += result.DurationSeconds;
            // Hit ratios are also mapped back to the caller's sides on swapped iterations.
            totalTeam1HitRatio += isSwapped ? result.Team2HitRatio : result.Team1HitRatio;
            totalTeam2HitRatio += isSwapped ? result.Team1HitRatio : result.Team2HitRatio;
        }

        // Zero iterations divides by zero and yields NaN averages, and a NaN win rate never passes
        // either balance check.
        float team1WinRate = (float)team1Wins / iterations;
        float averageDuration = totalDurationSeconds / iterations;
        float avgHitRate1 = totalTeam1HitRatio / iterations;
        float avgHitRate2 = totalTeam2HitRatio / iterations;

        bool isWithinEnvelope;
        // A mirror is detected only when both role and tier match, so the same role at different
        // tiers uses the wider 40-60% band.
        if (role1 == role2 && tier1 == tier2)
        {
            // Mirror matches must be almost exactly balanced (within ±4% of 50%)
            isWithinEnvelope = MathF.Abs(team1WinRate - 0.50f) <= 0.04f;
        }
        else
        {
            // Asymmetric matches must fall within the 40-60% win rate band
            isWithinEnvelope = (team1WinRate >= 0.40f && team1WinRate <= 0.60f);
        }

        string matchupName = $"{role1} (+{tier1}) vs {role2} (+{tier2})";

        return new MatchupBalanceSummary(
            MatchupName: matchupName,
            TotalSimulations: iterations,
            Team1Wins: team1Wins,
            Team2Wins: team2Wins,
            Team1WinRate: team1WinRate,
            AverageTtkSeconds: averageDuration,
            AverageTeam1HitRate: avgHitRate1,
            AverageTeam2HitRate: avgHitRate2,
            IsWithinBalanceEnvelope: isWithinEnvelope);
    }
}
