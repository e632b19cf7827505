/*
 * Turns a damage resolution result into a short-lived floating label. It picks the text, colour
 * and size from the hit outcome, adds a FloatingCombatTextNode under the given parent, and then
 * initializes that node at the world position.
 */
using Godot;
using System.Globalization;
using BeltaZa.PeldaTor.Core.Combat;

namespace BeltaZa.PeldaTor.Client.Combat;

public static class FloatingCombatTextManager
{
    private static readonly Color HitColor = new Color(1.0f, 0.95f, 0.85f, 1.0f); // crisp white-gold
    private static readonly Color CritColor = new Color(1.0f, 0.4f, 0.15f, 1.0f); // intense neon orange
    private static readonly Color GlanceColor = new Color(1.0f, 0.7f, 0.3f, 0.9f); // muted orange
    private static readonly Color EvadedColor = new Color(0.0f, 0.94f, 1.0f, 1.0f); // neon cyan

    public static void SpawnDamageText(Node3D parent, Vector3 worldPosition, in DamageResolutionResult result)
    {
        if (parent == null) return;

        string text;
        Color color;
        float scale;

        // The result counts as evaded only when it is neither a hit nor glancing, so a glancing
        // result shows damage even when IsHit is false.
        if (!result.IsHit && !result.IsGlancing)
        {
            text = "EVADED";
            color = EvadedColor;
            scale = 0.9f;
        }
        else
        {
            // Critical is checked before glancing, so a result flagged as both is shown as a crit.
            if (result.IsCritical)
            {
                // The "F0" format with invariant culture rounds to a whole number, so 47.6 becomes
                // "48" with no locale separators.
                text = $"CRIT! {result.TotalDamageDealt.ToString("F0", CultureInfo.InvariantCulture)}";
                color = CritColor;
                scale = 1.35f;
            }
            else if (result.IsGlancing)
            {
                text = $"GLANCE {result.TotalDamageDealt.ToString("F0", CultureInfo.InvariantCulture)}";
                color = GlanceColor;
                scale = 0.85f;
            }
            else
            {
                text = result.TotalDamageDealt.ToString("F0", CultureInfo.InvariantCulture);
                color = HitColor;
                scale = 1.0f;
            }
        }

        var floatingLabel = new FloatingCombatTextNode
        {
            Name = "CombatTextRuntime"
        };
        // The label is added to the tree before Initialize, because Initialize sets
        // GlobalPosition, which Godot can only resolve once the node is inside the tree.
        parent.AddChild(floatingLabel);

        floatingLabel.Initialize(worldPosition, text, color, scale);
    }
}
