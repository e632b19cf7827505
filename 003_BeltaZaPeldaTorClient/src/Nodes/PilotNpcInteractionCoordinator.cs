using System;
using System.Collections.Generic;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Client.Nodes.Hubs;
using BeltaZa.PeldaTor.Core.Npc;
using BeltaZa.PeldaTor.Core.Npc.Dialogue;
using BeltaZa.PeldaTor.Core.OnFoot;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Quests;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Owns the on-foot interaction UI: the prompt label, dialogue box, quest journal and tracker, plus
/// the cached NPC nodes that are scanned for targets each physics frame.
/// </summary>
public sealed class PilotNpcInteractionCoordinator
{
    public PilotReticleDotNode ReticleDot { get; set; }

    /// <summary>The station screens of the dialogue actions; null when no RPG coordinator was given.</summary>
    public HubStationScreens? Stations { get; init; }

    private NpcBrokerNode _highlightedNpcNode;

    // Cached scene scanning state
    private readonly List<NpcBrokerNode> _cachedNpcNodes = new List<NpcBrokerNode>();
    /// <summary>
    /// Parallel to _cachedNpcNodes: slot i holds the definition of node i, so its length must equal
    /// the node count before it is filled.
    /// </summary>
    private NpcBrokerDefinition[] _npcBuffer = Array.Empty<NpcBrokerDefinition>();

    /// <summary>
    /// Passed by ref to the broker each frame; it keeps the last found target, and
    /// TryInteractWithCurrentNpc reads it later.
    /// </summary>
    private NpcInteractionPrompt _currentPrompt = NpcInteractionPrompt.None;
    private readonly Label _promptLabel;
    private readonly TacticalDialogueBoxNode _dialogueBox;
    private readonly TacticalQuestJournalNode _questJournal;
    private readonly TacticalQuestTrackerNode _questTracker;

    public NpcInteractionPrompt CurrentPrompt => _currentPrompt;
    public TacticalDialogueBoxNode DialogueBox => _dialogueBox;
    public TacticalQuestJournalNode QuestJournal => _questJournal;
    public TacticalQuestTrackerNode QuestTracker => _questTracker;

    public PilotNpcInteractionCoordinator(
        Label promptLabel,
        TacticalDialogueBoxNode dialogueBox,
        TacticalQuestJournalNode questJournal = null,
        TacticalQuestTrackerNode questTracker = null)
    {
        _promptLabel = promptLabel ?? throw new ArgumentNullException(nameof(promptLabel));
        _dialogueBox = dialogueBox ?? throw new ArgumentNullException(nameof(dialogueBox));
        // Journal and tracker may be null; prompt label and dialogue box are required.
        _questJournal = questJournal;
        _questTracker = questTracker;
    }

