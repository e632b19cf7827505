namespace BeltaZa.PeldaTor.Core.Formations
{
    /// <summary>
    /// Structured execution output yielded by the kinematic detection engine.
    /// </summary>
    /// <param name="Kind">The standardized tactical mesh pattern referenced.</param>
    /// <param name="CoherenceRatio">Weighted position accuracy index scaling 0.0 to 1.0.</param>
    /// <param name="MatchedWingmenCount">Absolute count of structural vectors locking tolerance margins.</param>
    /// <param name="Buffs">Resolved tactical physical multiplier modifiers set.</param>
    /// <param name="IsFormationActive">Whether structural consistency meets active baseline limits.</param>
    public readonly record struct FormationEvaluationResult(
        FormationKind Kind,
        float CoherenceRatio,
        int MatchedWingmenCount,
        FormationBuffModifiers Buffs,
        bool IsFormationActive
    )
    {
        /// <summary>Default read-only state representing missing or dissipated squadron architecture.</summary>
        public static FormationEvaluationResult Inactive => new(
            Kind: FormationKind.None,
            CoherenceRatio: 0.0f,
            MatchedWingmenCount: 0,
            Buffs: FormationBuffModifiers.Neutral,
            IsFormationActive: false);
    }
}
