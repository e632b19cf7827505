/*
 * Draws a centered modal for the active frame role's skill tree, with unspent points in the
 * header, branch columns, prerequisite links, node cards and a ten-slot action bar preview.
 * SetState stores the progression, pilot state and role, then requests a redraw; _Draw reads only
 * those fields. Left clicks are hit-tested with the same centered origin and GetNodeRect geometry
 * used for drawing, so layout changes must stay matched in both paths. A click on a card selects
 * it and tries to buy a rank. The control starts hidden, and the close box hides it again.
 */
using System;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Skills;

namespace BeltaZa.PeldaTor.Client.Nodes;

using Godot;

using Client.Hud;

public sealed partial class TacticalSkillTreeModalNode : Control
{
    /// <summary>
    /// Both _Draw and HandleClick center the modal with these sizes.
    /// </summary>
    private const float ModalWidth = 760.0f;
    private const float ModalHeight = 520.0f;

    private static readonly Color NavyBg = new Color(0.039f, 0.078f, 0.141f, 0.96f);
    private static readonly Color CyanBorder = new Color(0f, 0.941f, 1f, 0.9f);
    private static readonly Color AmberAccent = new Color(1f, 0.72f, 0.18f, 0.95f);
    private static readonly Color DimTextColor = new Color(0.55f, 0.65f, 0.75f, 0.85f);
    private static readonly Color WhiteTextColor = new Color(0.95f, 0.98f, 1f, 0.95f);
    private static readonly Color GoldColor = new Color(1f, 0.85f, 0.2f, 0.95f);
    private static readonly Color LineIlluminated = new Color(0f, 0.941f, 1f, 0.7f);
    private static readonly Color LineDormant = new Color(0.2f, 0.3f, 0.4f, 0.4f);

    /// <summary>
    /// While null, the header shows 0 SP, every rank reads 0, no card is upgradable and the bar
    /// shows only empty slots.
    /// </summary>
    private PilotSkillTreeProgression? _skillProgression;
    /// <summary>
    /// Kept in a mutable field because it is passed by ref to CanUpgradeSkill and by in to
    /// TryUpgradeSkill.
    /// </summary>
    private PilotProgressionState _pilotProgression;
    private FrameRole _activeRole;
    /// <summary>
    /// The selection survives SetState calls, so it stays highlighted after a role or state change
    /// if the same skill is drawn.
    /// </summary>
    private SkillId _selectedSkill = SkillId.None;

    public Action? CloseRequested { get; set; }

    public override void _Ready()
    {
        // Stop keeps clicks on this full-rect control from reaching controls behind it.
        MouseFilter = MouseFilterEnum.Stop;
        Visible = false;
        SetAnchorsPreset(LayoutPreset.FullRect);
    }

    public void SetState(PilotSkillTreeProgression? progression, in PilotProgressionState pilotState, FrameRole role)
    {
        _skillProgression = progression;
        _pilotProgression = pilotState;
        _activeRole = role;
        QueueRedraw();
    }

    public override void _GuiInput(InputEvent @event)
    {
        // Only left-button presses count; releases and other buttons are ignored.
        if (@event is InputEventMouseButton m && m.Pressed && m.ButtonIndex == MouseButton.Left)
        {
            HandleClick(m.Position);
        }
    }

    public override void _Draw()
    {
        Vector2 vpSize = GetViewportRect().Size;
        // For a 1280x720 viewport, origin is (260, 100).
        Vector2 origin = (vpSize - new Vector2(ModalWidth, ModalHeight)) * 0.5f;
        Rect2 rect = new Rect2(origin, new Vector2(ModalWidth, ModalHeight));

        HudReadabilityRenderer.DrawGlassBackingPlate(this, rect);
        DrawRect(rect, CyanBorder, false, 1.5f);

        Font font = ThemeDB.FallbackFont;
        DrawHeader(font, origin);
        DrawBranches(font, origin);
        DrawActionBarPreview(font, origin);
    }

