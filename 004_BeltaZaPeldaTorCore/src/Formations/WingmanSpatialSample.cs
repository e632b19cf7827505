using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Formations
{
    /// <summary>
    /// Lightweight spatial snapshot of a single squadron member.
    /// </summary>
    /// <param name="PilotId">Unique instance identification link token.</param>
    /// <param name="Position">Global absolute planar Cartesian vector in meters.</param>
    /// <param name="Velocity">Instantaneous velocity vector mapping direction in meters per second.</param>
    /// <param name="Orientation">Absolute orientation quaternion mapping heading alignment.</param>
    /// <param name="IsActive">Whether the node is currently participating inside active telemetry snapshots.</param>
    public readonly record struct WingmanSpatialSample(
        uint PilotId,
        Vector3 Position,
        Vector3 Velocity,
        Quaternion Orientation,
        bool IsActive
    )
    {
        /// <summary>Calculates forward heading direction vector derived from spatial quaternion orientation.</summary>
        public Vector3 Forward => Vector3.Transform(-Vector3.UnitZ, Orientation);

        /// <summary>Extracts the absolute kinematic speed magnitude in meters per second.</summary>
        public float SpeedMetersPerSecond => Velocity.Length();
    }
}
