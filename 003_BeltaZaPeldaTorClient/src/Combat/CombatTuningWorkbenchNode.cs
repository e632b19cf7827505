/*
 * Copies the combat coefficients edited in the Inspector onto a bound flight rig's combat stepper
 * and a target dummy. Bind stores both targets and applies the values once, and _Process then
 * reapplies them every frame, so edits made while the game runs take effect at once. A target left
 * unbound is skipped by the null checks.
 */
using Godot;
using BeltaZa.PeldaTor.Client.Simulation;

namespace BeltaZa.PeldaTor.Client.Combat;

/// <summary>
/// Development tuning workbench. Place inside rig scene to expose coefficients as Inspector-level exports.
/// </summary>
public partial class CombatTuningWorkbenchNode : Node
{
    [Export] public float PrimaryWeaponDamage { get; set; } = 48.0f;
    [Export] public float PrimaryReattackTimeSeconds { get; set; } = 0.10f;
    [Export] public float PrimaryProjectileSpeed { get; set; } = 850.0f;

    [Export] public float SecondaryMissileDamage { get; set; } = 320.0f;
    /// <summary>
    /// Entered in degrees per second for easier editing, then converted to radians when it is
    /// applied.
    /// </summary>
    [Export] public float SecondaryMissileTurnRateDegPerSec { get; set; } = 90.0f;

    [Export] public float DummyHealthPool { get; set; } = 100_000f;
    [Export] public float DummyDefenseRating { get; set; } = 300.0f;
    [Export] public float DummyEvasionRating { get; set; } = 150.0f;

    private OryxCradleFlightRigController? _rig;
    private TargetDummyDroneNode? _dummy;

    public void Bind(OryxCradleFlightRigController rig, TargetDummyDroneNode dummy)
    {
        _rig = rig;
        _dummy = dummy;
        ApplyTuning();
    }

    public override void _Process(double delta)
    {
        ApplyTuning();
    }

    private void ApplyTuning()
    {
        if (_dummy != null)
        {
            _dummy.MaxHealthPool = DummyHealthPool;
            _dummy.DefenseRating = DummyDefenseRating;
            _dummy.EvasionRating = DummyEvasionRating;
        }

        if (_rig != null)
        {
            // The `with` expression builds a new spec that keeps the stepper's other fields and
            // replaces only these three, so the assignment below is what makes the change take
            // effect.
            var weapon = _rig.CombatStepper.WeaponSpec with
            {
                Damage = PrimaryWeaponDamage,
                ReattackTimeSeconds = PrimaryReattackTimeSeconds,
                ProjectileSpeed = PrimaryProjectileSpeed
            };
            _rig.CombatStepper.WeaponSpec = weapon;

            _rig.CombatStepper.MissileDamage = SecondaryMissileDamage;
            // DegToRad(1) is radians per degree, so the default 90 deg/s becomes about 1.571
            // rad/s.
            _rig.CombatStepper.MissileTurnRateRadPerSec = SecondaryMissileTurnRateDegPerSec * Mathf.DegToRad(1.0f);
        }
    }
}
