using System.Numerics;
using BeltaZa.Framework.Netcode.Packets;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Netcode;
using BeltaZa.PeldaTor.Core.Simulation;

namespace PeldaTor.Tests.Core;

public class PredictionReconcilerTests
{
    /// <summary>Moves the craft along X by the throttle each step, so every replayed input shows in the result.</summary>
    private sealed class ThrottleStepper : IFlightKinematicsStepper
    {
        public int Resets;

        public FlightKinematics AdvanceKinematics(in FlightKinematics state, in FlightInput input, float dt) =>
            state with { Tick = input.Tick + 1, Position = state.Position + new Vector3(input.ThrottleAxis, 0, 0) };

        public void ResetState() => Resets++;
    }

    private static EntityKinematicsSnapshot Server(uint tick, float x, Quaternion? orientation = null) =>
        new(1, tick, new Vector3(x, 0, 0), orientation ?? Quaternion.Identity, Vector3.Zero, Vector3.Zero, 0f, 100f, 100f, 100f, 100f, 100f, false, false, 0, 1);

    private static (ClientPredictionReconciler, ThrottleStepper) Predict()
    {
        var stepper = new ThrottleStepper();
        var start = FlightKinematics.CreateInitial(Vector3.Zero, Quaternion.Identity) with { Tick = 10 };
        var reconciler = new ClientPredictionReconciler(stepper, in start);
        for (uint tick = 10; tick < 13; tick++)
        {
            reconciler.StepLocal(FlightInput.Neutral(tick) with { ThrottleAxis = tick - 9 });
        }
        return (reconciler, stepper);
    }

    [Fact]
    public void Matching_snapshot_is_accepted_and_a_divergent_one_replays_the_later_inputs()
    {
        var (reconciler, stepper) = Predict();
        // Throttles 1, 2, 3 from x = 0 give 1, 3, 6 at ticks 11, 12, 13.
        Assert.Equal((13u, 6f), (reconciler.ClientTick, reconciler.CurrentPredictedState.Position.X));
        var agreed = reconciler.Reconcile(Server(11, 1.01f));
        Assert.Equal((false, 0, 11u), (agreed.DesyncDetected, agreed.FramesReplayed, reconciler.LastAcknowledgedServerTick));

        // The server put the craft at 5 for tick 12: replaying the throttle 3 of tick 12 gives 8.
        var corrected = reconciler.Reconcile(Server(12, 5f));
        Assert.Equal((true, 1, 8f, 1), (corrected.DesyncDetected, corrected.FramesReplayed, corrected.ReconciledKinematics.Position.X, stepper.Resets));
        Assert.Equal(2f, corrected.PositionDivergenceMeters, 4);
    }

    [Fact]
    public void Replay_covers_every_tick_after_the_snapshot_and_stale_or_unknown_ticks_are_handled()
    {
        var (reconciler, _) = Predict();
        // From 5 at tick 11, the throttles 2 and 3 of ticks 11 and 12 follow.
        var corrected = reconciler.Reconcile(Server(11, 5f));
        Assert.Equal((2, 10f), (corrected.FramesReplayed, reconciler.CurrentPredictedState.Position.X));

        var stale = reconciler.Reconcile(Server(11, 50f));
        Assert.Equal((false, 10f), (stale.DesyncDetected, stale.ReconciledKinematics.Position.X));

        // A quarter turn is beyond the orientation tolerance even at the predicted position.
        var (turned, _) = Predict();
        Assert.True(turned.Reconcile(Server(12, 3f, Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathF.PI / 2))).DesyncDetected);

        // No prediction for that tick: the server state is taken as it is.
        var (ahead, _) = Predict();
        var snapped = ahead.Reconcile(Server(40, 99f));
        Assert.Equal((true, 0, 99f), (snapped.DesyncDetected, snapped.FramesReplayed, ahead.CurrentPredictedState.Position.X));
    }
}
