/*
 * Holds the scoreboard's rank-to-title lookup and its shared palette of navy, cyan, amber and
 * white colors.
 */
using BeltaZa.PeldaTor.Core.Combat;
using Godot;

namespace BeltaZa.PeldaTor.Client.Hud;

public static partial class WarScoreboardCanvasPainter
{
    /// <summary>
    /// Ranks 1 to 4 map to named titles. Rank 0 and every value above 4 fall through to "CDT"; for
    /// example, rank 7 yields "CDT".
    /// </summary>
    private static string GetRankTitle(byte rank) => rank switch
    {
        4 => "WARLORD",
        3 => "CMDR",
        2 => "LT",
        1 => "ENS",
        _ => "CDT"
    };

    private static readonly Color NavyPanelColor = new Color(0.039f, 0.078f, 0.141f, 0.92f);
    private static readonly Color CyanPrimaryColor = new Color(0.0f, 0.941f, 1.0f, 0.95f);
    private static readonly Color CyanMutedColor = new Color(0.0f, 0.941f, 1.0f, 0.4f);
    private static readonly Color AmberAccentColor = new Color(1.0f, 0.72f, 0.18f, 0.95f);
    private static readonly Color WhiteText = new Color(0.95f, 0.95f, 0.95f, 0.95f);
}
