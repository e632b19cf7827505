using BeltaZa.PeldaTor.Core.Simulation;

namespace BeltaZa.PeldaTor.Core.OnFoot;

/// <summary>
/// On-foot movement steps at the same fixed rate as flight, so both share one tick clock.
/// </summary>
public static class OnFootTimingModel
{
    public const double FixedStepSeconds = FixedTickRunner.FixedDeltaTimeSecondsDouble;
}
