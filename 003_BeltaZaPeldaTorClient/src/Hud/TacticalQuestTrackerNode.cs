/*
 * Draws a HUD panel for one tracked quest from a bound QuestCoordinator: a header, the quest
 * title, each objective with its progress count, and a status line. The panel never updates on its
 * own, so the caller binds the coordinator and then calls Refresh whenever progress changes, which
 * makes Godot rerun _Draw.
 */
using Godot;
using System;
using BeltaZa.PeldaTor.Core.Quests;

#nullable enable

namespace BeltaZa.PeldaTor.Client.Hud
{
    [Godot.ScriptPathAttribute("res://Hud/TacticalQuestTrackerNode.cs")]
    public partial class TacticalQuestTrackerNode : Control
    {
        /// <summary>
        /// Null until BindCoordinator runs, and while null _Draw shows only the placeholder line.
        /// </summary>
        private QuestCoordinator? _coordinator;

        private static readonly Color BgColor = new Color(0.04f, 0.08f, 0.14f, 0.85f);
        private static readonly Color CyanBorder = new Color(0.0f, 0.94f, 1.0f, 0.9f);
        private static readonly Color GoldColor = new Color(1.0f, 0.85f, 0.2f, 1.0f);
        private static readonly Color GreenDone = new Color(0.2f, 0.95f, 0.35f, 1.0f);
        private static readonly Color WhiteText = new Color(0.9f, 0.95f, 1.0f, 1.0f);

        public void BindCoordinator(QuestCoordinator coordinator)
        {
            _coordinator = coordinator;
        }

        public override void _Ready()
        {
            CustomMinimumSize = new Vector2(320, 110);
            // Ignore lets mouse input fall through the panel to the controls beneath it.
            MouseFilter = Control.MouseFilterEnum.Ignore;
        }

        public override void _Draw()
        {
            var rect = new Rect2(Vector2.Zero, Size);
            DrawRect(rect, BgColor);
            DrawRect(rect, CyanBorder, false, 1.0f);

            const int padX = 10;
            // Baseline of the next text row: header at 18, title at 34, first objective at 48, and
            // each further objective 14 lower.
            int cursorY = 18;

            // Header
            var headerFont = ThemeDB.FallbackFont;
            DrawString(headerFont, new Vector2(padX, cursorY), "ACTIVE ASSIGNMENTS", HorizontalAlignment.Left, -1, 11, CyanBorder);
            cursorY += 16;

            if (_coordinator == null || _coordinator.ActiveQuestsCount == 0)
            {
                DrawString(headerFont, new Vector2(padX, cursorY), "No active directive loaded", HorizontalAlignment.Left, -1, 10, new Color(0.5f, 0.6f, 0.7f));
                return;
            }

            // Only the quest stored under key 0 is shown, so if the count is nonzero but that key
            // is absent, the panel shows just the header.
            if (_coordinator.ActiveQuests?.TryGetValue(0, out var trackedQuest) == true)
            {
                DrawString(headerFont, new Vector2(padX, cursorY), trackedQuest.Title.ToUpperInvariant(), HorizontalAlignment.Left, -1, 9, new Color(0.5f, 0.6f, 0.7f));
                cursorY += 14;

                // Starts true, so a quest with no objectives shows the complete status.
                bool allComplete = true;
                foreach (var obj in trackedQuest.Objectives)
                {
                    bool complete = obj.IsCompleted;
                    allComplete = allComplete && complete;

                    string bullet = complete ? "◆" : "◇";
                    Color col = complete ? GreenDone : WhiteText;

                    // Unfinished objectives carry the deadline tag, and finished ones drop it and
                    // turn green.
                    string prefix = complete ? "" : "[DEADLINE] ";
                    
                    DrawString(headerFont, new Vector2(padX + 4, cursorY), $"{bullet} {prefix}{obj.Description} {obj.CurrentCount}/{obj.TargetCount}", HorizontalAlignment.Left, -1, 11, col);
                    cursorY += 14;
                }

                cursorY += 4;
                string status = allComplete ? "DIRECTIVE COMPLETE — WARP TO SYSTEM GATE" : "Status: Ongoing Combat Assessment Pending...";
                Color statusCol = allComplete ? GreenDone : GoldColor;
                DrawString(headerFont, new Vector2(padX, cursorY), status, HorizontalAlignment.Left, -1, 10, statusCol);
            }
        }

        /// <summary>
        /// Binding alone does not repaint, so call this after binding and after any quest change.
        /// </summary>
        public void Refresh() => QueueRedraw();
    }
}
