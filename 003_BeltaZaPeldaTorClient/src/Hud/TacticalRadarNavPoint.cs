using System.Numerics;

namespace BeltaZa.PeldaTor.Client.Hud
{
    /// <summary>
    /// Represents a strategic navigation target plotted on the tactical radar grid.
    /// Supports warp gate vectors.
    /// </summary>
    public readonly record struct TacticalRadarNavPoint(
        uint Id,
        string Label,
        Vector3 WorldPosition,
        bool IsWarpGate
    );
}
