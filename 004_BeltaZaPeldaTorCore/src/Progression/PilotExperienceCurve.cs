namespace BeltaZa.PeldaTor.Core.Progression;

/// <summary>
/// Deterministic cost and level threshold progression curve for the Core Pilot Account.
/// </summary>
public static class PilotExperienceCurve
{
    public const int MinPilotLevel = 1;
    public const int MaxPilotLevel = 120;
    public const int StatPointsPerLevel = 3;

    /// <summary>
    /// Precomputed XP required to advance from Level N to Level N+1.
    /// Size is 121 so that XpRequiredForNextLevel[120] == 0L (Max level boundary).
    /// </summary>
    private static readonly long[] XpRequiredForNextLevel;

    /// <summary>
    /// Precomputed cumulative XP thresholds pilot must surpass to reach level N.
    /// Size is 121 so that TotalXpForLevel[120] == Total XP limit.
    /// </summary>
    private static readonly long[] TotalXpForLevel;

    /// <summary>
    /// Static constructor that builds the lookup tables.
    /// </summary>
    static PilotExperienceCurve()
    {
        // Arrays are indexed by level, so slot 0 stays unused and slot 120 is the cap.
        XpRequiredForNextLevel = new long[MaxPilotLevel + 1];
        TotalXpForLevel = new long[MaxPilotLevel + 1];

        // Precompute XP required between levels 1 and 119
        double xpAt50 = 450.0 * Math.Pow(50.0, 2.45) + 15000.0;
        // The post-50 curve starts from this figure, a separate value from the level 50 formula,
        // which adds 300 per level rather than a flat 15000.
        long xpAt50AsLong = (long)Math.Round(xpAt50, MidpointRounding.AwayFromZero);

        for (int lv = 1; lv < MaxPilotLevel; lv++)
        {
            if (lv <= 50)
            {
                // Power growth up to level 50; level 1 needs 450 + 300 = 750 XP.
                XpRequiredForNextLevel[lv] = (long)Math.Round(450.0 * Math.Pow(lv, 2.45) + 300.0 * lv, MidpointRounding.AwayFromZero);
            }
            else
            {
                long k = lv - 50;
                // Beyond 50 the cost is quadratic in levels past 50; level 51, with k = 1, adds
                // 177800 to the base.
                XpRequiredForNextLevel[lv] = xpAt50AsLong + k * (175000L + 2800L * k);
            }
        }

        // Level 120 is the Max level cap (0 XP remaining)
        XpRequiredForNextLevel[MaxPilotLevel] = 0L;

        // Precompute cumulative totals
        long sum = 0L;
        // Level 1 is reached with zero XP; each later total sums the costs of all earlier levels.
        TotalXpForLevel[1] = 0L;
        for (int lv = 2; lv <= MaxPilotLevel; lv++)
        {
            sum += XpRequiredForNextLevel[lv - 1];
            TotalXpForLevel[lv] = sum;
        }
    }

    /// <summary>
    /// O(1) retrieval of XP required to advance from level N to N+1.
    /// </summary>
    /// <param name="currentLevel">Current pilot level (1 to 120).</param>
    /// <returns>Experience points needed, or 0 if at Max Level.</returns>
    public static long GetExperienceRequiredForNextLevel(int currentLevel)
    {
        // Out-of-range levels are clamped rather than thrown, so callers never index outside the
        // table.
        if (currentLevel < MinPilotLevel)
            return XpRequiredForNextLevel[MinPilotLevel];
        if (currentLevel >= MaxPilotLevel)
            return 0L;
        return XpRequiredForNextLevel[currentLevel];
    }

    /// <summary>
    /// O(1) retrieval of the cumulative total XP pilot must surpass to reach target level.
    /// </summary>
    /// <param name="targetLevel">Target pilot level (1 to 120).</param>
    /// <returns>Total cumulative lifetime XP.</returns>
    public static long GetTotalExperienceForLevel(int targetLevel)
    {
        if (targetLevel <= MinPilotLevel)
            return 0L;
        if (targetLevel >= MaxPilotLevel)
            return TotalXpForLevel[MaxPilotLevel];
        return TotalXpForLevel[targetLevel];
    }

    /// <summary>
    /// Binary search to determine pilot level from total lifetime accumulated XP.
    /// </summary>
    /// <param name="totalExperience">Pilot's lifetime accumulated XP.</param>
    /// <returns>Current evaluated pilot level (1 to 120).</returns>
    public static int CalculateLevelFromTotalExperience(long totalExperience)
    {
        if (totalExperience <= 0L)
            return MinPilotLevel;
        // Totals at or above the level 120 threshold return the cap directly, so the search below
        // never reads past index 120.
        if (totalExperience >= TotalXpForLevel[MaxPilotLevel])
            return MaxPilotLevel;

        // Binary search
        int lowerBound = MinPilotLevel;
        int upperBound = MaxPilotLevel;

        while (lowerBound <= upperBound)
        {
            int midLevel = lowerBound + ((upperBound - lowerBound) / 2);
            // Finds the highest level whose threshold is not above the XP; holding exactly a
            // threshold counts as that level.
            if (TotalXpForLevel[midLevel] <= totalExperience)
            {
                if (midLevel == MaxPilotLevel || TotalXpForLevel[midLevel + 1] > totalExperience)
                {
                    return midLevel;
                }
                lowerBound = midLevel + 1;
            }
            else
            {
                upperBound = midLevel - 1;
            }
        }

        // Unreachable for positive XP below the cap, since level 1 has a threshold of zero.
        return MinPilotLevel;
    }

    /// <summary>
    /// Evaluates current level, progress to next level, and progression percentage.
    /// </summary>
    /// <param name="totalExperience">Pilot's total lifetime accumulated XP.</param>
    /// <param name="level">Outputs the current pilot level.</param>
    /// <param name="currentLevelXp">Outputs the experience accumulated since reaching the current level.</param>
    /// <param name="xpForNextLevel">Outputs the experience required to advance from the current level.</param>
    /// <param name="progressFraction">Outputs the progress percentage towards next level (0.0f to 1.0f).</param>
    public static void EvaluateProgression(
        long totalExperience,
        out int level,
        out long currentLevelXp,
        out long xpForNextLevel,
        out float progressFraction)
    {
        level = CalculateLevelFromTotalExperience(totalExperience);
        // At the cap, progress reports full and no further XP is needed.
        if (level >= MaxPilotLevel)
        {
            currentLevelXp = 0L;
            xpForNextLevel = 0L;
            progressFraction = 1.0f;
            return;
        }

        long cumulativeBase = TotalXpForLevel[level];
        // The clamp keeps current-level XP at zero or above if a negative total drops to level 1.
        currentLevelXp = Math.Max(0L, totalExperience - cumulativeBase);
        xpForNextLevel = XpRequiredForNextLevel[level];

        // Guards against a zero cost entry; below the cap every cost is positive, so this only
        // protects the division.
        progressFraction = xpForNextLevel > 0L
            ? Math.Clamp(currentLevelXp / (float)xpForNextLevel, 0.0f, 1.0f)
            : 0.0f;
    }
}
