/*
 * Builds and runs a Godot quest journal panel, with a left column listing active quests and
 * catalog quests that can still be taken, and a right column showing the selected quest's details
 * and action buttons. TacticalQuestJournalLayout supplies the shared colors and the styled
 * controls. _Ready hides the node and builds the controls once, but the list stays empty until
 * BindCoordinator supplies a QuestCoordinator. OpenJournal sets an optional trader filter and
 * rebuilds the list, and picking a list entry redraws the dossier. Each coordinator action that
 * succeeds triggers a full rebuild, which keeps the current selection while that quest is still
 * active or not yet completed.
 */
using System;
using System.Collections.Generic;
using Godot;
using BeltaZa.PeldaTor.Core.Npc;
using BeltaZa.PeldaTor.Core.Quests;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Client.Nodes;

public static class TacticalQuestJournalLayout
{
    /// <summary>
    /// Each color has a set role: GoldAccent marks ready quests and headers, CyanBorder marks
    /// active quests and the panel border, GreenDone marks met objectives, and MutedText marks
    /// available quests and pending objectives.
    /// </summary>
    public static readonly Color NavyBg = new(0.04f, 0.08f, 0.15f, 0.95f);
    public static readonly Color CyanBorder = new(0.00f, 0.941f, 1.00f, 0.95f);
    public static readonly Color GoldAccent = new(1.00f, 0.722f, 0.18f, 1.00f);
    public static readonly Color GreenDone = new(0.20f, 0.95f, 0.35f, 1.00f);
    public static readonly Color MutedText = new(0.70f, 0.85f, 0.95f, 0.90f);

    public static Panel CreateMainPanel()
    {
        // With the left and top anchors at their default of 0, setting the right and bottom
        // anchors to 1 stretches the panel over its whole parent.
        var panel = new Panel
        {
            AnchorRight = 1.0f,
            AnchorBottom = 1.0f
        };

        var style = new StyleBoxFlat
        {
            BgColor = NavyBg,
            BorderColor = CyanBorder,
            BorderWidthLeft = 2,
            BorderWidthTop = 2,
            BorderWidthRight = 2,
            BorderWidthBottom = 2,
            CornerRadiusTopLeft = 4,
            CornerRadiusTopRight = 4,
            CornerRadiusBottomLeft = 4,
            CornerRadiusBottomRight = 4
        };
        // "panel" is the theme style that Panel draws its background from, so this override
        // restyles only this one instance.
        panel.AddThemeStyleboxOverride("panel", style);

        return panel;
    }

    /// <summary>
    /// The buttons are left-aligned with a fixed minimum size so that quest titles line up down the
    /// 300-wide list column.
    /// </summary>
    public static Button CreateNavButton(string text, Color color)
    {
        var btn = new Button
        {
            Text = text,
            Alignment = HorizontalAlignment.Left,
            CustomMinimumSize = new Vector2(280, 36)
        };
        btn.AddThemeColorOverride("font_color", color);
        return btn;
    }
}

/// <summary>
/// Tactical Quest Journal Terminal displaying dynamic mission status and player rewards.
/// </summary>
public partial class TacticalQuestJournalNode : Control
{
    /// <summary>
    /// Stays null until BindCoordinator is called, and while it is null the refresh and dossier
    /// methods return early, so an unbound journal opens empty.
    /// </summary>
    private QuestCoordinator? _coordinator;
    private PilotRpgCoordinator? _rpgCoordinator;

    /// <summary>
    /// These are assigned by BuildUi from _Ready, and the methods that use them also check them for
    /// null before touching them.
    /// </summary>
    private Label _titleLabel = null!;
    private Label _kindBadgeLabel = null!;
    private Label _descriptionLabel = null!;
    private VBoxContainer _objectivesContainer = null!;
    private Label _rewardsLabel = null!;
    private Button _pinButton = null!;
    private Button _turnInButton = null!;
    private Button _acceptButton = null!;
    private Button _abandonButton = null!;
    private VBoxContainer _questListContainer = null!;

    /// <summary>
    /// A value of 0 means nothing is selected, and the refresh then falls back to the first quest
    /// in the list.
    /// </summary>
    private uint _selectedQuestId;
    /// <summary>
    /// Left at default, a filter whose Value is 0 turns trader filtering off.
    /// </summary>
    private TraderId _filterNpcId;

    private readonly List<Button> _questButtons = new();

    /// <summary>
    /// Raised only by CloseJournal, which the Escape or L key and the close button also reach.
    /// </summary>
    public event Action? JournalClosed;

    public bool IsJournalOpen => Visible;

