/*
 * Tests for the shared math helpers: combat evasion, hit and mitigation curves with their clamps,
 * step and clamp functions, and quaternion integration. They also cover lead prediction, a PID
 * controller, seeded random generators, analog axis shaping, oriented bounding boxes and a
 * ballistics solver. Each assertion pins one input to an exact or toleranced output, so changing a
 * curve's constants shows up here as a numeric mismatch.
 */
using System.Numerics;
using BeltaZa.Framework.Math;

namespace PeldaTor.Tests.Framework;

public class MathTests
{
    [Fact]
    public void CombatMath_evasion_and_defence_shape_hits_and_damage()
    {
        // 1000 evasion maps to 0.375 effective, so with no accuracy the hit chance is 1 − 0.375 =
        // 0.625.
        float evasion = CombatMath.CalculateEffectiveEvasion(1000f);
        Assert.Equal(0.375f, evasion, 4);
        Assert.Equal(0.625f, CombatMath.CalculateHitProbability(0f, 1000f), 4);
        // Accuracy cancels half of that evasion: 1 - 0.375 * 0.5.
        Assert.Equal(0.8125f, CombatMath.CalculateHitProbability(1000f, 1000f), 4);
        // Defence 1000 mitigates 0.5 * 0.8 = 40%; pierce 0.5 halves the mitigation.
        Assert.Equal(60f, CombatMath.CalculateMitigatedDamage(100f, 1000f, 0f), 3);
        // Pierce 0.5 halves the 40% mitigation to 20%, leaving 80 of 100.
        Assert.Equal(80f, CombatMath.CalculateMitigatedDamage(100f, 1000f, 0.5f), 3);
    }

    [Fact]
    public void CombatMath_clamps_to_floors_and_caps()
    {
        // Negative evasion floors at 0, and huge evasion stays within MaxEffectiveEvasion.
        // Effective pierce is 0 with no pierce or against huge defence. Negative damage yields 0,
        // and zero defence passes damage through unchanged.
        Assert.Equal(0f, CombatMath.CalculateEffectiveEvasion(-5f));
        Assert.True(CombatMath.CalculateEffectiveEvasion(1e9f) <= CombatMath.MaxEffectiveEvasion);
        Assert.Equal(0.5f, CombatMath.CalculateHitProbability(0f, 1e9f, minHitFloor: 0.5f), 4);
        Assert.Equal(0f, CombatMath.CalculateEffectivePierce(0f, 100f));
        Assert.Equal(0f, CombatMath.CalculateEffectivePierce(10f, 1e9f));
        Assert.Equal(0f, CombatMath.CalculateMitigatedDamage(-1f, 100f, 0f));
        Assert.Equal(100f, CombatMath.CalculateMitigatedDamage(100f, 0f, 0f));
    }

    [Fact]
    public void DeterministicMath_moves_clamps_and_integrates()
    {
        // MoveTowards never overshoots: 9 stepping by 3 stops at the target 10, and the vector
        // form moves 2 units along the line.
        Assert.Equal(3f, DeterministicMath.MoveTowards(0f, 10f, 3f));
        Assert.Equal(10f, DeterministicMath.MoveTowards(9f, 10f, 3f));
        Assert.Equal(new Vector3(0, 0, 2), DeterministicMath.MoveTowards(Vector3.Zero, new Vector3(0, 0, 10), 2f));
        // (3, 4) has length 5 and is scaled back to the unit circle; −7 clamps to −1.
        Assert.Equal(1f, DeterministicMath.ClampUnitCircle(new Vector2(3, 4)).Length(), 4);
        Assert.Equal(-1f, DeterministicMath.ClampSymmetricUnit(-7f));

        // Half a turn a second about Y for one second faces the other way.
        Quaternion turned = DeterministicMath.IntegrateLocalAngularVelocity(Quaternion.Identity, new Vector3(0, MathF.PI, 0), 1f);
        // Forward is −Z, so after a half turn it points along +Z.
        Vector3 forward = Vector3.Transform(-Vector3.UnitZ, turned);
        Assert.Equal(1f, forward.Z, 3);
        // Zero angular velocity returns the identity rotation unchanged.
        Assert.Equal(Quaternion.Identity, DeterministicMath.IntegrateLocalAngularVelocity(Quaternion.Identity, Vector3.Zero, 1f));
    }

