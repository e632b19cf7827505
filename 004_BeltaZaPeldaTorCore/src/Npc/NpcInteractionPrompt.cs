using System.Collections.Immutable;
using Math = System.Math;

using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Npc;

/// <summary>
/// Interaction prompt describing the broker a player can currently talk to, if any.
/// </summary>
/// <param name="HasTarget">Determines whether a nearby broker anchor is currently close enough for interaction.</param>
/// <param name="NpcId">Incoming broker identifier code.</param>
/// <param name="Name">Retrieved display label.</param>
/// <param name="Title">Function heading.</param>
/// <param name="Role">Categorized trade function.</param>
/// <param name="DistanceMeters">Distance to the broker in meters.</param>
/// <param name="PromptText">Tooltip hint string.</param>
public readonly record struct NpcInteractionPrompt(
    bool HasTarget,
    TraderId NpcId,
    string Name,
    string Title,
    NpcRole Role,
    float DistanceMeters,
    string PromptText)
{
    /// <summary>
    /// Represents a non-targeted default instance state.
    /// </summary>
    public static NpcInteractionPrompt None => new(false, default, string.Empty, string.Empty, NpcRole.GearMerchant, float.MaxValue, string.Empty);
}
