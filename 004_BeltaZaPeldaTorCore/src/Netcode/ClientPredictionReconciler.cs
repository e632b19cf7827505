/*
 * Keeps a client's predicted flight state and rolls it back and replays it when an authoritative
 * server snapshot disagrees. StepLocal advances the state with the stepper, stores the input under
 * its own tick and the resulting frame under the next tick, and moves the client tick forward.
 * ReconcileServerSnapshot looks up the frame stored at the snapshot's server tick and compares
 * position and orientation. If either error is too large, it restarts from the snapshot and
 * replays the stored inputs up to the current client tick, rewriting frames as it goes. Both ring
 * buffers, the current state and the two tick counters are shared by every public method.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Simulation;
using BeltaZa.Framework.Netcode;
using BeltaZa.Framework.Netcode.Packets;

namespace BeltaZa.PeldaTor.Core.Netcode;

/// <summary>
/// Manages deterministic client-side prediction, local input history keeping, and
/// authoritative server reconciliation via rollback and replay mechanics.
/// </summary>
public sealed class ClientPredictionReconciler
{
    /// <summary>
    /// Fixed step of 1/60 s used by StepLocal and Reconcile; ReconcileServerSnapshot uses whatever
    /// delta its caller passes instead.
    /// </summary>
    private const float FixedDeltaTime = 1.0f / 60.0f;

    /// <summary>
    /// Inputs keyed by the tick at which they were applied; replay falls back to this when no frame
    /// exists for the following tick.
    /// </summary>
    private readonly TickRingBuffer<FlightInput> _inputHistory;
    /// <summary>
    /// Frames keyed by the tick after their input, so frame N+1 holds the state produced by input
    /// N.
    /// </summary>
    private readonly TickRingBuffer<ClientPredictedFrame> _predictedFrames;
    /// <summary>
    /// Null only when built through the stepper-less constructor; StepLocal and Reconcile then
    /// throw.
    /// </summary>
    private readonly IFlightKinematicsStepper? _stepper;
    /// <summary>
    /// Only Reconcile reads this; ReconcileServerSnapshot takes its position threshold as an
    /// argument, while the orientation tolerance applies on both paths.
    /// </summary>
    private readonly float _positionToleranceMeters;
    private readonly float _orientationToleranceRad;

    private FlightKinematics _currentPredictedState;
    private uint _clientTick;
    private uint _lastAcknowledgedServerTick;

    public ClientPredictionReconciler(
        IFlightKinematicsStepper stepper,
        in FlightKinematics initialState,
        int bufferCapacity = 128,
        float positionToleranceMeters = 0.05f,
        float orientationToleranceRad = 0.02f)
        : this(bufferCapacity, positionToleranceMeters, orientationToleranceRad)
    {
        // The chained constructor has already run by here, so the buffers exist and the capacity
        // has been validated.
        ArgumentNullException.ThrowIfNull(stepper);
        _stepper = stepper;
        _currentPredictedState = initialState;
        _clientTick = initialState.Tick;
        _lastAcknowledgedServerTick = initialState.Tick;

        // Seed the frame matching the initial state
        var seedInput = FlightInput.Neutral(_clientTick);
        var seedPacket = seedInput.ToCommandPacket(_lastAcknowledgedServerTick);
        var seedFrame = new ClientPredictedFrame(_clientTick, _lastAcknowledgedServerTick, _currentPredictedState, seedPacket);
        // The seed frame is stored under the initial tick itself, with a neutral input, so a first
        // snapshot at that tick finds a frame to compare against.
        _predictedFrames.Write(_clientTick, in seedFrame);
    }

    public ClientPredictionReconciler(
        int bufferCapacity = 128,
        float positionToleranceMeters = 0.05f,
        float orientationToleranceRad = 0.02f)
    {
        // A capacity of zero or less throws before any buffer is created.
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(bufferCapacity, 0);

        _positionToleranceMeters = positionToleranceMeters;
        _orientationToleranceRad = orientationToleranceRad;
        _currentPredictedState = default;
        _clientTick = 0;
        _lastAcknowledgedServerTick = 0;

        _inputHistory = new TickRingBuffer<FlightInput>(bufferCapacity);
        _predictedFrames = new TickRingBuffer<ClientPredictedFrame>(bufferCapacity);
    }

    /// <summary>The current predicted kinematics state on the client.</summary>
    public FlightKinematics CurrentPredictedState => _currentPredictedState;

    /// <summary>Current simulated client tick.</summary>
    public uint ClientTick => _clientTick;

    /// <summary>Last authoritative server tick acknowledged.</summary>
    public uint LastAcknowledgedServerTick => _lastAcknowledgedServerTick;

    /// <summary>
    /// Records a predicted tick using a pre-advanced state, command input, and ackedServerTick.
    /// </summary>
    public void RecordPredictedTick(uint clientTick, uint ackedServerTick, in FlightKinematics kinematics, in ClientInputCommandPacket input)
    {
        var frame = new ClientPredictedFrame(clientTick, ackedServerTick, kinematics, input);
        // Unlike StepLocal, the frame goes under the given clientTick unchanged, and the input
        // under the packet's own ClientTick.
        _predictedFrames.Write(clientTick, in frame);

        var cachedInput = input.ToFlightInput();
        _inputHistory.Write(input.ClientTick, in cachedInput);

        // The state is overwritten unconditionally, but Math.Max below keeps both tick counters
        // from moving backwards on out-of-order calls.
        _currentPredictedState = kinematics;
        _clientTick = Math.Max(_clientTick, clientTick);
        _lastAcknowledgedServerTick = Math.Max(_lastAcknowledgedServerTick, ackedServerTick);
    }

    /// <summary>
    /// Advances locally using its configured internal stepper, automatically buffering both the local input
    /// and the predicted frame in one convenient call.
    /// </summary>
    public FlightKinematics StepLocal(in FlightInput input)
    {
        if (_stepper == null)
        {
            throw new InvalidOperationException("Stepper must be provided to use StepLocal.");
        }

        // The input is buffered before stepping, so it is available for replay even though the
        // frame goes under the next tick.
        _inputHistory.Write(input.Tick, in input);
        _currentPredictedState = _stepper.AdvanceKinematics(in _currentPredictedState, in input, FixedDeltaTime);
        // For an input at tick 10, the frame is written under 11 and the client tick becomes 11.
        _clientTick = input.Tick + 1;

        var packet = input.ToCommandPacket(_lastAcknowledgedServerTick);
        var frame = new ClientPredictedFrame(_clientTick, _lastAcknowledgedServerTick, _currentPredictedState, packet);
        _predictedFrames.Write(_clientTick, in frame);

        return _currentPredictedState;
    }

    /// <summary>
    /// Reconciles a received authoritative server snapshot.
    /// If a spatial threshold error is breached, it performs a rollback and resimulates predicted frames.
    /// </summary>
    public ReconciliationResult ReconcileServerSnapshot(
        in EntityKinematicsSnapshot serverSnapshot,
        IFlightKinematicsStepper stepper,
        float fixedDeltaTime,
        float positionErrorThresholdMeters = 0.05f)
    {
        ArgumentNullException.ThrowIfNull(stepper);

        var serverTick = serverSnapshot.ServerTick;

        // Ignore reordered or stale server snapshots
        if (serverTick <= _lastAcknowledgedServerTick && _lastAcknowledgedServerTick != 0)
        {
            return new ReconciliationResult(
                DesyncDetected: false,
                PositionDivergenceMeters: 0f,
                FramesReplayed: 0,
                ReconciledKinematics: _currentPredictedState,
                RollbackTick: serverTick,
                OrientationDiscrepancy: 0f);
        }

        // Without a frame at that tick there is nothing to compare, so the client snaps to the
        // server state with zero divergence and no replay; the client tick is left as it was.
        if (!_predictedFrames.TryRead(serverTick, out var predictedFrame))
        {
            _currentPredictedState = serverSnapshot.ToFlightKinematics();
            _lastAcknowledgedServerTick = serverTick;
            return new ReconciliationResult(
                DesyncDetected: true,
                PositionDivergenceMeters: 0f,
                FramesReplayed: 0,
                ReconciledKinematics: _currentPredictedState,
                RollbackTick: serverTick,
                OrientationDiscrepancy: 0f);
        }

        float posError = Vector3.Distance(predictedFrame.Kinematics.Position, serverSnapshot.Position);
        float orientError = CalculateAngularDifference(predictedFrame.Kinematics.Orientation, serverSnapshot.Orientation);

        // With a 0.05 m threshold, a 0.08 m position error breaches even when the orientation
        // matches.
        bool breached = posError > positionErrorThresholdMeters || orientError > _orientationToleranceRad;
        if (breached)
        {
            int replayCount = ExecuteRollbackAndReplayWithStepper(serverTick, in serverSnapshot, stepper, fixedDeltaTime);
            _lastAcknowledgedServerTick = serverTick;

            return new ReconciliationResult(
                DesyncDetected: true,
                PositionDivergenceMeters: posError,
                FramesReplayed: replayCount,
                ReconciledKinematics: _currentPredictedState,
                RollbackTick: serverTick,
                OrientationDiscrepancy: orientError);
        }

        // Within tolerance the predicted state is kept as is; only the acknowledged tick advances.
        _lastAcknowledgedServerTick = serverTick;

        return new ReconciliationResult(
            DesyncDetected: false,
            PositionDivergenceMeters: posError,
            FramesReplayed: 0,
            ReconciledKinematics: _currentPredictedState,
            RollbackTick: serverTick,
            OrientationDiscrepancy: orientError);
    }

    /// <summary>
    /// Wrapper method that reconciles using the configured internal stepper.
    /// </summary>
    public ReconciliationResult Reconcile(in EntityKinematicsSnapshot serverSnapshot)
    {
        if (_stepper == null)
        {
            throw new InvalidOperationException("Stepper was not configured in constructor.");
        }

        return ReconcileServerSnapshot(in serverSnapshot, _stepper, FixedDeltaTime, _positionToleranceMeters);
    }

    private int ExecuteRollbackAndReplayWithStepper(
        uint fromServerTick,
        in EntityKinematicsSnapshot serverSnapshot,
        IFlightKinematicsStepper stepper,
        float fixedDeltaTime)
    {
        // Replay starts from the server's state, not the mispredicted frame, and the stepper is
        // reset so no internal stepper state carries over.
        var state = serverSnapshot.ToFlightKinematics();
        stepper.ResetState();
        int replayCount = 0;

        // With server tick 20 and client tick 25, inputs 20 to 24 are replayed and frames 21 to 25
        // are rewritten, for at most 5 replays.
        for (uint tick = fromServerTick; tick < _clientTick; tick++)
        {
            FlightInput input;
            ClientInputCommandPacket packet;

            // Frame N + 1 holds the input applied at tick N (a frame is stored under the tick after
            // its input, as in StepLocal), so it is preferred over the input history.
            if (_predictedFrames.TryRead(tick + 1, out var frame))
            {
                input = frame.Input.ToFlightInput();
                packet = frame.Input;
            }
            else if (_inputHistory.TryRead(tick, out var historicalInput))
            {
                input = historicalInput;
                // A packet rebuilt from history is stamped with the rollback tick as its
                // acknowledged server tick.
                packet = historicalInput.ToCommandPacket(fromServerTick);
            }
            else
            {
                // If both sources are missing, the tick is skipped: the state is not advanced for
                // it and the replay count does not grow.
                continue;
            }

            state = stepper.AdvanceKinematics(in state, in input, fixedDeltaTime);
            uint resimulatedTick = tick + 1;
            var newFrame = new ClientPredictedFrame(resimulatedTick, fromServerTick, state, packet);
            _predictedFrames.Write(resimulatedTick, in newFrame);

            replayCount++;
        }

        _currentPredictedState = state;
        return replayCount;
    }

    private static float CalculateAngularDifference(Quaternion q1, Quaternion q2)
    {
        // The absolute value treats q and -q, which describe the same rotation, as identical;
        // 2·acos(|dot|) then gives the rotation angle in radians, 0 for a dot of 1 and π for a dot
        // of 0.
        float dot = MathF.Abs(Quaternion.Dot(q1, q2));
        // The clamp keeps acos from returning NaN when rounding pushes the dot slightly above 1.
        float clamped = Math.Clamp(dot, -1.0f, 1.0f);
        return 2.0f * MathF.Acos(clamped);
    }
}
