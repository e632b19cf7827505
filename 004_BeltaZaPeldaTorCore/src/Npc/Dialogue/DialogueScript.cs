using System;
using System.Collections.Immutable;

namespace BeltaZa.PeldaTor.Core.Npc.Dialogue;

/// <summary>
/// Represents a complete, authored branching dialogue tree, mapping node identifier graphs to immutable node states.
/// Completely prototype-agnostic.
/// </summary>
public sealed class DialogueScript
{
    /// <summary>Unique string identifier of the script.</summary>
    public string ScriptId { get; }

    /// <summary>Node identifier where the dialogue session should start.</summary>
    public int RootNodeId { get; }

    /// <summary>
    /// The array is kept in authored order; lookups scan it in that order.
    /// </summary>
    private readonly ImmutableArray<DialogueNode> _nodes;

    public DialogueScript(string scriptId, int rootNodeId, ImmutableArray<DialogueNode> nodes)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(scriptId);

        ScriptId = scriptId;
        RootNodeId = rootNodeId;
        _nodes = nodes;
    }

    /// <summary>
    /// Attempts to retrieve a specific dialogue node by its unique numeric identifier.
    /// </summary>
    public bool TryGetNode(int nodeId, out DialogueNode node)
    {
        // Linear scan, O(n) per lookup; with duplicate NodeIds the first match wins.
        for (int i = 0; i < _nodes.Length; i++)
        {
            if (_nodes[i].NodeId == nodeId)
            {
                node = _nodes[i];
                return true;
            }
        }

        // The out node is default when not found, so callers must check the return value before
        // using it.
        node = default;
        return false;
    }
}
