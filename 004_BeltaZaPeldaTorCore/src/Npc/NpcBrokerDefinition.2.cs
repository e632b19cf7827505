using System.Collections.Immutable;
using Math = System.Math;

using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Npc;

/// <summary>
/// Outlines server-authoritative merchant, quartermaster, and agent anchors populated within inn and station hub scenes.
/// </summary>
/// <param name="TraderId">Unique merchant identifier code.</param>
/// <param name="Name">Display name of the broker.</param>
/// <param name="Title">Job title or designation.</param>
/// <param name="Role">General categorization of broker service type.</param>
/// <param name="Position">Standing location coordinates within the sector block.</param>
/// <param name="InteractionRadiusMeters">Maximum proximity range to trigger player dialogues.</param>
/// <param name="DialogueLine">Personality text preview banner.</param>
/// <param name="DialogueScriptId">Branching backend script core identifier.</param>
/// <param name="InteractionPromptText">Contextual keyboard tooltip.</param>
public readonly record struct NpcBrokerDefinition(
    TraderId TraderId,
    string Name,
    string Title,
    NpcRole Role,
    Vector3 Position,
    float InteractionRadiusMeters,
    string DialogueLine,
    string DialogueScriptId,
    string InteractionPromptText);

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