    private void DrawHeader(Font font, Vector2 origin)
    {
        // A null progression shows 0.
        int sp = _skillProgression?.UnallocatedSkillPoints ?? 0;
        string title = $"TACTICAL OS // COMBAT SKILL MATRIX — {_activeRole.ToString().ToUpperInvariant()}";
        string spLabel = $"UNSPENT SP: {sp}";

        HudReadabilityRenderer.DrawHighContrastText(this, font, origin + new Vector2(16, 26), title, CyanBorder, 13);
        HudReadabilityRenderer.DrawHighContrastText(this, font, origin + new Vector2(570, 26), spLabel, AmberAccent, 12);
        // Visual close affordance directly on header toolbar
        HudReadabilityRenderer.DrawHighContrastText(this, font, origin + new Vector2(732, 26), "[X]", WhiteTextColor, 12);
    }

    /// <summary>
    /// Clicks on the [X] close the modal; a click on a node card selects it and, when a point can
    /// be spent on it, buys one rank.
    /// </summary>
    private void HandleClick(Vector2 position)
    {
        Vector2 origin = (GetViewportRect().Size - new Vector2(ModalWidth, ModalHeight)) * 0.5f;

        // The [X] label is drawn at origin+(732, 26); its hit box covers the glyphs around that
        // baseline.
        var closeRect = new Rect2(origin.X + 726, origin.Y + 10, 30, 22);
        if (closeRect.HasPoint(position))
        {
            CloseRequested?.Invoke();
            // The callback runs first, then the modal hides itself, whatever the handler does.
            Visible = false;
            AcceptEvent();
            return;
        }

        // The first card containing the point wins.
        ReadOnlySpan<SkillTreeNodeDescriptor> tree = SkillTreeLayoutCatalog.GetTreeForRole(_activeRole);
        for (int i = 0; i < tree.Length; i++)
        {
            if (!GetNodeRect(origin, tree[i]).HasPoint(position))
            {
                continue;
            }

            _selectedSkill = tree[i].SkillId;
            // The upgrade result is discarded, so the card is selected and redrawn even when no
            // rank is bought.
            _skillProgression?.TryUpgradeSkill(tree[i].SkillId, in _pilotProgression, _activeRole, out _);
            AcceptEvent();
            QueueRedraw();
            return;
        }
    }

    /// <summary>
    /// Draws the active role's tree: one column per branch with its title, a link from each node
    /// to its prerequisite (lit once the prerequisite rank is reached), then the node cards on top.
    /// </summary>
    private void DrawBranches(Font font, Vector2 origin)
    {
        ReadOnlySpan<SkillTreeNodeDescriptor> tree = SkillTreeLayoutCatalog.GetTreeForRole(_activeRole);

        foreach (SkillBranchKind branch in Enum.GetValues<SkillBranchKind>())
        {
            // Columns are placed by the enum's integer value at 245 px steps. Value 2 starts at
            // origin.X+510, and its 230 px cards end at origin.X+740, inside the 760 width.
            float columnX = origin.X + 20 + ((int)branch) * 245;
            HudReadabilityRenderer.DrawHighContrastText(this, font, new Vector2(columnX, origin.Y + 58), branch.ToString().ToUpperInvariant(), AmberAccent, 10);
        }

        for (int i = 0; i < tree.Length; i++)
        {
            if (tree[i].PrerequisiteSkill == SkillId.None)
            {
                continue;
            }

            // This linear search finds the prerequisite's descriptor. Only the first match draws a
            // link, because of the break.
            for (int j = 0; j < tree.Length; j++)
            {
                if (tree[j].SkillId != tree[i].PrerequisiteSkill)
                {
                    continue;
                }

                Rect2 parent = GetNodeRect(origin, tree[j]);
                Rect2 child = GetNodeRect(origin, tree[i]);
                int prerequisiteRank = _skillProgression?.GetSkillRank(tree[j].SkillId) ?? 0;
                // A link is lit once the parent's rank reaches the child's required rank; with no
                // progression, it is lit only when that requirement is 0 or less.
                Color lineColor = prerequisiteRank >= tree[i].PrerequisiteRank ? LineIlluminated : LineDormant;
                // Runs from the bottom center of the parent card to the top center of the child
                // card.
                DrawLine(
                    new Vector2(parent.Position.X + parent.Size.X * 0.5f, parent.Position.Y + parent.Size.Y),
                    new Vector2(child.Position.X + child.Size.X * 0.5f, child.Position.Y),
                    lineColor,
                    2.0f);
                break;
            }
        }

        // Cards are drawn after the links so they cover the line ends.
        for (int i = 0; i < tree.Length; i++)
        {
            DrawNodeCard(font, origin, tree[i]);
        }
    }

