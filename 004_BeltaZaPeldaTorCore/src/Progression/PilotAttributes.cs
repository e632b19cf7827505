namespace BeltaZa.PeldaTor.Core.Progression;

/// <summary>
/// Represents the player-allocated attributes granted by pilot progression.
/// </summary>
public readonly record struct PilotAttributes(
    int Attack,
    int Defense,
    int Evasion,
    int Fuel,
    int Spirit,
    int Agility,
    int UnallocatedPoints)
{
    /// <summary>
    /// Baseline rating for all pilot attributes.
    /// </summary>
    public const int BaselineRating = 10;

    /// <summary>
    /// Creates the default attribute set for a new pilot.
    /// </summary>
    public static PilotAttributes Default => new(
        BaselineRating,
        BaselineRating,
        BaselineRating,
        BaselineRating,
        BaselineRating,
        BaselineRating,
        UnallocatedPoints: 0);

    /// <summary>
    /// Adds newly earned attribute points to the pool, leaving base ratings untouched.
    /// </summary>
    public PilotAttributes AddPoints(int points)
    {
        // Zero or negative grants return the same value, so a level-up that awards nothing leaves
        // the pool unchanged.
        return points <= 0
            ? this
            : this with { UnallocatedPoints = UnallocatedPoints + points };
    }

    /// <summary>
    /// Attempts to allocate the specified number of points into the requested attribute.
    /// </summary>
    public bool TryAllocate(PilotAttributeKind kind, int points, out PilotAttributes updated)
    {
        // Rejects non-positive amounts and any request larger than the pool, so UnallocatedPoints
        // never goes negative through this path.
        if (points <= 0 || UnallocatedPoints < points)
        {
            updated = this;
            return false;
        }

        // Every arm moves the same amount from the pool into one attribute, which keeps invested
        // plus unallocated points constant.
        updated = kind switch
        {
            PilotAttributeKind.Attack => this with
            {
                Attack = Attack + points,
                UnallocatedPoints = UnallocatedPoints - points
            },
            PilotAttributeKind.Defense => this with
            {
                Defense = Defense + points,
                UnallocatedPoints = UnallocatedPoints - points
            },
            PilotAttributeKind.Evasion => this with
            {
                Evasion = Evasion + points,
                UnallocatedPoints = UnallocatedPoints - points
            },
            PilotAttributeKind.Fuel => this with
            {
                Fuel = Fuel + points,
                UnallocatedPoints = UnallocatedPoints - points
            },
            PilotAttributeKind.Spirit => this with
            {
                Spirit = Spirit + points,
                UnallocatedPoints = UnallocatedPoints - points
            },
            PilotAttributeKind.Agility => this with
            {
                Agility = Agility + points,
                UnallocatedPoints = UnallocatedPoints - points
            },
            _ => this
        };

        // An unknown kind falls through to the unchanged value above, yet the call still reports
        // success.
        return true;
    }

    /// <summary>
    /// Retrieves the current rating for the requested attribute.
    /// </summary>
    public int GetRating(PilotAttributeKind kind)
    {
        // An unknown kind reports the baseline rating rather than throwing.
        return kind switch
        {
            PilotAttributeKind.Attack => Attack,
            PilotAttributeKind.Defense => Defense,
            PilotAttributeKind.Evasion => Evasion,
            PilotAttributeKind.Fuel => Fuel,
            PilotAttributeKind.Spirit => Spirit,
            PilotAttributeKind.Agility => Agility,
            _ => BaselineRating
        };
    }

    /// <summary>
    /// Computes how many attribute points have been invested across all attributes.
    /// </summary>
    public int ComputeInvestedPoints()
    {
        // Each term is the amount above baseline, so a fresh pilot yields 0; a rating below
        // baseline would reduce the total.
        return (Attack - BaselineRating) +
               (Defense - BaselineRating) +
               (Evasion - BaselineRating) +
               (Fuel - BaselineRating) +
               (Spirit - BaselineRating) +
               (Agility - BaselineRating);
    }

    /// <summary>
    /// Resets all attributes back to the baseline while refunding invested points.
    /// </summary>
    public PilotAttributes ResetAllocations()
    {
        // The refund is everything invested plus the points still in the pool, so reset never
        // loses points; for example 5 invested and 4 unspent come back as 9 unallocated.
        int refundedPoints = ComputeInvestedPoints() + UnallocatedPoints;
        return new PilotAttributes(
            BaselineRating,
            BaselineRating,
            BaselineRating,
            BaselineRating,
            BaselineRating,
            BaselineRating,
            refundedPoints);
    }
}
