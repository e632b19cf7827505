using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames.States;

/// <summary>
/// Air-to-Ground bombing state parameterized for weapon proxy: BAWOO.
/// Locks the turret/radar to point at projected ground impact coordinates
/// and manages bomb allocation.
/// </summary>
public sealed class AirBombingBawooState : IFrameTacticalState
{
    /// <summary>
    /// Standard gravity used for the drop-time solve; changing it shifts every predicted impact
    /// point.
    /// </summary>
    private const float GravityMetersPerSecSq = 9.81f;
    private const float MinFallTimeEpsilon = 0.05f;
    private const int DefaultSalvoCapacity = 6;
    private const float BombReleaseIntervalSeconds = 0.1f;

    private int _bombsRemaining;
    private float _releaseTimer;
    private bool _isSalvoActive;

    /// <summary>Construct exported bombing state.</summary>
    public AirBombingBawooState()
    {
        // Sharing Reset keeps a fresh instance identical to a reset one: a full magazine, an idle
        // rack and a zero timer.
        Reset();
    }

    /// <summary>Behavioral kind identity tag.</summary>
    public TacticalStateKind Kind => TacticalStateKind.AirBombingBawoo;

    /// <summary>Remaining bombs in the loaded weapons magazine.</summary>
    public int BombsRemaining => _bombsRemaining;

    /// <summary>True when the bomb rack release loop is firing.</summary>
    public bool IsSalvoActive => _isSalvoActive;

    /// <summary>
    /// Reloads the bombing magazine capacity.
    /// </summary>
    public void ReloadSalvo(int capacity = DefaultSalvoCapacity)
    {
        // The capacity is stored as given, so zero leaves the rack unable to fire and a negative
        // value behaves the same, because release needs a count above zero.
        _bombsRemaining = capacity;
        // A zero timer makes the first bomb drop on the very first tick the trigger is held.
        _releaseTimer = 0f;
        _isSalvoActive = false;
    }

    /// <summary>
    /// Solves ballistic intersection and locks turret pitch.
    /// </summary>
    public FlightKinematics ApplyTacticalOverride(
        in FlightKinematics previousState,
        in FlightKinematics postLocomotionState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        ref FrameTacticalContext tacticalContext)
    {
        // 1. Solve ballistic ground intersection projection
        Vector3 impactPointWorld = CalculateGroundImpactPoint(in postLocomotionState, in groundContact);

        // 2. Compute turret targeting quaternion looking down at impact point
        Quaternion turretOrientation = CalculateBombSightOrientation(in postLocomotionState, in impactPointWorld);

        // 3. Process salvo release timers based on trigger input
        StepSalvoRelease(in input, fixedDeltaTimeSeconds);

        // 4. Dampen angular velocity for stabilized hover
        Vector3 stabilizedOmega = postLocomotionState.AngularVelocity * 0.7f;
        // The 0.7 factor is applied every tick, so spin decays geometrically, for example to about
        // 0.34 of its value after three ticks.
        FlightKinematics modifiedState = postLocomotionState with { AngularVelocity = stabilizedOmega };

        // 5. Write bombing flags
        tacticalContext = tacticalContext with
        {
            ActiveStateKind = TacticalStateKind.AirBombingBawoo,
            TurretWorldOrientation = turretOrientation,
            BombingImpactPointWorld = impactPointWorld,
            IsBombingReticleProjected = true,
            BombingSalvoRemaining = _bombsRemaining,
            HasEvasiveImmunityFrames = false
        };

        return modifiedState;
    }

    /// <summary>Resets bombing state.</summary>
    public void Reset()
    {
        _bombsRemaining = DefaultSalvoCapacity;
        _releaseTimer = 0f;
        _isSalvoActive = false;
    }

    private static Vector3 CalculateGroundImpactPoint(
        in FlightKinematics kinematics,
        in GroundContactSample groundContact)
    {
        // float.MinValue acts as a "no ground sample" marker, and in that case the ground is taken
        // to sit at height zero.
        float groundHeight = groundContact.GroundHeightMeters > float.MinValue
            ? groundContact.GroundHeightMeters
            : 0.0f;

        float altitudeDrop = kinematics.Position.Y - groundHeight;
        // Drops of 0.5 m or less skip the lead solve and aim straight down, which also covers a
        // craft below the sampled ground with a negative drop.
        if (altitudeDrop <= 0.5f)
        {
            // Aircraft is already at or below ground level, impact point is vertical below
            return new Vector3(kinematics.Position.X, groundHeight, kinematics.Position.Z);
        }

        // Time of flight = sqrt(2 * height / g)
        float timeSeconds = MathF.Sqrt(2.0f * altitudeDrop / GravityMetersPerSecSq);
        // With g = 9.81 this floor only takes effect for drops under about 1.2 cm, which the 0.5 m
        // check above already excludes.
        if (timeSeconds < MinFallTimeEpsilon)
        {
            timeSeconds = MinFallTimeEpsilon;
        }

        // Horizontal lead ignores drag and uses only the current velocity; for example, 100 m/s
        // over a 4.5 s fall (100 m drop) leads by about 450 m.
        float impactX = kinematics.Position.X + kinematics.LinearVelocity.X * timeSeconds;
        float impactZ = kinematics.Position.Z + kinematics.LinearVelocity.Z * timeSeconds;

        return new Vector3(impactX, groundHeight, impactZ);
    }

    private static Quaternion CalculateBombSightOrientation(
        in FlightKinematics kinematics,
        in Vector3 impactPoint)
    {
        Vector3 directionToImpact = impactPoint - kinematics.Position;
        // A zero-length direction cannot be normalized, so the hull attitude is kept as it is.
        if (directionToImpact.LengthSquared() <= 0.001f)
        {
            return kinematics.Orientation;
        }

        Vector3 targetForward = Vector3.Normalize(directionToImpact);
        Vector3 referenceUp = kinematics.Up;
        // When the target is almost parallel to up, their cross product collapses, so the craft's
        // forward is used as the reference axis instead.
        if (MathF.Abs(Vector3.Dot(targetForward, referenceUp)) > 0.95f)
        {
            referenceUp = kinematics.Forward;
        }

        Vector3 right = Vector3.Normalize(Vector3.Cross(referenceUp, targetForward));
        Vector3 up = Vector3.Cross(targetForward, right);

        // The rows are right, up and the negated forward, so the sight looks along local -Z.
        Matrix4x4 lookMatrix = new Matrix4x4(
            right.X, right.Y, right.Z, 0f,
            up.X, up.Y, up.Z, 0f,
            -targetForward.X, -targetForward.Y, -targetForward.Z, 0f,
            0f, 0f, 0f, 1f);

        return Quaternion.CreateFromRotationMatrix(lookMatrix);
    }

    private void StepSalvoRelease(in FlightInput input, float dt)
    {
        if (input.IsSecondaryFireHeld && _bombsRemaining > 0)
        {
            _isSalvoActive = true;
            _releaseTimer -= dt;
            // The timer goes negative before it refills, which paces drops at one per interval; a
            // tick longer than 0.1 s still drops only one bomb.
            if (_releaseTimer <= 0f)
            {
                _bombsRemaining--;
                _releaseTimer = BombReleaseIntervalSeconds;
            }
        }
        else
        {
            // The timer is kept when the trigger is released, so a leftover countdown delays the
            // next press by what remained of it.
            _isSalvoActive = false;
        }
    }
}
