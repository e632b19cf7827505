/*
 * Bit flags for flight inputs that can be held together.
 */
using MemoryPack;

namespace BeltaZa.Framework.Netcode.Packets;

[Flags]
public enum FlightInputMask
{
    None = 0,
    Afterburner = 1 << 0,
    AirBrake = 1 << 1,
    PrimaryFire = 1 << 2,
    SecondaryFire = 1 << 3,
    FreeLook = 1 << 4,
}
