/*
 * Draws a three-slot skill bar centered along the bottom of the viewport and turns left clicks on
 * a slot into activation requests. UpdateState caches the role, skill tree, energy and tick, then
 * queues a redraw. _Draw and _GuiInput compute the same slot geometry from the viewport size, so
 * the drawn boxes and the hit areas line up.
 */
using Godot;
using System;
using BeltaZa.PeldaTor.Core.Skills;
using BeltaZa.PeldaTor.Core.Simulation;
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Scannable bottom-center skill action bar mapped to the current frame chassis role.
/// Visualizes slot availability, cooldown progress bars, and point energy costs.
/// </summary>
public partial class TacticalSkillBarNode : Control
{
    /// <summary>
    /// These defaults hold until the first UpdateState. While _skills is null nothing is drawn, yet
    /// clicks are still hit-tested against the default role's slots.
    /// </summary>
    private FrameRole _activeRole = FrameRole.SupportVtol;
    private PilotSkillTreeState? _skills;
    private float _currentEnergy;
    private uint _currentTick;

    /// <summary>
    /// Raised with the clicked slot's skill id. The click is accepted even when no handler is set.
    /// </summary>
    public Action<SkillId>? SkillActivationRequested { get; set; }

    private static readonly Color NavyBgColor = new(0.039f, 0.078f, 0.141f, 0.88f);
    private static readonly Color CyanBorderColor = new(0.00f, 0.941f, 1.00f, 0.90f);
    private static readonly Color AmberCooldownColor = new(1.00f, 0.72f, 0.18f, 0.95f);
    private static readonly Color DimmedColor = new(0.50f, 0.60f, 0.70f, 0.50f);
    private static readonly Color TextWhiteColor = new(0.95f, 0.98f, 1.00f, 0.95f);

    public override void _Ready()
    {
        // Clicks this control does not accept travel on to its parent.
        MouseFilter = MouseFilterEnum.Pass;
    }

    public void UpdateState(FrameRole activeRole, PilotSkillTreeState skills, float currentEnergy, uint currentTick)
    {
        _activeRole = activeRole;
        _skills = skills;
        _currentEnergy = currentEnergy;
        _currentTick = currentTick;
        // Called every tick; the redraw runs later on a frame using the cached values.
        QueueRedraw();
    }

    public override void _GuiInput(InputEvent @event)
    {
        if (@event is InputEventMouseButton btn && btn.Pressed && btn.ButtonIndex == MouseButton.Left)
        {
            var skillIds = GetSkillsForRole(_activeRole);
            var viewportSize = GetViewportRect().Size;
            // Slots are 105 wide with a 10 gap, a 115 stride, and the last gap is dropped. For
            // three slots the bar is 335 wide; on a 1920-wide viewport it starts at x 792.5, 56
            // above the bottom, leaving 12 below each 44-high slot.
            float barWidth = skillIds.Length * 115f - 10f;
            Vector2 barStart = new Vector2((viewportSize.X - barWidth) * 0.5f, viewportSize.Y - 56f);

            for (int i = 0; i < skillIds.Length; i++)
            {
                var slotPos = barStart + new Vector2(i * 115f, 0f);
                var slotRect = new Rect2(slotPos, new Vector2(105f, 44f));

                // btn.Position is local to this control, while the rects come from the viewport
                // size. Hits therefore line up only while the control sits at the viewport origin.
                if (slotRect.HasPoint(btn.Position))
                {
                    SkillActivationRequested?.Invoke(skillIds[i]);
                    // Accepting stops propagation. Break is enough because the slots do not
                    // overlap.
                    AcceptEvent();
                    break;
                }
            }
        }
    }

