using MemoryPack;
using static System.Runtime.CompilerServices.MethodImplOptions;
using static System.Runtime.CompilerServices.Unsafe;

namespace BeltaZa.Framework.Netcode.Packets;

/// <summary>
/// Lightweight time synchronisation packet emitted by the authoritative
/// simulation backend. Binds the simulation clock directly to wall-clock execution
/// time to compute network latency and estimate clock offsets for client
/// extrapolation and Dead-Reckoning synchronization.
/// </summary>
/// <param name="ServerTick">The server simulation tick index.</param>
/// <param name="TimestampUnixMs">The server system Unix timestamp in milliseconds.</param>
[MemoryPackable]
public readonly partial record struct ServerHeartbeatPacket(uint ServerTick, ulong TimestampUnixMs);
