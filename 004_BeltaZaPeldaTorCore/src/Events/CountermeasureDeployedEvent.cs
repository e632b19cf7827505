using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Events;

/// <summary>
/// Side-band simulation event announcing the deployment of a target decoy or countermeasure cluster.
/// </summary>
/// <param name="Tick">Authoritative simulation tick at which the deployment occurred.</param>
/// <param name="EntityId">Deploying entity ID.</param>
/// <param name="Position">World-space position at deployment.</param>
public readonly record struct CountermeasureDeployedEvent(
    ulong Tick,
    uint EntityId,
    Vector3 Position);
