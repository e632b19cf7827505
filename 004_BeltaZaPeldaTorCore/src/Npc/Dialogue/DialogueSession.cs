using System;

namespace BeltaZa.PeldaTor.Core.Npc.Dialogue;

/// <summary>
/// Manages the state and traversal graph of an individual pilot-NPC dialogue interaction.
/// Completely prototype-agnostic.
/// </summary>
public sealed class DialogueSession
{
    private DialogueScript? _activeScript;
    private DialogueNode _currentNode;
    private bool _isOpen;

    /// <summary>True if the interaction session is currently active.</summary>
    public bool IsOpen => _isOpen;

    /// <summary>The currently active dialogue script graph, or null if closed.</summary>
    public DialogueScript? ActiveScript => _activeScript;

    /// <summary>The currently visible dialogue node state.</summary>
    public DialogueNode CurrentNode => _currentNode;

    /// <summary>
    /// Starts a new dialogue session beginning at the root node of the given script.
    /// </summary>
    public bool StartSession(DialogueScript script)
    {
        ArgumentNullException.ThrowIfNull(script);

        // A script whose root id has no node cannot start, and the previous session state stays
        // untouched.
        if (!script.TryGetNode(script.RootNodeId, out var rootNode))
        {
            return false;
        }

        _activeScript = script;
        _currentNode = rootNode;
        _isOpen = true;

        return true;
    }

    /// <summary>
    /// Selects a response option from the current node, transitioning to the next node.
    /// </summary>
    /// <param name="optionIndex">Index of the selected option in the current node options array.</param>
    /// <param name="triggeredAction">Output structural action associated with the selected option.</param>
    /// <returns>True if the selection was successful; false if the session is closed or index is out of bounds.</returns>
    public bool SelectOption(int optionIndex, out DialogueActionKind triggeredAction)
    {
        triggeredAction = DialogueActionKind.None;

        if (!_isOpen || _activeScript == null)
        {
            return false;
        }

        // Prerequisites are not checked here; any index within range is accepted.
        if (optionIndex < 0 || optionIndex >= _currentNode.Options.Length)
        {
            return false;
        }

        var selectedOption = _currentNode.Options[optionIndex];
        triggeredAction = selectedOption.Action;

        // Handle early termination triggers (Close Dialogue or Terminal NodeId)
        if (selectedOption.NextNodeId < 0 || triggeredAction == DialogueActionKind.CloseDialogue)
        {
            // A negative NextNodeId or a CloseDialogue action ends the session; the action is
            // still reported to the caller.
            Close();
            return true;
        }

        // Find next targeted dialogue node
        if (_activeScript.TryGetNode(selectedOption.NextNodeId, out var nextNode))
        {
            _currentNode = nextNode;
            return true;
        }

        // Fallback: If graph link is broken, safely close session to guard against NullReferenceExceptions
        Close();
        // A missing target node closes the session yet still reports success, unlike
        // DialogueSessionFsm, which returns false.
        return true;
    }

    /// <summary>
    /// Safely terminates the current dialogue session.
    /// </summary>
    public void Close()
    {
        // Clearing all three fields makes a closed session indistinguishable from a never-started
        // one.
        _isOpen = false;
        _activeScript = null;
        _currentNode = default;
    }
}
