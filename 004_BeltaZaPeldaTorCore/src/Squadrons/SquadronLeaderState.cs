/*
 * Immutable snapshot of a squadron leader's pose and formation; Forward rotates local -Z by
 * Orientation.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Squadrons;

public readonly record struct SquadronLeaderState(
    uint LeaderPilotId,
    Vector3 Position,
    Quaternion Orientation,
    TacticalFormationGeometry Formation)
{
    public Vector3 Forward => Vector3.Transform(-Vector3.UnitZ, Orientation);
}
