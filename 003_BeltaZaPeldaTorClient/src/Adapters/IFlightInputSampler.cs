using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Client.Adapters;

/// <summary>Client-side adapter that converts raw presentation input into the Core flight command.</summary>
public interface IFlightInputSampler
{
    /// <summary>Samples adapter state for one fixed simulation tick, updates internal smoothing
    /// and neutralisation state, then returns the resulting Core flight command.</summary>
    /// <param name="tick">Authoritative fixed simulation tick counter.</param>
    /// <returns>Latest normalised Core flight command.</returns>
    FlightInput SampleInput(uint tick);
}