    [Fact]
    public void LeadTargetPredictor_leads_a_crossing_target_and_refuses_an_outrunning_one()
    {
        // The target is 100 ahead, crossing at 10, with a projectile speed of 100. The intercept
        // leads along +X and lies exactly speed × time from the shooter.
        Assert.True(LeadTargetPredictor.TryPredictLeadIntercept(Vector3.Zero, new Vector3(0, 0, -100), new Vector3(10, 0, 0), 100f, out Vector3 intercept, out float time));
        Assert.True(intercept.X > 0f);
        Assert.Equal(100f * time, intercept.Length(), 2);

        // A target receding at 200 outruns a speed of 100, and a zero projectile speed also gives
        // no solution.
        Assert.False(LeadTargetPredictor.TryPredictLeadIntercept(Vector3.Zero, new Vector3(0, 0, -100), new Vector3(0, 0, -200), 100f, out _, out _));
        Assert.False(LeadTargetPredictor.TryPredictLeadIntercept(Vector3.Zero, new Vector3(0, 0, -100), Vector3.Zero, 0f, out _, out _));
    }

    [Fact]
    public void Pid_drives_towards_the_setpoint_and_clamps_its_output()
    {
        // The gains are proportional 2, integral 1 and derivative 0. The first step with error 1
        // and dt 0.1 gives 2 × 1 + 1 × 0.1 = 2.1. The next step's error of 100 over dt 1 saturates
        // the output at 3 and the integral at its 0.5 limit. A zero dt returns 0.
        var config = new PidConfig(2f, 1f, 0f, IntegralLimit: 0.5f, OutputLimit: 3f);
        var state = PidState.Zero;
        Assert.Equal(2f * 1f + 1f * 0.1f, PidController.Step(config, ref state, 1f, 0f, 0.1f), 4);
        Assert.Equal(3f, PidController.Step(config, ref state, 100f, 0f, 1f));
        Assert.Equal(0.5f, state.IntegralAccumulator);
        Assert.Equal(0f, PidController.Step(config, ref state, 1f, 0f, 0f));

        // The default rig maps a positive X error to positive acceleration and a negative Y error
        // to negative, and leaves Z at exactly 0.
        var rig = AngularPidRig.CreateDefault();
        Vector3 accel = rig.ComputeAngularAcceleration(new Vector3(1, -1, 0), Vector3.Zero, 1f / 60f);
        Assert.True(accel.X > 0f && accel.Y < 0f && accel.Z == 0f);
    }

    [Fact]
    public void Rngs_are_deterministic_per_seed_and_respect_ranges()
    {
        // Equal seeds give equal sequences, and seeds 1 and 2 differ from the first draw.
        var a = new SplitMix64(42);
        var b = new SplitMix64(42);
        Assert.Equal(a.NextUInt64(), b.NextUInt64());
        Assert.NotEqual(new SplitMix64(1).NextUInt64(), new SplitMix64(2).NextUInt64());

        // Seeding from the same seed and tick repeats the sequence, while tick 101 differs from
        // tick 100.
        var x = Xoroshiro128StarStar.CreateFromTick(7, 100);
        var y = Xoroshiro128StarStar.CreateFromTick(7, 100);
        Assert.Equal(x.NextUInt64(), y.NextUInt64());
        Assert.NotEqual(Xoroshiro128StarStar.CreateFromTick(7, 101).NextUInt64(), Xoroshiro128StarStar.CreateFromTick(7, 100).NextUInt64());
        for (int i = 0; i < 1000; i++)
        {
            // The upper bound is exclusive, so (−3, 3) yields −3 to 2, and NextSingle stays below
            // 1.
            int n = x.NextInt32(-3, 3);
            Assert.InRange(n, -3, 2);
            Assert.InRange(x.NextSingle(), 0f, 0.99999994f);
        }
        // An empty range (5, 5) returns its lower bound. Probability 0 never rolls true and 1
        // always does.
        Assert.Equal(5, x.NextInt32(5, 5));
        Assert.False(x.RollProbability(0f));
        Assert.True(x.RollProbability(1f));
        // An all-zero state would only ever yield zeros; the constructor reseeds it.
        Assert.NotEqual(0UL, new Xoroshiro128StarStar(0, 0).NextUInt64());
    }

