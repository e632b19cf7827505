using BeltaZa.Framework.Math;
using BeltaZa.Framework.Netcode;
using BeltaZa.PeldaTor.Core.Control;
using System.Runtime.CompilerServices;
using System.Threading.Channels;

namespace BeltaZa.PeldaTor.Core.Npc;

/// <summary>
/// Deterministic station-proximity broker for authoritative NPC interactions and dialogues.
/// Evaluates grounded player avatar distances and facing vectors against NPC vendor stalls.
/// </summary>
public static class NpcProximityBroker
{
    /// <summary>
    /// Negative, so an NPC slightly behind the avatar's facing still passes the dot-product check.
    /// </summary>
    private const float MinForwardDotThreshold = -0.2f;
}
