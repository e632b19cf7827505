using System.Runtime.CompilerServices;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.Control
{
    /// <summary>
    /// Tracks sub-tick timing of discrete input edges and converts them into
    /// deterministic <see cref="SubTickFraction"/> offsets at tick commit.
    ///
    /// Owns virtual tick-duration state and does not depend on Unity APIs.
    /// </summary>
    public sealed class SubTickInputAccumulator
    {
        /// <summary>
        /// Default tick length in microseconds, about one 60 Hz step.
        /// </summary>
        private const ulong DefaultTickDurationUsec = 16_667UL;

        private ulong _lastTickStartUsec;
        private ulong _earliestFireUsec;
        private ulong _earliestManeuverUsec;
        private bool _hasFireEdge;
        private bool _hasManeuverEdge;

        /// <summary>
        /// Initializes accumulator state with a known tick-start timestamp.
        /// </summary>
        public SubTickInputAccumulator(ulong initialTickStartUsec = 0UL)
        {
            _lastTickStartUsec = initialTickStartUsec;
            ResetEdges();
        }

        /// <summary>
        /// Records tick-start timing. Intended for virtual tick scheduler use.
        /// </summary>
        /// <param name="tickStartUsec">Monotonic microsecond timestamp of tick start.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void NotifyTickStart(ulong tickStartUsec)
        {
            _lastTickStartUsec = tickStartUsec;
        }

        /// <summary>
        /// Records one fire-edge timestamp for the active virtual tick window.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RecordFireEdge(ulong eventUsec)
        {
            // Only the earliest edge in a window is kept; later or equal timestamps are ignored,
            // so repeated presses within one tick collapse to the first.
            if (!_hasFireEdge || eventUsec < _earliestFireUsec)
            {
                _earliestFireUsec = eventUsec;
                _hasFireEdge = true;
            }
        }

        /// <summary>
        /// Records one maneuver-action edge timestamp for the active virtual tick window.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void RecordManeuverEdge(ulong eventUsec)
        {
            // Same earliest-wins rule as fire edges, tracked independently so one kind never masks
            // the other.
            if (!_hasManeuverEdge || eventUsec < _earliestManeuverUsec)
            {
                _earliestManeuverUsec = eventUsec;
                _hasManeuverEdge = true;
            }
        }

        /// <summary>
        /// Consumes accumulated discrete edges for one virtual tick and returns
        /// normalized offsets for sub-tick timestamp injection.
        ///
        /// The caller provides the virtual tick timestamp and current render interpolation alpha;
        /// this method performs timing calcs and resets state for the next virtual window.
        /// </summary>
        public void ConsumeForTick(
            ulong tickStartUsec,
            float renderInterpolationAlpha,
            out SubTickFraction fireOffset,
            out SubTickFraction maneuverOffset,
            out SubTickFraction renderedAlpha,
            ulong tickDurationUsec = DefaultTickDurationUsec)
        {
            // The anchor is the later of the passed tick start and the last recorded one, so a
            // caller passing an older timestamp cannot push offsets past the newer window start.
            ulong eventAnchorUsec = tickStartUsec >= _lastTickStartUsec
                ? tickStartUsec
                : _lastTickStartUsec;

            fireOffset = CalculateOffset(_hasFireEdge, _earliestFireUsec, eventAnchorUsec, tickDurationUsec);
            maneuverOffset = CalculateOffset(_hasManeuverEdge, _earliestManeuverUsec, eventAnchorUsec, tickDurationUsec);
            renderedAlpha = SubTickFraction.FromNormalized(renderInterpolationAlpha);

            // Record this tick's start and clear edges only after both offsets are computed, since
            // the calculation reads the previous start and the earliest timestamps.
            _lastTickStartUsec = tickStartUsec;
            ResetEdges();
        }

        /// <summary>
        /// Resets all accumulated state, including the last tick-start timestamp.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Reset()
        {
            // Unlike ConsumeForTick, this also drops the tick-start anchor back to zero.
            _lastTickStartUsec = 0UL;
            ResetEdges();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void ResetEdges()
        {
            _hasFireEdge = false;
            _hasManeuverEdge = false;
            // Timestamps are zeroed along with the flags; the flags alone decide whether a stored
            // timestamp counts.
            _earliestFireUsec = 0UL;
            _earliestManeuverUsec = 0UL;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static SubTickFraction CalculateOffset(
            bool hasEdge,
            ulong eventUsec,
            ulong anchorUsec,
            ulong durationUsec)
        {
            // Edges at or before the anchor, and ticks with no edge, map to a zero offset rather
            // than wrapping the unsigned subtraction below.
            if (!hasEdge || eventUsec <= anchorUsec)
            {
                return SubTickFraction.Zero;
            }

            // With the default 16,667 µs tick, an edge 8,333 µs after the anchor gives elapsed
            // 8,333, roughly half a tick.
            ulong elapsedUsec = eventUsec - anchorUsec;
            return SubTickFraction.FromElapsedMicroseconds(elapsedUsec, durationUsec);
        }
    }
}
