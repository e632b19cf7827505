namespace BeltaZa.Framework.Netcode.Reconciliation;

// Stores a local player's predicted state at a given network tick, along with the
// server tick that was acknowledged at the time the frame was computed.
public readonly record struct ClientPredictedFrame<TKinematics, TInput>(
    uint ClientTick,
    uint AckedServerTick,
    TKinematics Kinematics,
    TInput Input)
    where TKinematics : struct
    where TInput : struct;