    public void BindCoordinator(QuestCoordinator coordinator, PilotRpgCoordinator? rpgCoordinator = null)
    {
        _coordinator = coordinator;
        _rpgCoordinator = rpgCoordinator;
    }

    public override void _Ready()
    {
        // The journal starts hidden and appears only through OpenJournal or ToggleJournal.
        Visible = false;
        CustomMinimumSize = new Vector2(820, 520);
        SetAnchorsAndOffsetsPreset(LayoutPreset.Center);
        BuildUi();
    }

    /// <summary>
    /// ToggleJournal calls this with no argument, which clears any earlier trader filter. The list
    /// is rebuilt before the node becomes visible.
    /// </summary>
    public void OpenJournal(TraderId filterNpcId = default)
    {
        _filterNpcId = filterNpcId;
        RefreshQuestList();
        Visible = true;
    }

    public void CloseJournal()
    {
        Visible = false;
        JournalClosed?.Invoke();
    }

    public void ToggleJournal()
    {
        if (Visible)
        {
            CloseJournal();
        }
        else
        {
            OpenJournal();
        }
    }

    /// <summary>
    /// Only acts while the journal is open. Key repeats are ignored, so holding Escape closes the
    /// journal once.
    /// </summary>
    public override void _UnhandledInput(InputEvent @event)
    {
        if (!Visible)
        {
            return;
        }

        if (@event is InputEventKey key && key.Pressed && !key.Echo)
        {
            if (key.Keycode == Key.Escape || key.Keycode == Key.L)
            {
                CloseJournal();
                // Marks the key as handled, so later unhandled-input handlers do not also receive
                // this press.
                GetViewport().SetInputAsHandled();
            }
        }
    }

    private void RefreshQuestList()
    {
        // Returns before BuildUi has run or before a coordinator is bound.
        if (_coordinator is null || _questListContainer is null)
        {
            return;
        }

        // Clear existing buttons
        foreach (var child in _questListContainer.GetChildren())
        {
            // QueueFree removes the old buttons at the end of the frame, and the new buttons are
            // added to the container right after them.
            child.QueueFree();
        }

        _questButtons.Clear();

        // Active quests first
        uint firstQuest = 0;
        // Scans the eight active slots in order, and slots that hold no quest return false. An
        // active quest passes the filter if either its issuer or its turn-in trader matches.
        for (var slot = 0; slot < 8; slot++)
        {
            if (_coordinator.TryGetActiveQuest(slot, out var def, out var status, out var ready))
            {
                // With the filter set to trader 5, an active quest issued by trader 3 and turned
                // in at trader 5 is listed here. The available pass below checks only the issuer.
                if (_filterNpcId.Value != 0 && def.TurnInTraderId != _filterNpcId && def.IssuerTraderId != _filterNpcId)
                {
                    continue;
                }

                var statusText = ready ? "[READY]" : "[ACTIVE]";
                var color = ready ? TacticalQuestJournalLayout.GoldAccent : TacticalQuestJournalLayout.CyanBorder;
                AddQuestButton(def.QuestId, $"{statusText} {def.Title}", color);
                // Active quests are listed before available ones, so firstQuest prefers the lowest
                // active slot.
                if (firstQuest == 0)
                {
                    firstQuest = def.QuestId;
                }
            }
        }

        // Available quests from catalog
        foreach (var def in QuestCatalog.AllQuests)
        {
            // Skips every active quest, including those the filter hid above, so none of them
            // shows up again as available.
            if (_coordinator.IsQuestActive(def.QuestId))
            {
                continue;
            }

            if (_coordinator.IsQuestCompleted(def.QuestId) && !def.IsRepeatable)
            {
                continue;
            }

            if (_filterNpcId.Value != 0 && def.IssuerTraderId != _filterNpcId)
            {
                continue;
            }

            AddQuestButton(def.QuestId, $"[AVAILABLE] {def.Title}", TacticalQuestJournalLayout.MutedText);
            if (firstQuest == 0)
            {
                firstQuest = def.QuestId;
            }
        }

        // Select active/first quest
        var selectId = _selectedQuestId != 0 && IsActiveOrAvailable(_selectedQuestId)
            ? _selectedQuestId
            : firstQuest;
        // The previous selection is kept even if the filter hid it from the list, and a completed
        // repeatable quest falls back to firstQuest. If nothing is listed, the id becomes 0.
        SelectQuest(selectId);
    }

    private void AddQuestButton(uint questId, string labelText, Color textColor)
    {
        if (_questListContainer is null)
        {
            return;
        }

        var btn = TacticalQuestJournalLayout.CreateNavButton(labelText, textColor);
        // The lambda captures this questId, so each button selects its own quest.
        btn.Pressed += () => SelectQuest(questId);
        _questListContainer.AddChild(btn);
        _questButtons.Add(btn);
    }

