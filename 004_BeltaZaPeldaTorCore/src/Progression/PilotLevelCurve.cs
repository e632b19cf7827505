using System;

namespace BeltaZa.PeldaTor.Core.Progression;

/// <summary>
/// Provides constants and helpers for evaluating pilot level progression.
/// </summary>
public static class PilotLevelCurve
{
    /// <summary>
    /// Minimum pilot level supported by the gameplay systems.
    /// </summary>
    public const int MinLevel = 1;

    /// <summary>
    /// Maximum attainable pilot level.
    /// </summary>
    public const int MaxLevel = 110;

    /// <summary>
    /// Number of attribute points granted per level gained.
    /// </summary>
    public const int StatPointsPerLevel = 3;

    /// <summary>
    /// Evaluates the cumulative experience required to reach the provided level.
    /// </summary>
    public static ulong GetTotalExperienceForLevel(int level)
    {
        // Level 1 and anything below it needs no experience, which anchors the curve at zero.
        if (level <= MinLevel)
        {
            return 0UL;
        }

        // Levels past the cap cost the same as the cap, so the curve is flat beyond MaxLevel.
        var clampedLevel = Math.Min(level, MaxLevel);
        // The curve is measured in levels gained since level 1, so level 2 gives n = 1.
        var n = clampedLevel - 1;
        const double coefficientA = 85.0;
        const double exponent = 2.25;
        const double linearA = 65.0;

        // For level 2 this is 85 * 1 + 65 * 1 = 150; for level 3 it is 85 * 2^2.25 + 130, about
        // 534, which floors to 534.
        var experience = coefficientA * Math.Pow(n, exponent) + linearA * n;
        return (ulong)Math.Floor(experience);
    }

    /// <summary>
    /// Determines how much more experience is needed to advance past the supplied level.
    /// </summary>
    public static ulong GetExperienceForNextLevel(int currentLevel)
    {
        // At or above the cap there is no next level, so the cost is zero rather than a difference
        // of two capped totals.
        if (currentLevel >= MaxLevel)
        {
            return 0UL;
        }

        var currentTotal = GetTotalExperienceForLevel(currentLevel);
        var nextTotal = GetTotalExperienceForLevel(currentLevel + 1);
        // The curve increases with level, so this subtraction stays non-negative below the cap.
        return nextTotal - currentTotal;
    }

    /// <summary>
    /// Calculates the progression details for the provided total experience.
    /// </summary>
    /// <param name="totalExperience">Cumulative experience earned.</param>
    /// <param name="level">Derived pilot level.</param>
    /// <param name="currentLevelExp">Experience already applied to the current level.</param>
    /// <param name="expForNextLevel">Experience required to move to the next level.</param>
    /// <param name="progressFraction">Normalized progress between 0 and 1 for the current level.</param>
    public static void EvaluateProgression(
        ulong totalExperience,
        out int level,
        out ulong currentLevelExp,
        out ulong expForNextLevel,
        out float progressFraction)
    {
        var resultingLevel = MinLevel;

        // This is a linear scan from level 1; the result is the highest level whose threshold
        // totalExperience has reached, capped at MaxLevel.
        while (resultingLevel < MaxLevel)
        {
            var nextLevelThreshold = GetTotalExperienceForLevel(resultingLevel + 1);
            if (totalExperience < nextLevelThreshold)
            {
                break;
            }

            resultingLevel++;
        }

        level = resultingLevel;

        var thresholdForCurrentLevel = GetTotalExperienceForLevel(resultingLevel);

        // At the cap the bar is shown as full, and any experience above the cap threshold is not
        // reported as in-level progress.
        if (resultingLevel >= MaxLevel)
        {
            currentLevelExp = 0UL;
            expForNextLevel = 0UL;
            progressFraction = 1f;
            return;
        }

        var thresholdForNextLevel = GetTotalExperienceForLevel(resultingLevel + 1);
        // The loop guarantees totalExperience is at least the current threshold, so this
        // subtraction cannot wrap.
        currentLevelExp = totalExperience - thresholdForCurrentLevel;
        expForNextLevel = thresholdForNextLevel - thresholdForCurrentLevel;
        // The zero guard prevents dividing by zero if two consecutive thresholds were ever equal.
        progressFraction = expForNextLevel > 0UL
            ? Math.Clamp((float)currentLevelExp / expForNextLevel, 0f, 1f)
            : 1f;
    }
}
