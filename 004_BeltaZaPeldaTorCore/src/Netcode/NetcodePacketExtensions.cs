/*
 * Converts between wire packet types and the flight simulation types. Outgoing input is built from
 * a FlightInput plus the last server tick the client acknowledged and an optional target ID;
 * incoming input packets become FlightInput, and server kinematics snapshots become
 * FlightKinematics. Each method takes its source by in reference and is marked for aggressive
 * inlining.
 */
using System.Runtime.CompilerServices;
using BeltaZa.Framework.Netcode.Packets;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Netcode;

public static class NetcodePacketExtensions
{
    /// <summary>
    /// Copies fields one-for-one; the packet's acknowledged server tick and selected target have no
    /// place in FlightInput and are dropped.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static FlightInput ToFlightInput(this in ClientInputCommandPacket packet) =>
        new FlightInput(
            packet.ClientTick,
            packet.AimCursorNormalized,
            packet.SteeringRingOffset,
            packet.ThrottleAxis,
            packet.PitchOverrideAxis,
            packet.YawOverrideAxis,
            packet.RollOverrideAxis,
            packet.IsAfterburnerActive,
            packet.IsAirBrakeActive,
            packet.IsPrimaryFireHeld,
            packet.IsSecondaryFireHeld,
            packet.IsFreeLookActive,
            packet.SubTickFireOffsetQuantized,
            packet.SubTickManeuverOffsetQuantized,
            packet.RenderedSubTickAlphaQuantized);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ClientInputCommandPacket ToCommandPacket(
        this in FlightInput input,
        uint lastAcknowledgedServerTick,
        uint selectedTargetEntityId = 0)
    {
        // Starts with no flags and ORs in one bit per active button, so afterburner plus primary
        // fire yields Afterburner | PrimaryFire with every other bit clear.
        FlightInputMask buttonsMask = 0;
        if (input.IsAfterburnerActive) buttonsMask |= FlightInputMask.Afterburner;
        if (input.IsAirBrakeActive) buttonsMask |= FlightInputMask.AirBrake;
        if (input.IsPrimaryFireHeld) buttonsMask |= FlightInputMask.PrimaryFire;
        if (input.IsSecondaryFireHeld) buttonsMask |= FlightInputMask.SecondaryFire;
        if (input.IsFreeLookActive) buttonsMask |= FlightInputMask.FreeLook;

        // Arguments are positional, so their order must match the packet constructor: client tick
        // first, then the acknowledged server tick, then axes, mask and target.
        return new ClientInputCommandPacket(
            input.Tick,
            lastAcknowledgedServerTick,
            input.AimCursorNormalized,
            input.SteeringRingOffset,
            input.ThrottleAxis,
            input.PitchOverrideAxis,
            input.YawOverrideAxis,
            input.RollOverrideAxis,
            buttonsMask,
            selectedTargetEntityId,
            input.SubTickFireOffsetQuantized,
            input.SubTickManeuverOffsetQuantized,
            input.RenderedSubTickAlphaQuantized);
    }

    /// <summary>
    /// Carries over only these six snapshot fields, with the server tick becoming the kinematics
    /// tick.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static FlightKinematics ToFlightKinematics(this in EntityKinematicsSnapshot snapshot) =>
        new FlightKinematics(
            snapshot.ServerTick,
            snapshot.Position,
            snapshot.Orientation,
            snapshot.LinearVelocity,
            snapshot.AngularVelocity,
            snapshot.SpecificEnergy);
}
