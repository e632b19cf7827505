using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Formations
{
    /// <summary>
    /// Structured define representing an anchor coordinate inside a specific tactical flight shape.
    /// </summary>
    /// <param name="SlotIndex">Discrete index organization dimension position.</param>
    /// <param name="LocalOffsetMeters">Relative planar vector anchor placement in leader local space.</param>
    /// <param name="ToleranceRadiusMeters">Maximum allowed offset displacement deviation tolerance window in meters.</param>
    public readonly record struct FormationTemplateSlot(
        int SlotIndex,
        Vector3 LocalOffsetMeters,
        float ToleranceRadiusMeters
    )
    {
        /// <summary>
        /// Determines whether a specific relative offset point falls within target slot tolerance constraints.
        /// </summary>
        /// <param name="offset">Candidate relative point offset mapping vector.</param>
        /// <returns>True if contained within tolerance bounds; otherwise false.</returns>
        public bool ContainsOffset(Vector3 offset)
        {
            // Squared distances avoid a square root; the tolerance is a sphere, so vertical error
            // counts the same as horizontal.
            float distSq = (offset - LocalOffsetMeters).LengthSquared();
            return distSq <= (ToleranceRadiusMeters * ToleranceRadiusMeters);
        }
    }
}