    public override void _Draw()
    {
        if (_skills == null)
        {
            return;
        }

        var skillIds = GetSkillsForRole(_activeRole);
        var viewportSize = GetViewportRect().Size;
        float barWidth = skillIds.Length * 115f - 10f;
        Vector2 barStart = new Vector2((viewportSize.X - barWidth) * 0.5f, viewportSize.Y - 56f);
        Font font = ThemeDB.FallbackFont;

        for (int i = 0; i < skillIds.Length; i++)
        {
            var skillId = skillIds[i];
            // A skill missing from the catalog leaves an empty gap but keeps the others in place,
            // so badge [n] still matches slot n.
            if (!RoleSkillCatalog.TryGetSkill(skillId, out var definition))
            {
                continue;
            }

            var slotPos = barStart + new Vector2(i * 115f, 0f);
            var slotRect = new Rect2(slotPos, new Vector2(105f, 44f));

            // Cooldown takes priority over energy: amber while cooling down, cyan when energy
            // covers the cost, dimmed otherwise. For example, energy 25 against a cost of 30 is
            // dimmed.
            bool onCooldown = _skills.IsOnCooldown(skillId, _currentTick);
            bool canActivate = _currentEnergy >= definition.EnergyCost;
            Color accentBorder = onCooldown ? AmberCooldownColor : (canActivate ? CyanBorderColor : DimmedColor);

            // 1. Background and rim
            DrawRect(slotRect, NavyBgColor);
            DrawRect(slotRect, accentBorder, false, 1.5f);

            // 2. Hotkey badge
            string hotkeyStr = $"[{i + 1}]";
            // Badges are one-based, so slot 0 reads [1].
            DrawString(font,
                slotPos + new Vector2(6f, 15f),
                hotkeyStr,
                HorizontalAlignment.Left,
                -1,
                11,
                accentBorder,
                TextServer.JustificationFlag.Kashida | TextServer.JustificationFlag.WordBound);

            // 3. Title
            DrawString(font,
                slotPos + new Vector2(26f, 15f),
                definition.Name,
                HorizontalAlignment.Left,
                -1,
                10,
                TextWhiteColor,
                TextServer.JustificationFlag.Kashida | TextServer.JustificationFlag.WordBound);

            // 4. Cooldown or Cost meter
            if (onCooldown)
            {
                // Shown with one decimal in invariant culture, so 4.06 seconds reads "CD 4.1s"
                // whatever the locale.
                float remaining = _skills.GetCooldownRemainingSeconds(skillId, _currentTick);
                string cdText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "CD {0:F1}s", remaining);
                DrawString(font,
                    slotPos + new Vector2(6f, 34f),
                    cdText,
                    HorizontalAlignment.Left,
                    -1,
                    11,
                    AmberCooldownColor,
                    TextServer.JustificationFlag.Kashida | TextServer.JustificationFlag.WordBound);
            }
            else
            {
                // The cost is shown without decimals, so 45 reads "45 SP". Its colour follows
                // canActivate.
                string costText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F0} SP", definition.EnergyCost);
                DrawString(font,
                    slotPos + new Vector2(6f, 34f),
                    costText,
                    HorizontalAlignment.Left,
                    -1,
                    11,
                    canActivate ? CyanBorderColor : DimmedColor,
                    TextServer.JustificationFlag.Kashida | TextServer.JustificationFlag.WordBound);
            }
        }
    }

    /// <summary>
    /// Duplicate of the suite's mapping; both must list the same skills in the same order.
    /// </summary>
    private static SkillId[] GetSkillsForRole(FrameRole role)
    {
        return role switch
        {
            FrameRole.SupportVtol => [SkillId.MFrameMedicalTether, SkillId.MFrameSquadronBuffAura, SkillId.MFrameEmpJammingWave],
            FrameRole.Interceptor => [SkillId.IFrameFrenzy, SkillId.IFrameDecoyFlare, SkillId.IFrameOverdriveThrust],
            FrameRole.AssaultHybrid => [SkillId.AFrameDefenseDome, SkillId.AFrameCaterpillarOverdrive, SkillId.AFrameArtilleryBarrage],
            FrameRole.Bomber => [SkillId.BFrameCarpetBombing, SkillId.BFrameCarpetSweep, SkillId.BFrameHeavyFlakMine],
            _ => [SkillId.MFrameMedicalTether, SkillId.MFrameSquadronBuffAura, SkillId.MFrameEmpJammingWave],
        };
    }
}
