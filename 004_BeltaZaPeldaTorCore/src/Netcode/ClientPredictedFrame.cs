using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.Framework.Netcode.Packets;

namespace BeltaZa.PeldaTor.Core.Netcode;

/// <summary>
/// Represents a single locally simulated client tick frame containing the predicted kinematic state,
/// the input command context, and the last server tick observed.
/// </summary>
public readonly record struct ClientPredictedFrame(
    uint ClientTick,
    uint AckedServerTick,
    FlightKinematics Kinematics,
    ClientInputCommandPacket Input);
