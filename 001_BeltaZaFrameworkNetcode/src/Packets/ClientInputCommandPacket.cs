/*
 * Carries one client input frame to the server in MemoryPack form. Analog axes and the
 * FlightInputMask bits travel as plain fields, and three single-byte sub-tick values are rebuilt
 * as SubTickFraction objects when read.
 */
using System.Numerics;
using BeltaZa.Framework.Math;
using MemoryPack;

namespace BeltaZa.Framework.Netcode.Packets;

/// <summary>
/// Client-to-server input packet carrying continuous flight axes and discrete action bits.
/// </summary>
[MemoryPackable]
public readonly partial record struct ClientInputCommandPacket(
    uint ClientTick,
    uint LastAcknowledgedServerTick,
    Vector2 AimCursorNormalized,
    Vector2 SteeringRingOffset,
    float ThrottleAxis,
    float PitchOverrideAxis,
    float YawOverrideAxis,
    float RollOverrideAxis,
    FlightInputMask InputMask,
    uint SelectedTargetEntityId = 0,
    byte SubTickFireOffsetQuantized = 0,
    byte SubTickManeuverOffsetQuantized = 0,
    byte RenderedSubTickAlphaQuantized = 0)
{
    /// <summary>
    /// Marked ignored so only the byte field is serialized, and a new SubTickFraction is built from
    /// it on every access.
    /// </summary>
    [MemoryPackIgnore]
    public SubTickFraction FireSubTick => new SubTickFraction(SubTickFireOffsetQuantized);
    
    [MemoryPackIgnore]
    public SubTickFraction ManeuverSubTick => new SubTickFraction(SubTickManeuverOffsetQuantized);

    [MemoryPackIgnore]
    public SubTickFraction RenderedSubTick => new SubTickFraction(RenderedSubTickAlphaQuantized);

    /// <summary>
    /// Each flag property masks out one bit, so other bits set in InputMask never change its
    /// result; a mask holding only AirBrake makes just IsAirBrakeActive true.
    /// </summary>
    public bool IsAfterburnerActive => (InputMask & FlightInputMask.Afterburner) != 0;

    public bool IsAirBrakeActive => (InputMask & FlightInputMask.AirBrake) != 0;

    public bool IsPrimaryFireHeld => (InputMask & FlightInputMask.PrimaryFire) != 0;

    public bool IsSecondaryFireHeld => (InputMask & FlightInputMask.SecondaryFire) != 0;

    public bool IsFreeLookActive => (InputMask & FlightInputMask.FreeLook) != 0;
}
