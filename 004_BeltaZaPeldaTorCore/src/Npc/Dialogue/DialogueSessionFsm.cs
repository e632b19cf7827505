using System;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Npc.Dialogue;

/// <summary>
/// Dialogue interaction session conductor that traverses branching trees, evaluates pilot gating prerequisites,
/// and safely dispatches session lifecycle transitions. 100% prototype-agnostic.
/// </summary>
public sealed class DialogueSessionFsm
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
    /// Evaluates whether the pilot possesses the requisite standing to select a given dialogue option.
    /// </summary>
    public bool IsOptionAvailable(int optionIndex, in PilotProgressionState progression, ZoneFaction pilotFaction, long pilotCredits)
    {
        // Unlike SelectOption in DialogueSession, an unavailable or out-of-range option is
        // reported the same way as a failed prerequisite.
        if (!_isOpen || optionIndex < 0 || optionIndex >= _currentNode.Options.Length)
        {
            return false;
        }

        return _currentNode.Options[optionIndex].Prerequisite.IsSatisfied(in progression, pilotFaction, pilotCredits);
    }

    /// <summary>
    /// Validates prerequisites and, if all prerequisites are satisfied, selects a response option from the current node,
    /// transitioning to the next node.
    /// </summary>
    /// <param name="optionIndex">Index of the selected option in the current node options array.</param>
    /// <param name="progression">Zero-allocation pilot progression snapshot.</param>
    /// <param name="pilotFaction">Faction of the pilot attempting selection.</param>
    /// <param name="pilotCredits">Credit balance of the pilot.</param>
    /// <param name="triggeredAction">Output structural action associated with the selected option.</param>
    /// <returns>True if the selection was valid and successful; false if session is closed, index is out of bounds, or prerequisites were not met.</returns>
    public bool TrySelectOption(
        int optionIndex,
        in PilotProgressionState progression,
        ZoneFaction pilotFaction,
        long pilotCredits,
        out DialogueActionKind triggeredAction)
    {
        triggeredAction = DialogueActionKind.None;

        // IsOptionAvailable re-checks the index bounds, so the Options access below cannot go out
        // of range.
        if (!_isOpen || _activeScript == null || !IsOptionAvailable(optionIndex, in progression, pilotFaction, pilotCredits))
        {
            return false;
        }

        var selectedOption = _currentNode.Options[optionIndex];
        triggeredAction = selectedOption.Action;

        // Handle early termination triggers (Close Dialogue or Terminal NodeId)
        if (selectedOption.NextNodeId < 0 || triggeredAction == DialogueActionKind.CloseDialogue)
        {
            // Closing takes priority over NextNodeId, so a CloseDialogue option with a valid next
            // node still ends the session.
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
        // Here a dangling NextNodeId reports failure, while triggeredAction keeps the option's
        // action even though the session was closed.
        return false;
    }

    /// <summary>
    /// Safely terminates the current dialogue session.
    /// </summary>
    public void Close()
    {
        _isOpen = false;
        _activeScript = null;
        _currentNode = default;
    }
}
