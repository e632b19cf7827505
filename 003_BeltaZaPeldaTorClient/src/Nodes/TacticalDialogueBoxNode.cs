/*
 * Shows an NPC dialogue panel anchored at the bottom centre of the screen and drives it from a
 * DialogueSession. OpenDialogue looks up the NPC's script, starts the session, fills the header
 * and renders the current node. Clicking an option button or pressing its number key goes through
 * OnOptionSelected. That method lets the session advance, raises any action event, and then either
 * re-renders or closes the panel. BuildUi must run in _Ready first, because the rendering methods
 * do nothing while their labels and container are still null.
 */
using System;
using System.Collections.Generic;
using BeltaZa.PeldaTor.Core.Npc;
using BeltaZa.PeldaTor.Core.Npc.Dialogue;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Polished dialogue overlay at the bottom of the workspace.
/// Routes input and flow using the DialogueSession.
/// </summary>
public partial class TacticalDialogueBoxNode : Control
{
    private static readonly Color NavyBg = new(0.04f, 0.08f, 0.15f, 0.94f);
    private static readonly Color CyanBorder = new(0.0f, 0.941f, 1.0f, 0.95f);
    private static readonly Color GoldAccent = new(1.0f, 0.722f, 0.18f, 1.0f);
    private static readonly Color MutedText = new(0.7f, 0.85f, 0.95f, 0.9f);

    private Label? _nameLabel;
    private Label? _titleRoleLabel;
    private Label? _dialogueTextLabel;
    private VBoxContainer? _optionsContainer;
    
    /// <summary>
    /// Owns all dialogue state; the panel only ever shows whatever node the session is on.
    /// </summary>
    private readonly DialogueSession _session = new();
    /// <summary>
    /// Holds the buttons for the node currently shown, and its count sets which number hotkeys are
    /// accepted.
    /// </summary>
    private readonly List<Button> _optionButtons = [];
    /// <summary>
    /// Kept from OpenDialogue so that each dispatched action names the NPC being spoken to.
    /// </summary>
    private TraderId _currentNpcId;

    /// <summary>
    /// Raised when a dialogue action is dispatched.
    /// </summary>
    public event Action<DialogueActionKind, TraderId>? DialogueActionDispatched;

    /// <summary>
    /// Raised when dialogue is closed completely.
    /// </summary>
    public event Action? DialogueClosed;

    public override void _Ready()
    {
        // Stays hidden until OpenDialogue starts a session.
        Visible = false;
        CustomMinimumSize = new Vector2(760f, 260f);
        SetAnchorsAndOffsetsPreset(LayoutPreset.CenterBottom);
        // Lifts the panel 40 pixels above the bottom edge once the anchor preset has placed it.
        Position = new Vector2(Position.X, Position.Y - 40f);

        BuildUi();
    }

    /// <summary>True if dialogue box is visible.</summary>
    public bool IsDialogueActive => Visible && _session.IsOpen;

    /// <summary>
    /// Opens the dialogue box for the specified NPC.
    /// </summary>
    public void OpenDialogue(in NpcBrokerDefinition npc)
    {
        _currentNpcId = npc.NpcId;
        var script = NpcCatalog.GetDialogueScript(npc.DialogueScriptId);
        
        // If the script cannot start a session, the panel stays hidden and the header keeps its
        // old text.
        if (!_session.StartSession(script))
        {
            return;
        }

        UpdateHeader(in npc);
        RenderCurrentNode();
        Visible = true;
    }

    /// <summary>
    /// Closes the dialogue box.
    /// </summary>
    public void CloseDialogue()
    {
        // Every close, including one reached through an option, raises DialogueClosed exactly once
        // from here.
        _session.Close();
        Visible = false;
        DialogueClosed?.Invoke();
    }

    public override void _UnhandledInput(InputEvent @event)
    {
        if (!Visible || !_session.IsOpen) return;

        if (@event is InputEventKey { Pressed: true, Echo: false } keyEvent)
        {
            if (keyEvent.Keycode == Key.Escape)
            {
                CloseDialogue();
                GetViewport().SetInputAsHandled();
            }
            else
            {
                // numeric hotkeys 1-9 select options
                var num = (int)keyEvent.Keycode - (int)Key.Key1;
                // Key1 maps to index 0, so pressing 3 gives 3 - 1 = 2, the third option; keys
                // below Key1 give negative values and are ignored.
                if (num >= 0 && num < _optionButtons.Count)
                {
                    OnOptionSelected(num);
                    GetViewport().SetInputAsHandled();
                }
            }
        }
    }

