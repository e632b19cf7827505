/*
 * Runs the on-foot stepper at a fixed rate from variable frame times and keeps the last two
 * snapshots for smoothed display. Each frame's time is added to an accumulator, which is spent in
 * whole fixed ticks. The leftover fraction becomes the interpolation alpha between Previous and
 * Current.
 */
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.OnFoot;

public sealed class OnFootTickRunner
{
    private readonly OnFootConfig _config;
    private readonly IGroundContactSensor _groundSensor;
    private readonly int _maxTicksPerFrame;
    private OnFootKinematics _previous;
    private OnFootKinematics _current;
    private double _accumulatorSeconds;

    public OnFootTickRunner(
        in OnFootKinematics initial,
        in OnFootConfig config,
        IGroundContactSensor groundSensor,
        int maxTicksPerFrame = 10)
    {
        ArgumentNullException.ThrowIfNull(groundSensor);
        ArgumentOutOfRangeException.ThrowIfLessThan(maxTicksPerFrame, 1);

        this._config = config;
        this._groundSensor = groundSensor;
        this._maxTicksPerFrame = maxTicksPerFrame;
        this._previous = initial;
        // Both snapshots start out equal, so interpolating before the first tick returns the
        // initial state.
        this._current = initial;
    }

    public OnFootKinematics Previous => this._previous;
    public OnFootKinematics Current => this._current;
    public double AccumulatorSeconds => this._accumulatorSeconds;
    public float InterpolationAlpha => (float)(this._accumulatorSeconds / OnFootTimingModel.FixedStepSeconds);

    public int AccumulateAndStep(double frameDeltaSeconds, in OnFootInput input)
    {
        // NaN, infinite or negative frame times are ignored, and no ticks run.
        if (!double.IsFinite(frameDeltaSeconds) || frameDeltaSeconds < 0.0)
        {
            return 0;
        }

        this._accumulatorSeconds += frameDeltaSeconds;
        var completedTicks = 0;
        var tickInput = input;
        while (this._accumulatorSeconds >= OnFootTimingModel.FixedStepSeconds &&
            completedTicks < this._maxTicksPerFrame)
        {
            this._previous = this._current;
            this._current = OnFootLocomotionStepper.Step(this._previous, tickInput, this._config, this._groundSensor);
            this._accumulatorSeconds -= OnFootTimingModel.FixedStepSeconds;
            // Only the first tick of a frame sees the jump press, so catch-up ticks do not refill
            // the jump buffer.
            tickInput = tickInput with { JumpPressed = false };
            completedTicks++;
        }

        if (completedTicks == this._maxTicksPerFrame)
        {
            // Preserve interpolation progress without permitting runaway catch-up.
            this._accumulatorSeconds = Math.Min(
                this._accumulatorSeconds,
                OnFootTimingModel.FixedStepSeconds);
        }

        return completedTicks;
    }

    public OnFootKinematics GetInterpolatedState() =>
        OnFootKinematics.Interpolate(this._previous, this._current, this.InterpolationAlpha);

    public void Reset(in OnFootKinematics state)
    {
        this._previous = state;
        this._current = state;
        this._accumulatorSeconds = 0.0;
    }
}