    /// <summary>
    /// Factory method that automatically assembles all required visual components, signals,
    /// and data bindings for the tactical on-foot interaction layer.
    /// </summary>
    public static PilotNpcInteractionCoordinator CreateAndBind(
        Node parent,
        QuestCoordinator questCoordinator,
        Action<bool> setModalOpen,
        PilotRpgCoordinator? rpgCoordinator = null)
    {
        ArgumentNullException.ThrowIfNull(parent, nameof(parent));
        ArgumentNullException.ThrowIfNull(questCoordinator, nameof(questCoordinator));
        ArgumentNullException.ThrowIfNull(setModalOpen, nameof(setModalOpen));

        var uiLayer = new CanvasLayer
        {
            Name = "PilotHudLayer"
        };
        parent.AddChild(uiLayer);

        var dot = new PilotReticleDotNode
        {
            Name = "PilotReticleDot"
        };
        uiLayer.AddChild(dot);

        Label prompt = new Label
        {
            Name = "InteractPrompt",
            Visible = false,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        // Position above the bottom center of the screen
        prompt.SetAnchorsAndOffsetsPreset(Control.LayoutPreset.CenterBottom);
        // Runs after the preset so the 120 pixel lift is applied to the bottom-centre position.
        prompt.Position = new Vector2(prompt.Position.X, prompt.Position.Y - 120);
        prompt.AddThemeColorOverride("font_color", new Color(0.0f, 0.941f, 1.0f));
        prompt.AddThemeFontSizeOverride("font_size", 15);
        prompt.AddThemeStyleboxOverride("normal",
            TacticalMenuStyleCatalog.CreatePanelStyle(
                new Color(0.04f, 0.08f, 0.15f, 0.85f),
                new Color(0.0f, 0.941f, 1.0f, 0.7f)));

        uiLayer.AddChild(prompt);

        var dialogueBox = new TacticalDialogueBoxNode
        {
            Name = "DialogueBox"
        };
        uiLayer.AddChild(dialogueBox);

        var journal = new TacticalQuestJournalNode
        {
            Name = "QuestJournal"
        };
        journal.BindCoordinator(questCoordinator, rpgCoordinator);
        uiLayer.AddChild(journal);

        var stations = rpgCoordinator is null ? null : HubStationScreens.CreateAndBind(uiLayer, rpgCoordinator, setModalOpen);

        // The caller's modal flag is cleared whenever a dialogue or the journal closes, so on-foot
        // input can resume; each keeps it set while the other or a station screen is still shown.
        dialogueBox.DialogueClosed += () => setModalOpen(journal.IsJournalOpen || stations?.IsAnyOpen == true);
        journal.JournalClosed += () => setModalOpen(dialogueBox.Visible || stations?.IsAnyOpen == true);

        var tracker = new TacticalQuestTrackerNode
        {
            Name = "QuestTracker",
            Position = new Vector2(24.0f, 24.0f)
        };
        tracker.BindCoordinator(questCoordinator);
        uiLayer.AddChild(tracker);

        dialogueBox.DialogueActionDispatched +=
            (action, npcId) =>
            {
                // The dialogue always closes on any dispatched action; OpenQuests then opens the
                // journal, and the shop, warehouse, skills, refinery and workbench actions open their
                // station screen, setting the modal flag again.
                dialogueBox.CloseDialogue();
                if (action == DialogueActionKind.OpenQuests)
                {
                    journal.OpenJournal(npcId);
                    setModalOpen(true);
                }
                else if (stations?.TryOpen(action) == true)
                {
                    setModalOpen(true);
                }
            };

        return new PilotNpcInteractionCoordinator(prompt, dialogueBox, journal, tracker)
        {
            ReticleDot = dot,
            Stations = stations
        };
    }

    /// <summary>
    /// Scans the scene tree recursively for NpcBrokerNode instances, caches them
    /// and sizes the definition buffer to match.
    /// </summary>
    public void ScanSceneForNpcs(Node sceneRoot)
    {
        ArgumentNullException.ThrowIfNull(sceneRoot, nameof(sceneRoot));

        // A rescan replaces the cache entirely, so nodes that have left the tree drop out.
        _cachedNpcNodes.Clear();

        // Recursive scan
        var found = sceneRoot.FindChildren("*", string.Empty, recursive: true, owned: false);
        foreach (var child in found)
        {
            if (child is NpcBrokerNode npcNode)
            {
                _cachedNpcNodes.Add(npcNode);
            }
        }

        // Add root if it is a node itself
        if (sceneRoot is NpcBrokerNode rootNpc && !_cachedNpcNodes.Contains(rootNpc))
        {
            _cachedNpcNodes.Add(rootNpc);
        }

        // Resize buffer if needed
        if (_npcBuffer.Length != _cachedNpcNodes.Count)
        {
            _npcBuffer = new NpcBrokerDefinition[_cachedNpcNodes.Count];
        }
    }

    /// <summary>
    /// Runs the NPC interaction broker against the player's on-foot position and camera forward ray.
    /// Runs each physics frame.
    /// </summary>
    public void UpdateProximity(
        in OnFootKinematics view,
        Vector3 cameraPosition,
        Vector3 cameraForward,
        bool isMenuOpen,
        Node fallbackSceneRoot = null)
    {
        // Disable interaction if modals or HUD menus are active
        if (isMenuOpen)
        {
            ResetInteractionState();
            return;
        }

        // A lazy scan happens only while the cache is empty. If the scene has no NPCs, this scan
        // repeats every frame for as long as a fallback root is given.
        if (_cachedNpcNodes.Count == 0 && fallbackSceneRoot != null)
        {
            ScanSceneForNpcs(fallbackSceneRoot);
        }

        if (_cachedNpcNodes.Count == 0)
        {
            ResetInteractionState();
            return;
        }

        // Copy current editor-synced data to buffer (keeps changes in Inspector reactive)
        if (_npcBuffer.Length != _cachedNpcNodes.Count)
        {
            _npcBuffer = new NpcBrokerDefinition[_cachedNpcNodes.Count];
        }

        for (int i = 0; i < _cachedNpcNodes.Count; i++)
        {
            // A freed node makes the whole cache stale. The frame is skipped after an optional
            // rescan, so the prompt and highlight keep their previous state until the next call.
            if (!GodotObject.IsInstanceValid(_cachedNpcNodes[i]))
            {
                if (fallbackSceneRoot != null) ScanSceneForNpcs(fallbackSceneRoot);
                return;
            }
            // Definitions are rebuilt every frame, so property edits on the nodes reach the broker
            // without a rescan.
            _npcBuffer[i] = _cachedNpcNodes[i].ToDefinition();
        }

        // The broker works in System.Numerics vectors, so Godot vectors are converted one
        // component at a time.
        var pilotPos = new System.Numerics.Vector3(cameraPosition.X, cameraPosition.Y, cameraPosition.Z);
        var pilotForward = new System.Numerics.Vector3(cameraForward.X, cameraForward.Y, cameraForward.Z);

        // 1. Try crosshair-aimed interaction first (highest priority)
        bool aimedSuccess = NpcProximityBroker.TryFindAimedNpc(
            pilotPos,
            pilotForward,
            view.Position,
            _npcBuffer,
            ref _currentPrompt,
            0.85f);

        // aimedSuccess is kept separate because the reticle changes only for an aimed hit, while
        // the prompt shows for either kind of hit.
        bool success = aimedSuccess;

        // 2. Fallback to 3D proximity interaction
        if (!success)
        {
            success = NpcProximityBroker.TryFindInteractableNpc(
                view.Position,
                view.Forward,
                _npcBuffer,
                ref _currentPrompt);
        }

        _promptLabel.Visible = success;
        ReticleDot?.SetTargetAimed(aimedSuccess);

        if (success)
        {
            _promptLabel.Text = _currentPrompt.PromptText;

            // Highlight corresponding node
            var promptTargetNpc = FindNpcNodeById((uint)_currentPrompt.NpcId);
            SetHighlightedNpc(promptTargetNpc);
        }
        else
        {
            // Unhighlight
            SetHighlightedNpc(null);
        }
    }

    /// <summary>
    /// Triggers interaction dialogue when "interact" is pressed.
    /// </summary>
    public bool TryInteractWithCurrentNpc(Vector3 pilotWorldPosition)
    {
        // A prompt exists only while UpdateProximity has found a target and no reset has happened
        // since.
        if (!_currentPrompt.HasTarget)
        {
            return false;
        }

        var targetNpc = FindNpcNodeById((uint)_currentPrompt.NpcId);
        if (targetNpc == null)
        {
            return false;
        }

        // Clear highlight, face the pilot
        SetHighlightedNpc(null);
        ReticleDot?.SetTargetAimed(false);
        targetNpc.FaceTarget(pilotWorldPosition, 1.0f);
        targetNpc.SetAnimation("Idle_Talking");

        // Open dialogue with the live definition
        var def = targetNpc.ToDefinition();
        _dialogueBox.OpenDialogue(in def);
        _promptLabel.Visible = false;

        return true;
    }

    /// <summary>
    /// Hides the prompt, clears the target and highlight, and sets the reticle back to neutral.
    /// Safe to call repeatedly.
    /// </summary>
    public void ResetInteractionState()
    {
        _promptLabel.Visible = false;
        _currentPrompt = NpcInteractionPrompt.None;
        SetHighlightedNpc(null);
        ReticleDot?.SetTargetAimed(false);
    }

    private void SetHighlightedNpc(NpcBrokerNode target)
    {
        // Exits early when the target is unchanged, so SetHighlighted is not called again every
        // frame for the same NPC.
        if (_highlightedNpcNode == target)
        {
            return;
        }

        if (_highlightedNpcNode != null && GodotObject.IsInstanceValid(_highlightedNpcNode))
        {
            _highlightedNpcNode.SetHighlighted(false);
        }
        _highlightedNpcNode = target;
        _highlightedNpcNode?.SetHighlighted(true);
    }

    private NpcBrokerNode FindNpcNodeById(uint id)
    {
        for (int i = 0; i < _cachedNpcNodes.Count; i++)
        {
            if (_cachedNpcNodes[i].NpcId == id)
            {
                return _cachedNpcNodes[i];
            }
        }
        return null;
    }
}
