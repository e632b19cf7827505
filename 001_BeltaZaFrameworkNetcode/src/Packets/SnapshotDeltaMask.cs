/*
 * Bit flags naming which snapshot fields a delta carries: nine single bits, plus aliases that
 * combine them.
 */
using System.Numerics;
using MemoryPack;

namespace BeltaZa.Framework.Netcode.Packets;

[Flags]
public enum SnapshotDeltaMask
{
    None = 0,
    Position = 1 << 0,
    Orientation = 1 << 1,
    LinearVelocity = 1 << 2,
    AngularVelocity = 1 << 3,
    Speed = 1 << 4,
    SpecificEnergy = 1 << 5,
    Shield = 1 << 6,
    Hull = 1 << 7,
    Tactical = 1 << 8,

    // Alias groupings
    Velocity = LinearVelocity | AngularVelocity,
    Vitals = Shield | Hull,
    /// <summary>
    /// Equals 0x1FF, the low nine bits; a new field bit must also be added here.
    /// </summary>
    All = Position | Orientation | LinearVelocity | AngularVelocity |
          Speed | SpecificEnergy | Shield | Hull | Tactical,
}
