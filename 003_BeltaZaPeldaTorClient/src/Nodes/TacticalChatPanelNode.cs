/*
 * A Godot chat panel that builds its own child controls in code, writes incoming chat messages
 * into a rich text log, and turns typed text into ChatMessageRecord values passed to the
 * MessageSubmitted callback. _Ready sizes and anchors the panel, then BuildHierarchy creates the
 * background, border, tab bar, log and input field; the other methods use those fields, so they
 * must not run before _Ready. ActiveChannel is shared by the tab buttons, the Tab shortcut,
 * callsign clicks and outgoing records. _Process fades the background between 0.85 and 0.15 alpha
 * based on focus, hover and time since the last activity.
 */
namespace BeltaZa.PeldaTor.Client.Nodes;

using System;
using System.Collections.Generic;
using Godot;
using BeltaZa.PeldaTor.Core.Chat;

public partial class TacticalChatPanelNode : Control
{
    // ── Node references ──────────────────────────────────────────────────────
    private ColorRect _backgroundRect = null!;
    private RichTextLabel _messageLog = null!;
    private LineEdit _inputField = null!;
    private HBoxContainer _tabBar = null!;

    // ── Subscriptions / State ────────────────────────────────────────────────
    private readonly List<ChatMessageRecord> _messages = [];
    /// <summary>
    /// Seconds since the last focus, hover or incoming message; focus, hover and AddMessage set it
    /// back to zero, and _Process compares it with 6.
    /// </summary>
    private float _idleTimerSeconds = 0f;

    /// <summary>
    /// Called once per non-blank submission; the panel does not put its own message into the log,
    /// so it only appears after a call to AddMessage.
    /// </summary>
    public Action<ChatMessageRecord>? MessageSubmitted { get; set; }

    public ChatChannelKind ActiveChannel { get; set; } = ChatChannelKind.Zone;
    public string LocalCallsign { get; set; } = "Pilot";

    // Sci-Fi Colors
    private static readonly Color NavyIdleBg = new(0.04f, 0.08f, 0.15f, 0.15f); // Translucent Navy
    private static readonly Color CyanBorder = new(0.0f, 0.941f, 1.0f, 0.6f);    // #00F0FF at 60%

    public override void _Ready()
    {
        Name = "TacticalChatPanel";
        CustomMinimumSize = new Vector2(440, 260);
        SetAnchorsPreset(LayoutPreset.BottomLeft);
        // Horizontal offsets 24 to 464 give a width of 440, and vertical offsets -284 to -24 give
        // a height of 260, matching CustomMinimumSize.
        OffsetLeft = 24;
        OffsetTop = -284; // Raise above bottom edge
        OffsetRight = 24 + 440;
        OffsetBottom = -24;

        BuildHierarchy();
    }

    public override void _Process(double delta)
    {
        // 1. Idle dimming timer (fades to 15% opacity when unfocused and inactive for 6s)
        _idleTimerSeconds += (float)delta;

        // Hovering the mouse anywhere over the panel counts as focus, just like keyboard focus in
        // the input field.
        bool isFocused = _inputField.HasFocus() || GetGlobalRect().HasPoint(GetGlobalMousePosition());
        if (isFocused)
        {
            _idleTimerSeconds = 0f;
        }

        // The timer starts at zero and NavyIdleBg has alpha 0.15, so a new panel first fades up
        // toward 0.85, then drops back to 0.15 after 6 idle seconds.
        float targetAlpha = isFocused || _idleTimerSeconds < 6.0f ? 0.85f : 0.15f;
        var currentBg = _backgroundRect.Color;
        // The lerp factor is delta * 4, so at 60 fps each frame closes about 6.7% of the remaining
        // gap, giving a smooth approach rather than a jump.
        _backgroundRect.Color = new Color(
            currentBg.R, currentBg.G, currentBg.B,
            Mathf.Lerp(currentBg.A, targetAlpha, (float)delta * 4f)
        );
    }

