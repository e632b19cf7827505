using System.Diagnostics.CodeAnalysis;
using BeltaZa.PeldaTor.Core.Frames.Strategies;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames;

/// <summary>
/// Immutable catalog of all available frame propulsion strategies.
/// Allows simulation systems to enumerate and select combat frame models.
/// </summary>
public sealed class FrameStrategyCatalog : IFrameStrategyCatalog
{
    /// <summary>
    /// This array is owned by the catalog and filled by copying, so later changes to the caller's
    /// span do not affect it. It is never empty, which the wrap-around and fallback in
    /// GetNextStrategy depend on.
    /// </summary>
    private readonly IFlightLocomotionStrategy[] _strategies;

    /// <summary>
    /// Initializes a new instance of the <see cref="FrameStrategyCatalog"/> class.
    /// </summary>
    /// <param name="strategies">Collection of locomotion strategies to register.</param>
    public FrameStrategyCatalog(params ReadOnlySpan<IFlightLocomotionStrategy> strategies)
    {
        // GetNextStrategy indexes element 0 and takes a modulo by the length, so an empty catalog
        // would fail there; it is rejected here instead.
        if (strategies.IsEmpty)
        {
            throw new ArgumentException("Strategy catalog cannot be empty.", nameof(strategies));
        }

        // The span is copied into an owned array because a span cannot be stored in a class field.
        _strategies = new IFlightLocomotionStrategy[strategies.Length];
        for (var index = 0; index < strategies.Length; index++)
        {
            var item = strategies[index];
            // Each entry is checked so that later Role lookups never dereference null; one null
            // entry aborts construction as a whole. Duplicate roles are not rejected, and a lookup
            // only ever reaches the first of them.
            ArgumentNullException.ThrowIfNull(item, nameof(item));
            _strategies[index] = item;
        }
    }

    /// <summary>
    /// Creates a catalog pre-populated with all four standard V1 roster strategies directly targeting preset hull profiles.
    /// </summary>
    /// <param name="interceptorProfile">Optional hull profile override for Interceptor.</param>
    /// <param name="assaultHybridProfile">Optional hull profile override for AssaultHybrid.</param>
    /// <param name="bomberProfile">Optional hull profile override for Bomber.</param>
    /// <param name="supportVtolProfile">Optional hull profile override for SupportVtol.</param>
    /// <returns>A fully populated frame strategy catalog.</returns>
    public static FrameStrategyCatalog CreateDefaultRoster(
        FlightHullProfile? interceptorProfile = null,
        FlightHullProfile? assaultHybridProfile = null,
        FlightHullProfile? bomberProfile = null,
        FlightHullProfile? supportVtolProfile = null)
    {
        // The order of this list sets the GetNextStrategy cycle as Interceptor, Bomber,
        // SupportVtol, AssaultHybrid, then back to Interceptor. Reordering it changes which frame
        // a caller cycles to next.
        return new FrameStrategyCatalog(
        [
            interceptorProfile.HasValue
                ? new InterceptorLocomotionStrategy(interceptorProfile.Value)
                : new InterceptorLocomotionStrategy(),
            bomberProfile.HasValue
                ? new BomberLocomotionStrategy(bomberProfile.Value)
                : new BomberLocomotionStrategy(),
            supportVtolProfile.HasValue
                ? new SupportVtolLocomotionStrategy(supportVtolProfile.Value)
                : new SupportVtolLocomotionStrategy(),
            assaultHybridProfile.HasValue
                ? new AssaultHybridLocomotionStrategy(assaultHybridProfile.Value)
                : new AssaultHybridLocomotionStrategy()
        ]);
    }

    /// <inheritdoc />
    public bool TryGetStrategy(FrameRole role, [NotNullWhen(true)] out IFlightLocomotionStrategy? strategy)
    {
        // The first strategy with a matching role wins.
        for (var index = 0; index < _strategies.Length; index++)
        {
            if (_strategies[index].Role == role)
            {
                strategy = _strategies[index];
                return true;
            }
        }

        // The out value is null on failure, which fits the NotNullWhen(true) contract.
        strategy = null;
        return false;
    }

    /// <inheritdoc />
    public IFlightLocomotionStrategy GetNextStrategy(FrameRole currentRole)
    {
        // -1 marks that the role was not found in the catalog.
        var index = -1;
        for (var i = 0; i < _strategies.Length; i++)
        {
            if (_strategies[i].Role == currentRole)
            {
                index = i;
                break;
            }
        }

        // An unregistered role restarts the cycle at the first strategy instead of throwing.
        if (index < 0)
        {
            return _strategies[0];
        }

        // The modulo wraps the last strategy back to the first; with 4 entries, index 3 gives (3 +
        // 1) % 4 = 0.
        var nextIndex = (index + 1) % _strategies.Length;
        return _strategies[nextIndex];
    }
}
