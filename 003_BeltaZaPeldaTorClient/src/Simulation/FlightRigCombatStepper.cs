using System.Numerics;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Events;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Radar;
using BeltaZa.PeldaTor.Core.Weapons;

namespace BeltaZa.PeldaTor.Client.Simulation;

/// <summary>
/// Deterministic, engine-agnostic stepper for shooting, sequential tracking state machines,
/// projectile pool progression, and seeker guidance physics loops.
/// </summary>
public sealed class FlightRigCombatStepper
{
    /// <summary>
    /// The bus is owned by the caller; this class only holds the reference and never clears it.
    /// </summary>
    private readonly SimulationEventBus _eventBus;

    // 1. Weapon Infrastructure State
    private StandardWeaponSpec _weaponSpec = StandardWeaponSpec.CreateDefaultVulcan();
    /// <summary>
    /// Heat and overheat state live here as a value that the HUD reads every tick through
    /// WeaponState.
    /// </summary>
    private StandardWeaponState _weaponState = StandardWeaponState.Initial;

    // 2. Tracking / Lock-on Sensor Stack State
    private readonly AdvancedRadarSpec _radarSpec = AdvancedRadarSpec.CreateDefault();
    private RadarLockOnFsmState _radarState = RadarLockOnFsmState.Initial;

    // 3. Simulation Memory Buffers (Zero-Heap allocations)
    private readonly ProjectileSimulationPool _projectilePool = new(capacity: 256);
    /// <summary>
    /// Pool capacities are fixed at construction, so live bullets and missiles can never exceed 256
    /// and 64.
    /// </summary>
    private readonly MissileGuidanceStepper _missileStepper = new(capacity: 64);

    // 4. Damage / Survivability State
    private FrameVitalsState _playerVitals = FrameVitalsState.CreateDefault(4500f, 2200f, 300f, 350f, 150f, 180u);

    // Tunable missile constants
    public float MissileDamage { get; set; } = 280f;
    public float MissileTurnRateRadPerSec { get; set; } = 3.5f;

    /// <summary>
    /// Initializes the combat system stepper with a mounted event bus.
    /// </summary>
    public FlightRigCombatStepper(SimulationEventBus eventBus)
    {
        _eventBus = eventBus;
    }

    // Properties surfaced to client HUD / render bridges
    public StandardWeaponSpec WeaponSpec { get => _weaponSpec; set => _weaponSpec = value; }
    public StandardWeaponState WeaponState => _weaponState;
    public AdvancedRadarSpec RadarSpec => _radarSpec;
    public RadarLockOnFsmState RadarState => _radarState;
    public ProjectileSimulationPool ProjectilePool => _projectilePool;
    public MissileGuidanceStepper MissileStepper => _missileStepper;
    public FrameVitalsState PlayerVitals => _playerVitals;

    /// <summary>
    /// The whole vitals value is replaced, so any change made by the caller is lost unless it is
    /// passed back in here.
    /// </summary>
    public void UpdateVitals(FrameVitalsState vitals) => _playerVitals = vitals;
}
