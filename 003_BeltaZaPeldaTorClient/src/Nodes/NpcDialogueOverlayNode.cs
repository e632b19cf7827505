/*
 * Shows an NPC dialogue box at the bottom centre of the viewport, reveals the current node's
 * speaker text a few characters at a time, and lets the player pick reply options with number keys
 * or left clicks. StartDialogue stores the pilot's progression, faction and credits and opens a
 * session on the dialogue state machine. _Process advances the reveal, and the input handlers
 * either finish the reveal or pass an option index to SelectOption. SelectOption has the state
 * machine apply the option, then raises ActionTriggered and, once the session has ended,
 * DialogueClosed. _Draw and _GuiInput use the same row layout (first row 95 px below the box top,
 * 26 px per row), so a change to one must be made in the other.
 */
using System;
using System.Collections.Immutable;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Core.Npc.Dialogue;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Zones;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

public partial class NpcDialogueOverlayNode : Control
{
    /// <summary>
    /// Holds the current node and whether a session is open; every handler checks IsOpen before
    /// reading CurrentNode.
    /// </summary>
    private readonly DialogueSessionFsm _sessionFsm = new();

    /// <summary>
    /// Passed by ref into TrySelectOption, so a chosen option can change this stored progression;
    /// the stored credits are only read.
    /// </summary>
    private PilotProgressionState _pilotProgression = default;
    private ZoneFaction _pilotFaction;
    private long _pilotCredits = 0;
    private string _speakerName = "NPC";
    private string _speakerTitle = "Quartermaster";

    private const float BoxWidth = 720.0f;
    private const float BoxHeight = 220.0f;
    private const float CharsPerSecond = 45.0f;

    /// <summary>
    /// Both typewriter fields are reset whenever a new node is shown, so each node's text starts
    /// revealing from its first character.
    /// </summary>
    private float _typewriterElapsed = 0.0f;
    private int _visibleCharCount = 0;

    private static readonly Color CyanBorder = new(0.0f, 0.941f, 1.0f, 0.9f);
    private static readonly Color AmberAccent = new(1.00f, 0.72f, 0.18f, 0.95f);
    private static readonly Color TextWhite = new(0.95f, 0.98f, 1.0f, 0.95f);
    private static readonly Color TextDim = new(0.55f, 0.65f, 0.75f, 0.75f);

    public Action<DialogueActionKind>? ActionTriggered { get; set; }
    public Action? DialogueClosed { get; set; }

    public override void _Ready()
    {
        MouseFilter = MouseFilterEnum.Stop;
        Visible = false;
        SetAnchorsPreset(LayoutPreset.FullRect);
    }

    /// <summary>
    /// Returns false when the state machine will not start the session; the speaker and pilot
    /// fields are still overwritten, but visibility is left as it was.
    /// </summary>
    public bool StartDialogue(DialogueScript script, string speakerName, string speakerTitle, in PilotProgressionState pilot, ZoneFaction faction, long credits)
    {
        ArgumentNullException.ThrowIfNull(script);
        _speakerName = speakerName;
        _speakerTitle = speakerTitle;
        _pilotProgression = pilot;
        _pilotFaction = faction;
        _pilotCredits = credits;

        _typewriterElapsed = 0.0f;
        _visibleCharCount = 0;
        if (!_sessionFsm.StartSession(script)) return false;

        Visible = true;
        QueueRedraw();
        return true;
    }

    public override void _Process(double delta)
    {
        if (!Visible || !_sessionFsm.IsOpen) return;

        int maxChars = _sessionFsm.CurrentNode.SpeakerText.Length;
        if (_visibleCharCount < maxChars)
        {
            _typewriterElapsed += (float)delta;
            // The count comes from total elapsed time rather than per-frame steps; after 0.5 s,
            // 0.5 × 45 = 22.5 truncates to 22 characters, and Min stops it at the text length.
            _visibleCharCount = Math.Min(maxChars, (int)(_typewriterElapsed * CharsPerSecond));
            QueueRedraw();
        }
    }

    public override void _UnhandledInput(InputEvent @event)
    {
        if (!Visible || !_sessionFsm.IsOpen) return;

        if (@event is InputEventKey keyEv && keyEv.Pressed && !keyEv.Echo)
        {
            if (keyEv.PhysicalKeycode >= Key.Key1 && keyEv.PhysicalKeycode <= Key.Key9)
            {
                // Keys 1 to 9 map to indexes 0 to 8; an index past the last option goes to the
                // state machine unchecked.
                int optionIndex = (int)(keyEv.PhysicalKeycode - Key.Key1);
                SelectOption(optionIndex);
                GetViewport().SetInputAsHandled();
            }
            else if (keyEv.PhysicalKeycode == Key.Space || keyEv.PhysicalKeycode == Key.Enter)
            {
                // Space and Enter only complete the reveal; they never select an option.
                _visibleCharCount = _sessionFsm.CurrentNode.SpeakerText.Length;
                QueueRedraw();
                GetViewport().SetInputAsHandled();
            }
            else if (keyEv.PhysicalKeycode == Key.Escape)
            {
                Close();
                GetViewport().SetInputAsHandled();
            }
        }
    }

