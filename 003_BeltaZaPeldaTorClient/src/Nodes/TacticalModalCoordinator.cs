/*
 * Tracks which overlay panels are shown (pause menu, RPG modals, event hub, quest journal,
 * conflict map) and keeps the touch flight rig in step with them. Every panel reference is
 * optional, and a missing panel counts as closed. Each toggle or close first changes visibility
 * and then calls UpdateTouchRigVisibility, so the rig receives the new IsAnyModalOpen state.
 * HandleEscapeKey closes one panel per press in a fixed priority order and opens or closes the
 * pause menu only when nothing else is open.
 */
using Godot;
using System;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Client.LiveOps;
using BeltaZa.PeldaTor.Core.Control;

namespace BeltaZa.PeldaTor.Client.Nodes;

public sealed class TacticalModalCoordinator
{
    public TacticalPauseMenuNode? PauseMenu { get; }
    public TacticalRpgUiSuite? RpgUi { get; }
    public TacticalEventHubNode? EventHub { get; }
    public VirtualTouchFlightRigNode? TouchRig { get; }
    public TacticalQuestJournalNode? QuestJournal { get; }
    public TacticalConflictMapModalNode? ConflictMap { get; }

    /// <summary>
    /// Raised only from TogglePauseMenu, with the new visibility and the device passed in.
    /// </summary>
    public event Action<bool, InputDeviceType>? PauseMenuToggled;

    public bool IsPauseMenuOpen => PauseMenu?.Visible == true;
    public bool IsRpgModalOpen => RpgUi?.IsAnyModalOpen == true;
    public bool IsEventHubOpen => EventHub?.Visible == true;
    public bool IsQuestJournalOpen => QuestJournal?.IsJournalOpen == true;
    public bool IsConflictMapOpen => ConflictMap?.Visible == true;
    /// <summary>
    /// The RPG suite and journal report their own open state, while the other panels are judged by
    /// Visible.
    /// </summary>
    public bool IsAnyModalOpen => IsPauseMenuOpen || IsRpgModalOpen || IsEventHubOpen || IsQuestJournalOpen || IsConflictMapOpen;

    public TacticalModalCoordinator(
        TacticalPauseMenuNode? pauseMenu = null,
        TacticalRpgUiSuite? rpgUi = null,
        TacticalEventHubNode? eventHub = null,
        VirtualTouchFlightRigNode? touchRig = null,
        TacticalQuestJournalNode? questJournal = null,
        TacticalConflictMapModalNode? conflictMap = null)
    {
        PauseMenu = pauseMenu;
        RpgUi = rpgUi;
        EventHub = eventHub;
        TouchRig = touchRig;
        QuestJournal = questJournal;
        ConflictMap = conflictMap;

        if (QuestJournal != null) {
            // The journal's own close event carries no device, so the rig is updated as if
            // keyboard and mouse were active.
            QuestJournal.JournalClosed += () => UpdateTouchRigVisibility(InputDeviceType.KeyboardMouse);
        }
        if (ConflictMap != null) {
            // Closing from inside the map hides it here, the same result as closing it through
            // Escape or ToggleConflictMap.
            ConflictMap.CloseRequested += () => {
                ConflictMap.Visible = false;
                UpdateTouchRigVisibility(InputDeviceType.KeyboardMouse);
            };
        }
    }

    /// <summary>
    /// Hierarchical Escape handler: closes modals from most specific to least,
    /// otherwise toggles the pause menu. Escape is always consumed.
    /// </summary>
    public bool HandleEscapeKey(InputDeviceType activeDevice = InputDeviceType.KeyboardMouse)
    {
        // 1. Conflict map, then quest journal (nested modals first)
        if (IsConflictMapOpen && ConflictMap is not null) {
            ConflictMap.Visible = false;
            UpdateTouchRigVisibility(activeDevice);
            return true;
        }

        // Example: with the journal and event hub both open, the first Escape hides the journal,
        // the second hides the hub, and the third opens the pause menu.
        if (IsQuestJournalOpen && QuestJournal is not null) {
            QuestJournal.Visible = false;
            UpdateTouchRigVisibility(activeDevice);
            return true;
        }

        // 2. RPG modals (inventory, character sheet, workbench)
        if (IsRpgModalOpen) {
            RpgUi?.CloseAllModals();
            UpdateTouchRigVisibility(activeDevice);
            return true;
        }

        // 3. Event hub
        if (IsEventHubOpen && EventHub is not null) {
            EventHub.Visible = false;
            UpdateTouchRigVisibility(activeDevice);
            return true;
        }

        // 4. Pause menu toggle (either opens or closes)
        TogglePauseMenu(activeDevice);
        // The method always returns true, even without a pause menu, so the caller treats Escape
        // as consumed in every case.
        return true;
    }