    private void UpdateHeader(in NpcBrokerDefinition npc)
    {
        if (_nameLabel is not null)
        {
            _nameLabel.Text = npc.Name.ToUpperInvariant();
        }
        
        if (_titleRoleLabel is not null)
        {
            _titleRoleLabel.Text = $"{npc.Title} • {npc.Role}";
        }
    }

    private void RenderCurrentNode()
    {
        if (!_session.IsOpen || _dialogueTextLabel is null || _optionsContainer is null) return;

        var node = _session.CurrentNode;
        _dialogueTextLabel.Text = node.SpeakerText;

        // Clean old options
        foreach (Node child in _optionsContainer.GetChildren())
        {
            // QueueFree removes the old buttons only at frame end, but clearing the list right
            // away keeps hotkeys aimed at the new buttons.
            child.QueueFree();
        }
        _optionButtons.Clear();

        for (int i = 0; i < node.Options.Length; i++)
        {
            var option = node.Options[i];
            // A per-iteration copy is needed because the lambda would otherwise capture the shared
            // loop variable and every button would select the last index.
            var snapshotIndex = i;
            // The "[n]" prefix matches the number hotkey, and gold text marks options that trigger
            // an action.
            var btn = TacticalMenuStyleCatalog.CreateButton($"[{i + 1}] {option.Text}", option.Action == DialogueActionKind.None ? MutedText : GoldAccent);
            btn.Alignment = HorizontalAlignment.Left;
            btn.Pressed += () => OnOptionSelected(snapshotIndex);
            _optionsContainer.AddChild(btn);
            _optionButtons.Add(btn);
        }
    }

    private void OnOptionSelected(int index)
    {
        // An index the session rejects changes nothing.
        if (!_session.SelectOption(index, out var action))
        {
            return;
        }

        // If an action was triggered, run dispatch
        if (action != DialogueActionKind.None)
        {
            // The event is raised before re-rendering or closing, while the session already
            // reflects the selection.
            DialogueActionDispatched?.Invoke(action, _currentNpcId);
        }

        // If dialogue session is still open, render new node
        if (_session.IsOpen)
        {
            RenderCurrentNode();
        }
        else
        {
            // The selected option ended the session, so the panel is hidden and listeners are
            // told.
            CloseDialogue();
        }
    }

    private void BuildUi()
    {
        // Root panel
        var panel = new PanelContainer
        {
            Name = "MainPanel"
        };
        panel.SetAnchorsAndOffsetsPreset(LayoutPreset.FullRect);
        panel.AddThemeStyleboxOverride("panel", TacticalMenuStyleCatalog.CreatePanelStyle(NavyBg, CyanBorder));
        AddChild(panel);

        var vBox = new VBoxContainer
        {
            Name = "VBox"
        };
        panel.AddChild(vBox);

        // Header Row
        var header = new HBoxContainer
        {
            Name = "HeaderBox"
        };
        vBox.AddChild(header);

        _nameLabel = new Label
        {
            Name = "NameLabel"
        };
        _nameLabel.AddThemeColorOverride("font_color", CyanBorder);
        _nameLabel.AddThemeFontSizeOverride("font_size", 16);
        header.AddChild(_nameLabel);

        _titleRoleLabel = new Label
        {
            Name = "TitleRoleLabel"
        };
        _titleRoleLabel.AddThemeColorOverride("font_color", GoldAccent);
        _titleRoleLabel.AddThemeFontSizeOverride("font_size", 13);
        header.AddChild(_titleRoleLabel);

        // NPC Text
        _dialogueTextLabel = new Label
        {
            Name = "DialogueText",
            AutowrapMode = TextServer.AutowrapMode.WordSmart
        };
        _dialogueTextLabel.AddThemeColorOverride("font_color", Colors.White);
        _dialogueTextLabel.AddThemeFontSizeOverride("font_size", 14);
        // Reserves at least 50 pixels for the NPC text so the options sit lower even when a line
        // is short.
        _dialogueTextLabel.CustomMinimumSize = new Vector2(0f, 50f);
        vBox.AddChild(_dialogueTextLabel);

        // Options container
        _optionsContainer = new VBoxContainer
        {
            Name = "OptionsContainer"
        };
        vBox.AddChild(_optionsContainer);
    }
}