    public override void _GuiInput(InputEvent @event)
    {
        if (!Visible || !_sessionFsm.IsOpen) return;

        if (@event is InputEventMouseButton mouseEvent && mouseEvent.Pressed && mouseEvent.ButtonIndex == MouseButton.Left)
        {
            Vector2 origin = GetBoxOrigin();
            int maxChars = _sessionFsm.CurrentNode.SpeakerText.Length;

            // The first click completes the reveal and is consumed; only a later click can hit an
            // option row, which matches _Draw listing options only after the full text is shown.
            if (_visibleCharCount < maxChars)
            {
                _visibleCharCount = maxChars;
                QueueRedraw();
                AcceptEvent();
                return;
            }

            ImmutableArray<DialogueOption> opts = _sessionFsm.CurrentNode.Options;
            float baseY = origin.Y + 95.0f;
            for (int i = 0; i < opts.Length; i++)
            {
                // Rows are 672 px wide (720 − 2 × 24) and 22 px tall at a 26 px pitch, so a click
                // in the 4 px gap between rows selects nothing.
                Rect2 rowRect = new(origin.X + 24.0f, baseY + i * 26.0f, BoxWidth - 48.0f, 22.0f);
                if (rowRect.HasPoint(mouseEvent.Position))
                {
                    SelectOption(i);
                    AcceptEvent();
                    break;
                }
            }
        }
    }

    private void SelectOption(int optionIndex)
    {
        // When the selection is refused, nothing changes: the reveal is not reset and no event
        // fires.
        if (_sessionFsm.TrySelectOption(optionIndex, ref _pilotProgression, _pilotFaction, _pilotCredits, out DialogueActionKind action))
        {
            _typewriterElapsed = 0.0f;
            _visibleCharCount = 0;

            if (action != DialogueActionKind.None)
            {
                ActionTriggered?.Invoke(action);
            }

            if (!_sessionFsm.IsOpen)
            {
                Close();
            }
            else
            {
                QueueRedraw();
            }
        }
    }

    /// <summary>
    /// Used both for Escape and when a selection ends the session, so DialogueClosed fires in
    /// either case.
    /// </summary>
    private void Close()
    {
        _sessionFsm.Close();
        Visible = false;
        DialogueClosed?.Invoke();
    }

    public override void _Draw()
    {
        if (!Visible || !_sessionFsm.IsOpen) return;

        Vector2 origin = GetBoxOrigin();
        Rect2 rect = new(origin, new Vector2(BoxWidth, BoxHeight));

        HudReadabilityRenderer.DrawGlassBackingPlate(this, rect);
        DrawRect(rect, CyanBorder, filled: false, width: 1.5f);

        Font font = ThemeDB.FallbackFont;
        string speakerLine = $"// {_speakerName.ToUpperInvariant()} — {_speakerTitle.ToUpperInvariant()} //";
        HudReadabilityRenderer.DrawHighContrastText(this, font, origin + new Vector2(24.0f, 28.0f), speakerLine, AmberAccent, fontSize: 12);

        string fullText = _sessionFsm.CurrentNode.SpeakerText;
        // The Min keeps Substring inside the text when the count is larger than the text length.
        string visibleText = fullText.Substring(0, Math.Min(fullText.Length, _visibleCharCount));
        HudReadabilityRenderer.DrawHighContrastText(this, font, origin + new Vector2(24.0f, 56.0f), visibleText, TextWhite, fontSize: 11);

        if (_visibleCharCount >= fullText.Length)
        {
            ImmutableArray<DialogueOption> opts = _sessionFsm.CurrentNode.Options;
            float baseY = origin.Y + 95.0f;
            for (int i = 0; i < opts.Length; i++)
            {
                // Unavailable options are still listed, only dimmed; selecting one still goes
                // through the state machine's own check.
                bool isAvailable = _sessionFsm.IsOptionAvailable(i, _pilotProgression, _pilotFaction, _pilotCredits);
                Color txtColor = isAvailable ? CyanBorder : TextDim;
                string txt = $"[{i + 1}] {opts[i].Text}";
                HudReadabilityRenderer.DrawHighContrastText(this, font, new Vector2(origin.X + 24.0f, baseY + i * 26.0f), txt, txtColor, fontSize: 10);
            }
        }
    }

    private Vector2 GetBoxOrigin()
    {
        Vector2 viewport = GetViewportRect().Size;
        // Centres the box horizontally and keeps it 32 px above the bottom edge; a 1920×1080
        // viewport gives an origin of (600, 828).
        return new Vector2((viewport.X - BoxWidth) * 0.5f, viewport.Y - BoxHeight - 32.0f);
    }
}
