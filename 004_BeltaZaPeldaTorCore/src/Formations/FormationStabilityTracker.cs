using BeltaZa.PeldaTor.Core.Formations;

namespace BeltaZa.PeldaTor.Core.Formations
{
    /// <summary>
    /// Calculates tick-based stability and ramp scale to prevent visual or mechanical flickering.
    /// Ensures active formation tags require continuous execution validation or tracking grace periods.
    /// </summary>
    public sealed class FormationStabilityTracker
    {
        /// <summary>Minimum tick length a shape must persist before displaying active HUD badges.</summary>
        public const int ActivationDelayTicks = 30;

        /// <summary>Allowed duration (ticks) to drop out of alignment before breaking HUD state tag.</summary>
        public const int DeactivationGraceTicks = 60;
        
        /// <summary>
        /// Each tick closes 10% of the gap to the target, so after 30 ticks about 96% of a step
        /// change has been covered.
        /// </summary>
        private const float CoherenceLerpRate = 0.1f;

        private int _consecutiveMatchedTicks;
        private int _graceTicksRemaining;
        private FormationKind _tentativeFormation;
        private FormationKind _activeFormation;
        private float _currentCoherence;

        /// <summary>The actively displayed and applied tactical spatial shape.</summary>
        public FormationKind ActiveFormation => _activeFormation;

        /// <summary>Indicates whether an official active bonus shape is registered.</summary>
        public bool IsFormationActive => _activeFormation != FormationKind.None;

        /// <summary>Slewed visual interpolated alignment index for smooth HUD graphics depletion mapping.</summary>
        public float CurrentCoherence => _currentCoherence;

        /// <summary>The exact net physical multiplier advantage mapped for active target selections.</summary>
        public FormationBuffModifiers EffectiveBuffs => IsFormationActive 
            ? FormationBuffModifiers.ForFormation(_activeFormation) 
            : FormationBuffModifiers.Neutral;

        /// <summary>
        /// Advances state index at network simulation execution rates.
        /// </summary>
        /// <param name="sample">Spatial convergence evaluation telemetry report footprint.</param>
        public void StepTick(in FormationEvaluationResult sample)
        {
            // Slew visual coherence tracking
            float targetCoherence = sample.IsFormationActive ? sample.CoherenceRatio : 0.0f;
            // Coherence is smoothed every tick, including inactive ones, where it decays toward
            // zero rather than dropping at once.
            _currentCoherence += (targetCoherence - _currentCoherence) * CoherenceLerpRate;

            if (sample.IsFormationActive)
            {
                HandleActiveSample(sample.Kind);
            }
            else
            {
                HandleInactiveSample();
            }
        }

        /// <summary>Flushes ramps and state counters back to default neutral baselines.</summary>
        public void Reset()
        {
            _consecutiveMatchedTicks = 0;
            _graceTicksRemaining = 0;
            _tentativeFormation = FormationKind.None;
            _activeFormation = FormationKind.None;
            _currentCoherence = 0.0f;
        }

        private void HandleActiveSample(FormationKind detectedKind)
        {
            // A different detected kind restarts the count, so switching shapes must again hold
            // for the full activation delay.
            if (detectedKind != _tentativeFormation)
            {
                _tentativeFormation = detectedKind;
                _consecutiveMatchedTicks = 1;
            }
            else
            {
                _consecutiveMatchedTicks++;
            }

            // Any active sample refills the grace window, even one for a shape not yet promoted.
            _graceTicksRemaining = DeactivationGraceTicks;

            // A shape takes effect on the 30th consecutive matching tick; an already active shape
            // stays until a new one reaches this count.
            if (_consecutiveMatchedTicks >= ActivationDelayTicks)
            {
                _activeFormation = _tentativeFormation;
            }
        }

        private void HandleInactiveSample()
        {
            // One inactive tick discards activation progress, but the displayed shape survives
            // until grace runs out.
            _consecutiveMatchedTicks = 0;
            _tentativeFormation = FormationKind.None;

            if (_activeFormation != FormationKind.None)
            {
                // Grace counts down first and clears the shape only on the following tick, so
                // deactivation happens on the 61st consecutive inactive tick.
                if (_graceTicksRemaining > 0)
                {
                    _graceTicksRemaining--;
                }
                else
                {
                    _activeFormation = FormationKind.None;
                }
            }
        }
    }
}
