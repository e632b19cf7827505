using System;

namespace BeltaZa.PeldaTor.Core.Npc.Dialogue;

/// <summary>
/// Represents a structural reaction option offered by an NPC inside a branching dialogue node.
/// Value-typed, allocation-free, and completely prototype-agnostic.
/// </summary>
public readonly record struct DialogueOption(
    string Text,
    int NextNodeId,
    DialogueActionKind Action = DialogueActionKind.None,
    DialoguePrerequisite Prerequisite = default);
