using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Npc;

/// <summary>
/// Static NPC broker data used for world NPCs and trader ownership.
/// </summary>
public readonly record struct NpcBrokerDefinition(
    TraderId NpcId,
    string Name,
    string Title,
    NpcRole Role,
    Vector3 Position,
    float InteractionRadiusMeters = 3.5f,
    string Greeting = "",
    string DialogueScriptId = "",
    string InteractionPromptText = "")
{
    /// <summary>
    /// Final presentation prompt used by client world-prompt UI. Override when
    /// a specific NPC needs contextual verbs (for example, "Accept Contract")
    /// instead of the generic role-based prompt.
    /// </summary>
    public string EffectivePromptText => !string.IsNullOrEmpty(this.InteractionPromptText)
        ? this.InteractionPromptText
        : $"[E] Talk to {this.Name} ({this.Role})";
}
