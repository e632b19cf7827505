namespace BeltaZa.PeldaTor.Core.Progression;

/// <summary>
/// Represents the persisted progression snapshot for a pilot.
/// </summary>
public readonly record struct PilotProgressionState(
    int Level,
    ulong TotalExperience,
    PilotAttributes Attributes)
{
    /// <summary>
    /// Creates an initial pilot progression state for a brand new character.
    /// </summary>
    public static PilotProgressionState CreateInitial() =>
        new(PilotLevelCurve.MinLevel, 0UL, PilotAttributes.Default);

    /// <summary>
    /// Gets the experience obtained since the current level threshold was reached.
    /// </summary>
    public ulong CurrentLevelExperience
    {
        get
        {
            // Each derived property re-runs the full level scan, so reading all three costs three
            // evaluations.
            PilotLevelCurve.EvaluateProgression(
                TotalExperience,
                out _,
                out var currentLevelExp,
                out _,
                out _);
            return currentLevelExp;
        }
    }

    /// <summary>
    /// Gets the experience required to reach the next level.
    /// </summary>
    public ulong ExperienceForNextLevel
    {
        get
        {
            PilotLevelCurve.EvaluateProgression(
                TotalExperience,
                out _,
                out _,
                out var expForNextLevel,
                out _);
            return expForNextLevel;
        }
    }

    /// <summary>
    /// Gets the normalized progress toward the next level (0-1 range).
    /// </summary>
    public float LevelProgressFraction
    {
        get
        {
            PilotLevelCurve.EvaluateProgression(
                TotalExperience,
                out _,
                out _,
                out _,
                out var progressFraction);
            return progressFraction;
        }
    }

    /// <summary>
    /// Indicates whether the pilot has reached the maximum level cap.
    /// </summary>
    public bool IsAtLevelCap => Level >= PilotLevelCurve.MaxLevel;

    /// <summary>
    /// Adds experience to the state, returning how many level ups occurred.
    /// </summary>
    public PilotProgressionState AddExperience(ulong exp, out int levelsGained)
    {
        // At the cap, experience is ignored entirely, so TotalExperience stops growing once Level
        // reaches MaxLevel.
        if (exp == 0UL || IsAtLevelCap)
        {
            levelsGained = 0;
            return this;
        }

        // The new level is always derived from the total, not from the stored Level, which keeps
        // the two in line with the curve.
        var newTotal = TotalExperience + exp;
        PilotLevelCurve.EvaluateProgression(
            newTotal,
            out var newLevel,
            out _,
            out _,
            out _);

        // This assumes the stored Level matches TotalExperience; a hand-built state with a higher
        // Level would give a negative count, and AddPoints would then award nothing.
        levelsGained = newLevel - Level;
        // For example, going from level 4 to level 6 awards 2 * 3 = 6 points.
        var statPointsToAward = levelsGained * PilotLevelCurve.StatPointsPerLevel;
        var updatedAttributes = Attributes.AddPoints(statPointsToAward);

        return new PilotProgressionState(newLevel, newTotal, updatedAttributes);
    }

    /// <summary>
    /// Attempts to allocate unallocated attribute points into the supplied attribute.
    /// </summary>
    public bool TryAllocate(PilotAttributeKind kind, int points, out PilotProgressionState updated)
    {
        // Level and experience stay untouched, and a rejected allocation returns the original
        // state unchanged.
        if (!Attributes.TryAllocate(kind, points, out var updatedAttributes))
        {
            updated = this;
            return false;
        }

        updated = this with { Attributes = updatedAttributes };
        return true;
    }

    /// <summary>
    /// Resets all attribute allocations back to baseline and refunds the spent points.
    /// </summary>
    public PilotProgressionState ResetAllocations()
    {
        return this with { Attributes = Attributes.ResetAllocations() };
    }
}
