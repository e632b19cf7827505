/*
 * Declares four private static HUD colours (navy panel, primary cyan, muted cyan with lower alpha,
 * and amber) in a static class with no other members.
 */
using Godot;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Client.Hud;

public static class NavigationRadarCanvasPainter
{
    // HUD colors
    private static readonly Color NavyPanelColor = new(0.039f, 0.078f, 0.141f, 0.88f); // #0A1424
    private static readonly Color CyanPrimaryColor = new(0.0f, 0.941f, 1.0f, 0.95f);   // #00F0FF
    private static readonly Color CyanMutedColor = new(0.0f, 0.941f, 1.0f, 0.28f);
    private static readonly Color AfterburnerAmberColor = new(1.0f, 0.72f, 0.18f, 0.95f); // #FFB82E
}