    private void DrawNodeCard(Font font, Vector2 origin, in SkillTreeNodeDescriptor node)
    {
        Rect2 rect = GetNodeRect(origin, node);
        int currentRank = _skillProgression?.GetSkillRank(node.SkillId) ?? 0;
        bool canUpgrade = _skillProgression?.CanUpgradeSkill(node.SkillId, ref _pilotProgression, _activeRole) ?? false;
        bool isSelected = _selectedSkill == node.SkillId;

        // The lookup result is not checked; the card uses whatever def holds afterwards.
        RoleSkillCatalog.TryGetSkill(node.SkillId, out var def);

        // Draw card border based state
        Color borderColor = isSelected ? GoldColor : canUpgrade ? AmberAccent : currentRank > 0 ? CyanBorder : DimTextColor;
        DrawRect(rect, NavyBg, true);
        DrawRect(rect, borderColor, false, isSelected ? 2.0f : 1.0f);

        // For example, rank 2 of max 3 shows "R2/3", and rank 3 shows "MAX".
        string rankStr = currentRank >= def.MaxRank ? "MAX" : $"R{currentRank}/{def.MaxRank}";
        Color rankColor = currentRank >= def.MaxRank ? GoldColor : currentRank > 0 ? CyanBorder : DimTextColor;

        HudReadabilityRenderer.DrawHighContrastText(this, font, new Vector2(rect.Position.X + 8, rect.Position.Y + 16), def.Name, WhiteTextColor, 10);
        HudReadabilityRenderer.DrawHighContrastText(this, font, new Vector2(rect.Position.X + rect.Size.X - 44, rect.Position.Y + 16), rankStr, rankColor, 9);

        // F0 rounds cost and cooldown to whole numbers.
        string costStr = $"{def.SpCost:F0} SP | {def.CooldownSeconds:F0}s CD";
        HudReadabilityRenderer.DrawHighContrastText(this, font, new Vector2(rect.Position.X + 8, rect.Position.Y + 34), costStr, DimTextColor, 9);
    }

    private void DrawActionBarPreview(Font font, Vector2 origin)
    {
        // The bar row starts 48 px above the modal's bottom edge, and its slots are 32 px tall.
        float y = origin.Y + ModalHeight - 48;
        HudReadabilityRenderer.DrawHighContrastText(this, font, new Vector2(origin.X + 16, y + 22), "BAR:", AmberAccent, 10);

        for (int i = 0; i < 10; i++)
        {
            // Slots are 68 px apart and 62 px wide; slot 9 starts at origin.X+668 and ends at
            // origin.X+730.
            float x = origin.X + 56 + i * 68;
            Rect2 slotRect = new Rect2(x, y, 62, 32);
            DrawRect(slotRect, NavyBg, true);
            DrawRect(slotRect, CyanBorder, false, 1.0f);

            SkillId bound = _skillProgression?.GetActionBarSlot(i) ?? SkillId.None;
            // An empty slot shows its 1-based number, and a bound skill shows at most the first
            // six characters of its enum name.
            string label = bound == SkillId.None ? $"[{i + 1}]" : bound.ToString().Substring(0, Math.Min(6, bound.ToString().Length));
            HudReadabilityRenderer.DrawHighContrastText(this, font, new Vector2(slotRect.Position.X + 4, slotRect.Position.Y + 20), label, WhiteTextColor, 9);
        }
    }

    private static Rect2 GetNodeRect(Vector2 origin, in SkillTreeNodeDescriptor node)
    {
        float columnX = origin.X + 20 + ((int)node.Branch) * 245;
        // Tier 1 sits at origin.Y+70 and tier 2 at origin.Y+155; each 44 px card leaves a 41 px
        // gap for the links.
        float rowY = origin.Y + 70 + (node.Tier - 1) * 85;
        return new Rect2(columnX, rowY, 230, 44);
    }
}