    private bool IsActiveOrAvailable(uint questId)
    {
        // Returns true for an active quest or one never completed. A completed quest that is not
        // active returns false even when it is repeatable.
        return _coordinator is not null && (_coordinator.IsQuestActive(questId) || !_coordinator.IsQuestCompleted(questId));
    }

    private void SelectQuest(uint questId)
    {
        // The id is stored before the catalog lookup, so the action buttons target it even when
        // the lookup fails and the dossier keeps its old contents.
        _selectedQuestId = questId;
        if (!QuestCatalog.TryGetQuest(questId, out var quest))
        {
            return;
        }

        UpdateDossier(in quest);
    }

    private void UpdateDossier(in QuestDefinition quest)
    {
        // If any control is missing or no coordinator is bound, the dossier is left as it was.
        if (_titleLabel is null || _descriptionLabel is null || _kindBadgeLabel is null || _rewardsLabel is null || _coordinator is null)
        {
            return;
        }

        var isActive = _coordinator.IsQuestActive(quest.QuestId);
        var isCompleted = _coordinator.IsQuestCompleted(quest.QuestId);
        var isReady = false;

        _titleLabel.Text = quest.Title.ToUpperInvariant();
        _kindBadgeLabel.Text = $"[{quest.Kind.ToString().ToUpperInvariant()}]  •  REQUIRED RANK: {quest.RequiredPilotRank}";
        _descriptionLabel.Text = quest.Description;
        // For 500 credits, 120 EXP and no item, this gives "REWARDS:  500 CREDITS  •  120 EXP".
        // The item part is added only when RewardItem has a value.
        _rewardsLabel.Text = $"REWARDS:  {quest.RewardCredits} CREDITS  •  {quest.RewardExp} EXP"
                             + (quest.RewardItem.HasValue ? $"  •  ITEM: {quest.RewardItem.Value.Name}" : "");

        // Has to run before the button visibility below, because isReady comes only from the live
        // slot it finds.
        UpdateObjectivesDisplay(in quest, isActive, out isReady);

        if (_pinButton is not null)
        {
            _pinButton.Visible = isActive;
        }

        if (_abandonButton is not null)
        {
            // Once a quest is ready, Claim Rewards takes the place of Abandon.
            _abandonButton.Visible = isActive && !isReady;
        }

        if (_turnInButton is not null)
        {
            _turnInButton.Visible = isReady;
        }

        if (_acceptButton is not null)
        {
            // Accept is offered only for a quest that is not active and either not completed or repeatable.
            _acceptButton.Visible = !isActive && (!isCompleted || quest.IsRepeatable);
        }
    }

    /// <summary>
    /// Lists the quest's objectives with their progress: the live progress of the held slot while
    /// the quest is active, otherwise the catalog objectives at zero. isReady is true only for an
    /// active quest whose objectives are all met and whose reward is unclaimed.
    /// </summary>
    private void UpdateObjectivesDisplay(in QuestDefinition quest, bool isActive, out bool isReady)
    {
        // isReady is set first because the early return below must still assign the out parameter.
        isReady = false;
        if (_objectivesContainer is null)
        {
            return;
        }

        foreach (var child in _objectivesContainer.GetChildren())
        {
            child.QueueFree();
        }

        var objectives = quest.Objectives;
        if (isActive && _coordinator is not null)
        {
            // Looks for the slot holding this quest to show its live counts. If no slot matches,
            // the catalog objectives are shown and isReady stays false.
            for (var slot = 0; slot < 8; slot++)
            {
                if (_coordinator.TryGetActiveQuest(slot, out var live, out _, out var ready) && live.QuestId == quest.QuestId)
                {
                    objectives = live.Objectives;
                    isReady = ready;
                    break;
                }
            }
        }

        foreach (var objective in objectives)
        {
            // A filled diamond marks a met objective and a hollow one marks a pending one.
            var bullet = objective.IsCompleted ? "◆" : "◇";
            var line = new Label
            {
                Text = $"{bullet} {objective.Description}  ({objective.CurrentCount}/{objective.TargetCount})"
            };
            line.AddThemeColorOverride("font_color", objective.IsCompleted ? TacticalQuestJournalLayout.GreenDone : TacticalQuestJournalLayout.MutedText);
            _objectivesContainer.AddChild(line);
        }
    }

