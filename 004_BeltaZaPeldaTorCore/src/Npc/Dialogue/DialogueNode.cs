using System.Collections.Immutable;

namespace BeltaZa.PeldaTor.Core.Npc.Dialogue;

/// <summary>
/// A singular scene frame containing speaker prose bound to selectable player responses.
/// </summary>
public readonly record struct DialogueNode(
    int NodeId,
    string SpeakerText,
    ImmutableArray<DialogueOption> Options);