    public override void _UnhandledInput(InputEvent @event)
    {
        // Global keyboard shortcuts:
        // [Tab]   = Cycle next active text channel
        // [Enter] = Open text field to talk
        if (@event is InputEventKey keyEvent && keyEvent.Pressed)
        {
            // Tab cycles channels only while the input field has focus; otherwise the event is
            // left for other nodes.
            if (keyEvent.Keycode == Key.Tab && _inputField.HasFocus())
            {
                CycleNextChannel();
                GetViewport().SetInputAsHandled();
            }
            else if (keyEvent.Keycode == Key.Enter)
            {
                // Enter is always consumed here: the first press focuses the field, and a press
                // while it is focused submits its text.
                HandleEnterKey();
                GetViewport().SetInputAsHandled();
            }
        }
    }

    // ── Chat Logic ────────────────────────────────────────────────────────────
    public void CycleNextChannel()
    {
        // The order is Zone, Faction, Squadron, Trade, Whisper, then back to Zone; SystemBroadcast
        // or any other value also goes to Zone.
        ActiveChannel = ActiveChannel switch
        {
            ChatChannelKind.Zone => ChatChannelKind.Faction,
            ChatChannelKind.Faction => ChatChannelKind.Squadron,
            ChatChannelKind.Squadron => ChatChannelKind.Trade,
            ChatChannelKind.Trade => ChatChannelKind.Whisper,
            _ => ChatChannelKind.Zone
        };
        UpdateTabVisuals();
    }

    public void AddMessage(in ChatMessageRecord record)
    {
        _messages.Add(record);
        _idleTimerSeconds = 0f; // Wake UI
        AppendMessageFormatted(record);
    }

    public void OnPilotCallsignClicked(string callsign)
    {
        ActiveChannel = ChatChannelKind.Whisper;
        UpdateTabVisuals();
        // The caret is moved past the trailing space so the player can type the whisper body
        // straight away.
        _inputField.Text = $"/w {callsign} ";
        _inputField.GrabFocus();
        _inputField.CaretColumn = _inputField.Text.Length;
    }

    // ── Embedded Builder ─────────────────────────────────────────────────────
    private void BuildHierarchy()
    {
        _backgroundRect = new ColorRect
        {
            Color = NavyIdleBg,
            LayoutMode = 1
        };
        _backgroundRect.SetAnchorsPreset(LayoutPreset.FullRect);
        AddChild(_backgroundRect);

        var border = new ReferenceRect
        {
            BorderColor = CyanBorder,
            BorderWidth = 1.0f,
            LayoutMode = 1
        };
        border.SetAnchorsPreset(LayoutPreset.FullRect);
        AddChild(border);

        var inner = new VBoxContainer
        {
            LayoutMode = 1
        };
        inner.SetAnchorsPreset(LayoutPreset.FullRect);
        inner.AddThemeConstantOverride("separation", 4);
        AddChild(inner);

        // 1. Tab Bar
        _tabBar = new HBoxContainer { CustomMinimumSize = new Vector2(0, 24) };
        BuildChannelTabs(_tabBar);
        inner.AddChild(_tabBar);

        // 2. Log Area
        _messageLog = new RichTextLabel
        {
            BbcodeEnabled = true,
            ScrollFollowing = true,
            SizeFlagsVertical = SizeFlags.ExpandFill,
            MouseFilter = MouseFilterEnum.Pass
        };
        // The meta value is the sender callsign pushed in AppendMessageFormatted, so clicking a
        // name in the log switches to a whisper to that pilot.
        _messageLog.MetaClicked += (meta) => OnPilotCallsignClicked(meta.AsString());
        inner.AddChild(_messageLog);

        // 3. Input Row
        _inputField = new LineEdit
        {
            PlaceholderText = "Press [Enter] to transmit... [Tab] cycles channel",
            CustomMinimumSize = new Vector2(0, 28)
        };
        _inputField.TextSubmitted += OnMessageSubmitted;
        inner.AddChild(_inputField);
    }