    private void BuildUi()
    {
        var root = TacticalQuestJournalLayout.CreateMainPanel();
        AddChild(root);

        // An HBox inset 20 on each side that holds the list column on the left and the dossier
        // column on the right.
        var margin = new HBoxContainer
        {
            AnchorRight = 1.0f,
            AnchorBottom = 1.0f,
            OffsetLeft = 20, OffsetTop = 20,
            OffsetRight = -20, OffsetBottom = -20
        };
        root.AddChild(margin);

        // Left column: Quest List
        var leftCol = new VBoxContainer
        {
            CustomMinimumSize = new Vector2(300, 0)
        };
        margin.AddChild(leftCol);

        var listHeader = new Label
        {
            Text = "MISSION CONTRACTS",
            HorizontalAlignment = HorizontalAlignment.Left
        };
        listHeader.AddThemeColorOverride("font_color", TacticalQuestJournalLayout.GoldAccent);
        leftCol.AddChild(listHeader);

        // ExpandFill lets the scroll area take the left column's remaining height, so a long quest
        // list scrolls.
        var scroll = new ScrollContainer
        {
            SizeFlagsVertical = SizeFlags.ExpandFill
        };
        leftCol.AddChild(scroll);

        _questListContainer = new VBoxContainer
        {
            SizeFlagsHorizontal = SizeFlags.ExpandFill
        };
        scroll.AddChild(_questListContainer);

        // Right column: Dossier
        var rightCol = new VBoxContainer
        {
            SizeFlagsHorizontal = SizeFlags.ExpandFill,
            OffsetLeft = 20
        };
        margin.AddChild(rightCol);

        _titleLabel = new Label { Text = "SELECT A CONTRACT" };
        _titleLabel.AddThemeColorOverride("font_color", TacticalQuestJournalLayout.CyanBorder);
        rightCol.AddChild(_titleLabel);

        _kindBadgeLabel = new Label { Text = "" };
        _kindBadgeLabel.AddThemeColorOverride("font_color", TacticalQuestJournalLayout.MutedText);
        rightCol.AddChild(_kindBadgeLabel);

        rightCol.AddChild(new HSeparator());

        _descriptionLabel = new Label
        {
            Text = "",
            AutowrapMode = TextServer.AutowrapMode.WordSmart
        };
        rightCol.AddChild(_descriptionLabel);

        var objHeader = new Label
        {
            Text = "OBJECTIVES:",
            OffsetTop = 15
        };
        objHeader.AddThemeColorOverride("font_color", TacticalQuestJournalLayout.GoldAccent);
        rightCol.AddChild(objHeader);

        _objectivesContainer = new VBoxContainer();
        rightCol.AddChild(_objectivesContainer);

        _rewardsLabel = new Label { OffsetTop = 15 };
        _rewardsLabel.AddThemeColorOverride("font_color", TacticalQuestJournalLayout.GoldAccent);
        rightCol.AddChild(_rewardsLabel);

        var buttons = new HBoxContainer { OffsetTop = 20 };
        rightCol.AddChild(buttons);

        _pinButton = new Button { Text = "PIN TO HUD" };
        // Each action button sends _selectedQuestId to the coordinator and rebuilds the list only
        // when the call returns true. The rebuild then redraws the dossier and which buttons are
        // shown.
        _pinButton.Pressed += () => { if (_coordinator?.PinQuest(_selectedQuestId) == true) RefreshQuestList(); };
        buttons.AddChild(_pinButton);

        _acceptButton = new Button { Text = "ACCEPT CONTRACT" };
        _acceptButton.Pressed += () => { if (_coordinator?.TryAcceptQuest(_selectedQuestId) == true) RefreshQuestList(); };
        buttons.AddChild(_acceptButton);

        _turnInButton = new Button { Text = "CLAIM REWARDS" };
        _turnInButton.AddThemeColorOverride("font_color", TacticalQuestJournalLayout.GoldAccent);
        _turnInButton.Pressed += () =>
        {
            // Claiming needs a PilotRpgCoordinator, and without one bound this button does
            // nothing.
            if (_rpgCoordinator is not null && _coordinator?.TryClaimReward(_selectedQuestId, _rpgCoordinator) == true)
            {
                RefreshQuestList();
            }
        };
        buttons.AddChild(_turnInButton);

        _abandonButton = new Button { Text = "ABANDON" };
        _abandonButton.Pressed += () => { if (_coordinator?.TryAbandonQuest(_selectedQuestId) == true) RefreshQuestList(); };
        buttons.AddChild(_abandonButton);

        var closeBtn = new Button { Text = "CLOSE [ESC]" };
        // Goes through CloseJournal so that JournalClosed is raised here as well.
        closeBtn.Pressed += CloseJournal;
        buttons.AddChild(closeBtn);
    }
}
