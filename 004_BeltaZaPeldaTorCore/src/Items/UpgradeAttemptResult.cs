/*
 * Immutable value that reports an upgrade attempt's outcome, resulting level, success chance and
 * protection-card use.
 */
namespace BeltaZa.PeldaTor.Core.Items;

public readonly record struct UpgradeAttemptResult(
    UpgradeOutcomeKind Outcome,
    int ResultingUpgradeLevel,
    float SuccessChancePercent,
    bool ProtectionCardConsumed);
