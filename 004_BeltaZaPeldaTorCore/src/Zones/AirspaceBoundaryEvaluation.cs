/*
 * Holds the result of one airspace boundary check: the state, the signed distance, the inward
 * normal, the velocity damping and whether a forced turn applies.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Zones;

public readonly record struct AirspaceBoundaryEvaluation(
    AirspaceBoundaryState State,
    float DistanceToBoundaryMeters,
    Vector3 InwardNormal,
    float DampingFactor,
    bool RequiresForcedTurn);