    private void BuildChannelTabs(HBoxContainer bar)
    {
        // SystemBroadcast gets no tab, so the buttons can never select it.
        foreach (var kind in (Span<ChatChannelKind>)[ChatChannelKind.Zone, ChatChannelKind.Faction, ChatChannelKind.Squadron, ChatChannelKind.Trade, ChatChannelKind.Whisper])
        {
            var tabButton = new Button
            {
                Text = $"[{kind}]",
                FocusMode = FocusModeEnum.None,
                Flat = true
            };
            // foreach gives each iteration its own kind variable, so each button's lambda sets its
            // own channel.
            tabButton.Pressed += () =>
            {
                ActiveChannel = kind;
                UpdateTabVisuals();
            };
            bar.AddChild(tabButton);
        }
        UpdateTabVisuals();
    }

    private void UpdateTabVisuals()
    {
        foreach (var child in _tabBar.GetChildren())
        {
            if (child is Button btn)
            {
                // The match is a substring test on the button text, e.g. "[Trade]" contains
                // "Trade". When ActiveChannel is SystemBroadcast, no button is highlighted.
                bool active = btn.Text.Contains(ActiveChannel.ToString(), StringComparison.OrdinalIgnoreCase);
                btn.Modulate = active ? new Color(0.0f, 0.941f, 1.0f, 1.0f) : new Color(0.6f, 0.7f, 0.8f, 0.6f);
            }
        }
    }

    private void HandleEnterKey()
    {
        if (!_inputField.HasFocus())
        {
            _inputField.GrabFocus();
            return;
        }

        OnMessageSubmitted(_inputField.Text);
    }

    private void OnMessageSubmitted(string text)
    {
        // Blank or whitespace-only text sends nothing and just gives focus back.
        if (string.IsNullOrWhiteSpace(text))
        {
            _inputField.ReleaseFocus();
            return;
        }

        // Only the callsign, channel, timestamp and trimmed body come from the panel; the ids are
        // fixed at 0 and the faction at 1.
        var record = new ChatMessageRecord(
            MessageId: 0,
            SenderClientId: 0,
            SenderCallsign: LocalCallsign,
            SenderFactionId: 1,
            ZoneId: 0,
            SquadronId: 0,
            TargetCallsign: string.Empty,
            Channel: ActiveChannel,
            TimestampUtc: DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            MessageBody: text.Trim()
        );

        MessageSubmitted?.Invoke(record);

        _inputField.Clear();
        _inputField.ReleaseFocus(); // Return focus to space-flight controls immediately
    }

    private void AppendMessageFormatted(in ChatMessageRecord record)
    {
        // A channel value with no case here gets an uncoloured "[Comms]" tag.
        string channelTag = record.Channel switch
        {
            ChatChannelKind.Zone => "[color=#00F0FF][Zone][/color]",
            ChatChannelKind.Faction => "[color=#FFB82E][Faction][/color]",
            ChatChannelKind.Squadron => "[color=#4AF626][Squadron][/color]",
            ChatChannelKind.Trade => "[color=#FFA500][Trade][/color]",
            ChatChannelKind.Whisper => "[color=#D048FF][Whisper][/color]",
            ChatChannelKind.SystemBroadcast => "[color=#FF4444][BROADCAST][/color]",
            _ => "[Comms]"
        };

        _messageLog.AppendText($"{channelTag} ");
        // The meta is pushed before bold, and the two Pops close bold and then meta, so only the
        // callsign is bold and clickable. AddText does not parse BBCode, so the callsign and body
        // show literally, while AppendText renders the coloured channel tag.
        _messageLog.PushMeta(record.SenderCallsign);
        _messageLog.PushBold();
        _messageLog.AddText(record.SenderCallsign);
        _messageLog.Pop();
        _messageLog.Pop();
        _messageLog.AddText($": {record.MessageBody}\n");
    }
}
