/*
 * Drives a kinematics stepper at a fixed 60 Hz. Frame time accumulates and is spent in whole
 * ticks, and the previous and current states are kept so GetInterpolatedState can blend them by
 * the leftover fraction. Construction and Reset both reset the stepper's own state.
 */
using System;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Simulation;

public sealed class FixedTickRunner
{
	public const int TickRateHz = 60;
	public const float FixedDeltaTimeSeconds = 1f / TickRateHz;
	public const double FixedDeltaTimeSecondsDouble = 1.0 / TickRateHz;
	public const int DefaultMaxTicksPerFrame = 10;

	private readonly IFlightKinematicsStepper _stepper;
	private readonly int _maxTicksPerFrame;

	private FlightKinematics _previousState;
	private FlightKinematics _currentState;
	private double _accumulatorSeconds;

	public FixedTickRunner(IFlightKinematicsStepper stepper,
						   FlightKinematics initialState,
						   int maxTicksPerFrame = DefaultMaxTicksPerFrame)
	{
		ArgumentNullException.ThrowIfNull(stepper);
		// With a cap of zero, AccumulateAndStep would discard time without ever stepping.
		ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(maxTicksPerFrame, 0);

		_stepper = stepper;
		_stepper.ResetState();
		_maxTicksPerFrame = maxTicksPerFrame;
		_previousState = initialState;
		_currentState = initialState;
		_accumulatorSeconds = 0d;
	}

	public uint CurrentTick => _currentState.Tick;

	public FlightKinematics PreviousState => _previousState;

	public FlightKinematics CurrentState => _currentState;

	public double AccumulatorSeconds => _accumulatorSeconds;

	/// <summary>
	/// Leftover time is expressed as a fraction of a tick: 0.008 s left gives 0.48.
	/// </summary>
	public float InterpolationAlpha => (float)Math.Clamp(_accumulatorSeconds / FixedDeltaTimeSecondsDouble, 0d, 1d);

	public FlightKinematics StepSingleTick(in FlightInput input)
	{
		// Manual stepping leaves the accumulator alone.
		_previousState = _currentState;
		_currentState = _stepper.AdvanceKinematics(in _currentState, in input, FixedDeltaTimeSeconds);
		return _currentState;
	}

	public FlightKinematics StepTicks(int tickCount, in FlightInput input)
	{
		ArgumentOutOfRangeException.ThrowIfNegative(tickCount);

		for (int index = 0; index < tickCount; index++)
		{
			_ = StepSingleTick(in input);
		}

		return _currentState;
	}

	public int AccumulateAndStep(double frameDeltaSeconds, in FlightInput input)
	{
		ArgumentOutOfRangeException.ThrowIfNegative(frameDeltaSeconds);

		_accumulatorSeconds += frameDeltaSeconds;
		int stepsExecuted = 0;

		while (_accumulatorSeconds >= FixedDeltaTimeSecondsDouble
			   && stepsExecuted < _maxTicksPerFrame)
		{
			_ = StepSingleTick(in input);
			_accumulatorSeconds -= FixedDeltaTimeSecondsDouble;
			stepsExecuted++;
		}

		// When the cap is reached with a full tick still owed, the backlog is dropped: a 0.25 s
		// frame runs 10 ticks, leaves about 0.083 s, and resets to zero.
		if (stepsExecuted == _maxTicksPerFrame
			&& _accumulatorSeconds >= FixedDeltaTimeSecondsDouble)
		{
			_accumulatorSeconds = 0d;
		}

		return stepsExecuted;
	}

	public FlightKinematics GetInterpolatedState()
		=> FlightKinematics.Interpolate(in _previousState, in _currentState, InterpolationAlpha);

	/// <summary>
	/// PreviousState and the stepper are left untouched, so interpolation blends from the old
	/// previous state to this one.
	/// </summary>
	public void OverrideCurrentState(in FlightKinematics state) => _currentState = state;

	public void Reset(in FlightKinematics state)
	{
		_stepper.ResetState();
		_previousState = state;
		_currentState = state;
		_accumulatorSeconds = 0d;
	}
}
