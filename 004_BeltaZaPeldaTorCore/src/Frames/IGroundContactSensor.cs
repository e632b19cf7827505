using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Frames;

/// <summary>
/// Samples the ground beneath a world position.
/// </summary>
public interface IGroundContactSensor
{
    /// <summary>
    /// Called with a world position and returns one sample per query.
    /// </summary>
    GroundContactSample SampleGround(Vector3 worldPosition);
}