    public void TogglePauseMenu(InputDeviceType activeDevice = InputDeviceType.KeyboardMouse)
    {
        // Without a pause menu nothing changes, the rig is not updated and PauseMenuToggled is not
        // raised.
        if (PauseMenu is null) return;

        // Visibility is set before the rig update and the event, so both see the new state.
        bool newVisible = !PauseMenu.Visible;
        PauseMenu.Visible = newVisible;
        if (newVisible) {
            PauseMenu.MoveToFront();
        }

        UpdateTouchRigVisibility(activeDevice);
        PauseMenuToggled?.Invoke(newVisible, activeDevice);
    }

    public void ToggleWorkbench(InputDeviceType activeDevice = InputDeviceType.KeyboardMouse)
    {
        RpgUi?.ToggleWorkbench();
        UpdateTouchRigVisibility(activeDevice);
    }

    public void ToggleCharacterSheet(InputDeviceType activeDevice = InputDeviceType.KeyboardMouse)
    {
        RpgUi?.ToggleCharacterSheet();
        UpdateTouchRigVisibility(activeDevice);
    }

    public void ToggleInventoryGrid(InputDeviceType activeDevice = InputDeviceType.KeyboardMouse)
    {
        RpgUi?.ToggleInventoryGrid();
        UpdateTouchRigVisibility(activeDevice);
    }

    public void ToggleEventHub(InputDeviceType activeDevice = InputDeviceType.KeyboardMouse)
    {
        EventHub?.ToggleVisibility();
        UpdateTouchRigVisibility(activeDevice);
    }

    public void ToggleQuestJournal(InputDeviceType activeDevice = InputDeviceType.KeyboardMouse)
    {
        if (QuestJournal is not null)
        {
            // Opening goes through OpenJournal, while closing only clears Visible and does not
            // call OpenJournal's counterpart.
            if (QuestJournal.Visible)
                QuestJournal.Visible = false;
            else
                QuestJournal.OpenJournal();
        }

        UpdateTouchRigVisibility(activeDevice);
    }

    public void ToggleConflictMap(InputDeviceType activeDevice = InputDeviceType.KeyboardMouse)
    {
        if (ConflictMap is not null) {
            ConflictMap.Visible = !ConflictMap.Visible;
            // Only a newly shown map is raised; hiding it leaves the draw order unchanged.
            if (ConflictMap.Visible) ConflictMap.MoveToFront();
        }
        UpdateTouchRigVisibility(activeDevice);
    }

    public void CloseAllModals(InputDeviceType activeDevice = InputDeviceType.KeyboardMouse)
    {
        // Closes every known panel, including the pause menu, and then updates the rig once.
        if (PauseMenu is not null) PauseMenu.Visible = false;
        RpgUi?.CloseAllModals();
        if (EventHub is not null) EventHub.Visible = false;
        if (QuestJournal is not null) QuestJournal.Visible = false;
        if (ConflictMap is not null) ConflictMap.Visible = false;
        UpdateTouchRigVisibility(activeDevice);
    }

    public void UpdateTouchRigVisibility(InputDeviceType activeDevice)
    {
        // IsAnyModalOpen is read here at call time, which is why callers change visibility first.
        TouchRig?.UpdateVisibility(activeDevice, IsAnyModalOpen);
    }

    public void MoveToFront()
    {
        // Visible panels are raised in this order, so when they share a parent the conflict map
        // ends up on top, then the journal, then the event hub; RPG modals are not moved.
        if (PauseMenu?.Visible == true) PauseMenu.MoveToFront();
        if (EventHub?.Visible == true) EventHub.MoveToFront();
        if (QuestJournal?.Visible == true) QuestJournal.MoveToFront();
        if (ConflictMap?.Visible == true) ConflictMap.MoveToFront();
    }
}