    [Fact]
    public void AnalogAxisMapper_applies_deadzone_saturation_curve_and_inversion()
    {
        // 0.05 falls inside the default deadzone and maps to 0.
        Assert.Equal(0f, AnalogAxisMapper.MapAxis(0.05f));
        // (0.515 − 0.08) / (0.95 − 0.08) = 0.5, and curve exponent 2 squares it to 0.25. With
        // exponent 1 and inversion the same input gives −0.5.
        Assert.Equal(0.25f, AnalogAxisMapper.MapAxis(0.515f, 0.08f, 0.95f, 2f), 3);
        Assert.Equal(-1f, AnalogAxisMapper.MapAxis(-1f));
        Assert.Equal(-0.5f, AnalogAxisMapper.MapAxis(0.515f, 0.08f, 0.95f, 1f, invert: true), 3);
        // NaN input maps to 0.
        Assert.Equal(0f, AnalogAxisMapper.MapAxis(float.NaN));

        // The diagonal (1, 1) is limited to length 1, a small vector inside the deadzone maps to
        // zero, and invertY flips the sign of Y.
        Vector2 diagonal = AnalogAxisMapper.MapStick2D(new Vector2(1f, 1f));
        Assert.Equal(1f, diagonal.Length(), 3);
        Assert.Equal(Vector2.Zero, AnalogAxisMapper.MapStick2D(new Vector2(0.03f, 0.03f)));
        Assert.True(AnalogAxisMapper.MapStick2D(new Vector2(0f, 0.5f), invertY: true).Y < 0f);
    }

    [Fact]
    public void OrientedBoundingBox_contains_and_intersects_in_its_rotated_frame()
    {
        // The extents act as half-sizes: after the quarter turn the box reaches 4 along Z from
        // −10, so −13 is inside and x = 3 is outside its 1.
        var box = new OrientedBoundingBox(new Vector3(0, 0, -10), new Vector3(4, 1, 1), Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathF.PI / 2));
        // Rotated a quarter turn, the long axis lies along Z.
        Assert.True(box.Contains(new Vector3(0, 0, -13)));
        Assert.False(box.Contains(new Vector3(3, 0, -10)));
        // The ray from the origin enters the box's near face at z = −6, so the distance is 10 − 4
        // = 6. A ray along +Z points away and misses.
        Assert.True(box.IntersectsRay(Vector3.Zero, -Vector3.UnitZ, out float distance));
        Assert.Equal(6f, distance, 3);
        Assert.False(box.IntersectsRay(Vector3.Zero, Vector3.UnitZ, out _));

        // A unit-size centered box moved 5 along X contains 5.5.
        OrientedBoundingBox moved = OrientedBoundingBox.CreateCentered(Vector3.One).TransformBy(new Vector3(5, 0, 0), Quaternion.Identity);
        Assert.True(moved.Contains(new Vector3(5.5f, 0, 0)));
    }

    [Fact]
    public void BallisticsSolver_solves_intercepts_clamps_to_the_cone_and_traces_segments()
    {
        // A static target 100 away with a speed of 50 gives time 2, with the aim straight along
        // +X.
        Assert.True(PredictiveBallisticsSolver.TryCalculateIntercept(Vector3.Zero, Vector3.Zero, new Vector3(100, 0, 0), Vector3.Zero, 50f,
            out Vector3 aim, out Vector3 point, out float time));
        Assert.Equal(2f, time, 3);
        Assert.Equal(Vector3.UnitX, aim);
        Assert.Equal(new Vector3(100, 0, 0), point);

        // A target receding at 500 cannot be reached at 50. The call fails but still returns an
        // aim pointing at the target's current position.
        Assert.False(PredictiveBallisticsSolver.TryCalculateIntercept(Vector3.Zero, Vector3.Zero, new Vector3(100, 0, 0), new Vector3(500, 0, 0), 50f,
            out Vector3 fallbackAim, out _, out _));
        Assert.Equal(Vector3.UnitX, fallbackAim);

        // An aim at +X is pulled back to the edge of a 45° cone around −Z.
        Vector3 clamped = PredictiveBallisticsSolver.ClampAimDirectionToCone(-Vector3.UnitZ, Vector3.UnitX, MathF.PI / 4);
        Assert.Equal(MathF.PI / 4, MathF.Acos(Vector3.Dot(clamped, -Vector3.UnitZ)), 3);

        // The segment passes 0.5 from the centre of the radius-1 sphere. The reported point is at
        // z = −10, level with the centre, rather than where the segment enters the sphere.
        Assert.True(PredictiveBallisticsSolver.TrySegmentSphereIntersection(Vector3.Zero, new Vector3(0, 0, -20), new Vector3(0.5f, 0, -10), 1f, out Vector3 hit));
        Assert.Equal(-10f, hit.Z, 3);
        // The segment ends at −5, short of the sphere centred at −10 with radius 1.
        Assert.False(PredictiveBallisticsSolver.TrySegmentSphereIntersection(Vector3.Zero, new Vector3(0, 0, -5), new Vector3(0, 0, -10), 1f, out _));
    }
}
