/*
 * Mutable wingman pose plus slot-tracking fields that stay at zero or false until set; Forward is
 * local -Z rotated by Orientation.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Squadrons;

public record struct WingmanFormationState(
    uint PilotId,
    Vector3 Position,
    Quaternion Orientation,
    Vector3 IdealSlotPosition = default,
    float DistanceToSlot = 0f,
    float HeadingAlignment = 0f,
    bool IsCoherentInFormation = false)
{
    public readonly Vector3 Forward => Vector3.Transform(-Vector3.UnitZ, Orientation);
}
