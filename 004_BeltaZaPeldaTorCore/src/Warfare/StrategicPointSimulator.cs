using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare;

/// <summary>
/// Completely deterministic, Unity-free pure-C# simulator for a Strategic Point Skirmish.
/// Handles shield regeneration, minicore emitter damage absorption, and objective capture.
/// </summary>
public sealed class StrategicPointSimulator
{
    private StrategicPointCoreConfig _config;
    private StrategicPointStateKind _state;
    private ZoneFaction _controllingFaction;
    private ZoneFaction _victoriousFaction;

    private float _currentShield;
    private float _currentHull;
    private uint _remainingTicks;

    // Track on-site damage contributions per faction
    private float _directorateDamageTotal;
    private float _syndicateDamageTotal;

    // Array of 4 Tesla Emitters guarding the core
    private readonly StrategicPointShieldEmitter[] _emitters = new StrategicPointShieldEmitter[TotalEmitterCount];
    private const int TotalEmitterCount = 4;

    public StrategicPointStateKind State => _state;
    public ZoneFaction ControllingFaction => _controllingFaction;
    public ZoneFaction VictoriousFaction => _victoriousFaction;
    public float CurrentShield => _currentShield;
    public float CurrentHull => _currentHull;
    public uint RemainingTicks => _remainingTicks;

    public ReadOnlySpan<StrategicPointShieldEmitter> Emitters => _emitters;

    private const float DeltaTimeSec = 1f / 60f;

    /// <summary>
    /// Initializes the simulator with the specified config and default parameters.
    /// </summary>
    public void Initialize(in StrategicPointCoreConfig config, ZoneFaction initialController = ZoneFaction.BeltaZaDirectorate)
    {
        _config = config;
        _controllingFaction = initialController;
        _victoriousFaction = ZoneFaction.Neutral;

        _state = StrategicPointStateKind.Dormant;
        _currentShield = config.MaxShield;
        _currentHull = config.MaxHull;
        _remainingTicks = config.SkirmishDurationTicks;

        _directorateDamageTotal = 0f;
        _syndicateDamageTotal = 0f;

        InitializeEmitters(config.EmitterMaxHealth);
    }

    /// <summary>
    /// Begins an active Skirmish window.
    /// </summary>
    public void StartSkirmish()
    {
        _state = StrategicPointStateKind.ShieldActive;
        _currentShield = _config.MaxShield;
        _currentHull = _config.MaxHull;
        _remainingTicks = _config.SkirmishDurationTicks;
        _directorateDamageTotal = 0f;
        _syndicateDamageTotal = 0f;
        _victoriousFaction = ZoneFaction.Neutral;

        InitializeEmitters(_config.EmitterMaxHealth);
    }

    /// <summary>
    /// Steps the simulator forward by one sim tick (1 / 60 seconds).
    /// </summary>
    public void StepTick()
    {
        // Only an active or breached skirmish advances; Dormant, Captured and Defended are frozen
        // until StartSkirmish.
        if (_state != StrategicPointStateKind.ShieldActive && _state != StrategicPointStateKind.ShieldBreached)
            return;

        if (_remainingTicks > 0)
        {
            _remainingTicks--;
        }

        // Checked after the decrement, so a duration of N ticks ends on the Nth step and the final
        // tick gets no regen; a zero duration resolves as Defended on the first step.
        if (_remainingTicks == 0)
        {
            _state = StrategicPointStateKind.Defended;
            // Running out the clock always awards the current controller, regardless of damage
            // totals.
            _victoriousFaction = _controllingFaction;
            return;
        }

        // Apply shield regeneration
        StepShieldRegeneration();
    }

    /// <summary>
    /// Applies damage to the core from an external source.
    /// </summary>
    public void ApplyDamageToCore(float damage, ZoneFaction attackingFaction)
    {
        if (_state != StrategicPointStateKind.ShieldActive && _state != StrategicPointStateKind.ShieldBreached)
            return;

        if (damage <= 0f)
            return;

        // Core is protected against damage from its own controlling faction
        if (attackingFaction == _controllingFaction)
            return;

        // Recorded before the shield split, so the full hit counts toward capture credit even when
        // the shield absorbs it all.
        RecordFactionDamage(damage, attackingFaction);

        // Damage flows to shield first
        if (_currentShield > 0f)
        {
            // Despite the name, this is the part the shield absorbs; the rest spills into the hull
            // in the same call. Example: shield 30, damage 100 leaves shield 0 and takes 70 from
            // the hull.
            float overflow = Math.Min(_currentShield, damage);
            _currentShield -= overflow;
            float remainingDamage = damage - overflow;

            if (remainingDamage > 0f)
            {
                _currentHull = Math.Max(0f, _currentHull - remainingDamage);
            }
        }
        else
        {
            _currentHull = Math.Max(0f, _currentHull - damage);
        }

        UpdateCoreStateAfterDamage();
    }

    /// <summary>
    /// Applies damage to a specific Tesla Emitter minicore.
    /// </summary>
    public bool ApplyDamageToEmitter(uint emitterId, float damage, ZoneFaction attackingFaction)
    {
        // An id of 4 or more is rejected before indexing; no skirmish state check is made, so
        // emitters can take damage while Dormant or resolved.
        if (emitterId >= TotalEmitterCount || damage <= 0f)
            return false;

        if (attackingFaction == _controllingFaction)
            return false;

        // Taken by ref so the WithHealth result is written back into the array, not a copy.
        ref StrategicPointShieldEmitter emitter = ref _emitters[(int)emitterId];
        if (!emitter.IsOnline)
            return false;

        emitter = emitter.WithHealth(emitter.CurrentHealth - damage);
        // Only damage actually accepted is credited, and it counts toward the same totals that
        // pick the capturer.
        RecordFactionDamage(damage, attackingFaction);

        return true;
    }

    /// <summary>
    /// Gets a snapshot of the current skirmish state.
    /// </summary>
    public StrategicPointSkirmishState GetSkirmishState()
    {
        return new StrategicPointSkirmishState(
            _state,
            _controllingFaction,
            _currentShield,
            _config.MaxShield,
            _currentHull,
            _config.MaxHull,
            _remainingTicks,
            CountActiveEmitters(),
            _directorateDamageTotal,
            _syndicateDamageTotal,
            _victoriousFaction
        );
    }

    /// <summary>
    /// Gets compact UI/HUD telemetry for strategic point HUD rendering.
    /// </summary>
    public StrategicPointHudTelemetry GetHudTelemetry()
    {
        bool isActive = _state == StrategicPointStateKind.ShieldActive || _state == StrategicPointStateKind.ShieldBreached;
        int activeEmitters = CountActiveEmitters();
        // Same truncating conversion as RemainingSeconds on the state snapshot.
        int remainingSeconds = (int)(_remainingTicks / 60u);
        string statusMessage = StrategicPointStatusFormatter.FormatStatusMessage(_state, _controllingFaction, _victoriousFaction, activeEmitters);

        float shieldRatio = _config.MaxShield > 0f ? Math.Clamp(_currentShield / _config.MaxShield, 0f, 1f) : 0f;
        float hullRatio = _config.MaxHull > 0f ? Math.Clamp(_currentHull / _config.MaxHull, 0f, 1f) : 0f;

        return new StrategicPointHudTelemetry(
            isActive,
            _state,
            _controllingFaction,
            shieldRatio,
            hullRatio,
            remainingSeconds,
            activeEmitters,
            TotalEmitterCount,
            statusMessage
        );
    }

    /// <summary>
    /// Resolves rewards for the given player faction.
    /// </summary>
    public StrategicPointRewardBundle CalculateRewards(ZoneFaction playerFaction)
    {
        return StrategicPointRewardResolver.CalculateRewards(_state, playerFaction, _victoriousFaction);
    }

    private void StepShieldRegeneration()
    {
        int active = CountActiveEmitters();
        // Example: base 10/s, bonus 5/s and 3 emitters online give 25/s, about 0.4167 per tick.
        float totalRegenPerSec = _config.BaseShieldRegenPerSec + (active * _config.EmitterShieldRegenBonusPerSec);
        float regenTick = totalRegenPerSec * DeltaTimeSec;

        // Clamped so regen never exceeds MaxShield; the shield starts at MaxShield anyway.
        _currentShield = Math.Clamp(_currentShield + regenTick, 0f, _config.MaxShield);

        // Recover shield state if breached but shield restores
        if (_currentShield > 0.001f && _state == StrategicPointStateKind.ShieldBreached)
        {
            _state = StrategicPointStateKind.ShieldActive;
        }
    }

    private void UpdateCoreStateAfterDamage()
    {
        // The 0.001 threshold treats float remnants from the subtraction as an empty shield.
        if (_currentShield <= 0.001f && _state == StrategicPointStateKind.ShieldActive)
        {
            _state = StrategicPointStateKind.ShieldBreached;
        }

        // Capture when hull hits zero
        if (_currentHull <= 0.001f)
        {
            _currentHull = 0f;
            _state = StrategicPointStateKind.Captured;
            // Ties go to BeltaZaDirectorate. Damage from factions other than the two tracked ones
            // is never counted, so they cannot be credited with a capture.
            _victoriousFaction = _directorateDamageTotal >= _syndicateDamageTotal
                ? ZoneFaction.BeltaZaDirectorate
                : ZoneFaction.SovereignSyndicate;
            // The capturer becomes the controller, so its later damage is ignored as friendly.
            _controllingFaction = _victoriousFaction;
        }
    }

    private int CountActiveEmitters()
    {
        int count = 0;
        for (int i = 0; i < TotalEmitterCount; i++)
        {
            if (_emitters[i].IsOnline)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Any faction other than the two named ones is silently dropped.
    /// </summary>
    private void RecordFactionDamage(float damage, ZoneFaction faction)
    {
        if (faction == ZoneFaction.BeltaZaDirectorate)
            _directorateDamageTotal += damage;
        else if (faction == ZoneFaction.SovereignSyndicate)
            _syndicateDamageTotal += damage;
    }

    /// <summary>
    /// Resets every emitter to full health and online; ids match array indices, which
    /// ApplyDamageToEmitter relies on.
    /// </summary>
    private void InitializeEmitters(float maxHealth)
    {
        // Offset minicores along the X and Z axes around the hull: [-250, +250] units.
        const float offset = 250f;
        _emitters[0] = new StrategicPointShieldEmitter(0, new System.Numerics.Vector3(-offset, 0f, 0f), maxHealth, maxHealth, true);
        _emitters[1] = new StrategicPointShieldEmitter(1, new System.Numerics.Vector3(offset, 0f, 0f), maxHealth, maxHealth, true);
        _emitters[2] = new StrategicPointShieldEmitter(2, new System.Numerics.Vector3(0f, 0f, -offset), maxHealth, maxHealth, true);
        _emitters[3] = new StrategicPointShieldEmitter(3, new System.Numerics.Vector3(0f, 0f, offset), maxHealth, maxHealth, true);
    }
}
