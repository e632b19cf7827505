/*
 * Sorts a craft's position against an airspace box into Safe, Warning or Violation, and once the
 * craft has left the box, bends its velocity and spin back toward the inside. Evaluate gets the
 * signed distance and inward normal from AirspaceBounds and picks the state from them.
 * ApplyAirspaceCorrection runs Evaluate and changes the kinematics only on Violation. Both methods
 * keep no state and return new values.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Zones;

public static class AirspaceBoundaryResolver
{
    /// <summary>
    /// Lower bound of the velocity damping factor applied while a craft is outside the airspace.
    /// </summary>
    private const float MinViolationDamping = 0.65f;

    /// <summary>
    /// Angular speed, in radians per second, that the corrective spin blends toward while the craft
    /// is in violation.
    /// </summary>
    private const float ForcedCorrectionTurnRateRadPerSec = 2.5f;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static AirspaceBoundaryEvaluation Evaluate(in AirspaceBounds bounds, in FlightKinematics kinematics)
    {
        float distance = bounds.GetSignedDistanceToBoundary(kinematics.Position);
        Vector3 inwardNormal = bounds.GetInwardBoundaryNormal(kinematics.Position);

        // Farther inside than the warning margin, the normal is reported as zero and no damping
        // applies.
        if (distance > bounds.WarningMarginMeters)
        {
            return new AirspaceBoundaryEvaluation(
                AirspaceBoundaryState.Safe,
                distance,
                Vector3.Zero,
                1.0f,
                false);
        }

        // Inside the box but within the margin; a distance of exactly 0 still counts as Warning,
        // not Violation.
        if (distance >= 0.0f)
        {
            return new AirspaceBoundaryEvaluation(
                AirspaceBoundaryState.Warning,
                distance,
                inwardNormal,
                1.0f,
                false);
        }

        float violationDepth = -distance;
        // Damping falls by 0.005 for each metre outside and stops at 0.65: 10 m out gives 0.95,
        // and 70 m or more gives 0.65.
        float damping = Math.Max(MinViolationDamping, 1.0f - (violationDepth * 0.005f));

        return new AirspaceBoundaryEvaluation(
            AirspaceBoundaryState.Violation,
            distance,
            inwardNormal,
            damping,
            true);
    }

    public static FlightKinematics ApplyAirspaceCorrection(
        in AirspaceBounds bounds,
        in FlightKinematics kinematics,
        float deltaSeconds)
    {
        AirspaceBoundaryEvaluation evaluation = Evaluate(bounds, kinematics);

        if (evaluation.State != AirspaceBoundaryState.Violation)
        {
            return kinematics;
        }

        Vector3 newVelocity = kinematics.LinearVelocity;

        Vector3 velocityTowardExit = -evaluation.InwardNormal;
        float outwardComponent = Vector3.Dot(newVelocity, velocityTowardExit);

        // Only velocity that carries the craft further out is changed; a craft already heading
        // back in keeps its velocity.
        if (outwardComponent > 0.0f)
        {
            // Pushes back along the normal by twice the damped share of the outward speed, then
            // scales the whole vector. With damping 0.9 and 10 m/s outward, the outward part
            // becomes 10 - 2 = 8 and then 7.2.
            newVelocity += evaluation.InwardNormal * (outwardComponent * (1.0f - evaluation.DampingFactor) * 2.0f);
            newVelocity *= evaluation.DampingFactor;
        }

        Vector3 currentFacing = kinematics.Forward;
        Vector3 cross = Vector3.Cross(currentFacing, evaluation.InwardNormal);
        
        Vector3 correctiveAngular = kinematics.AngularVelocity;
        
        // The cross product is near zero when forward lies along the normal, facing straight in or
        // straight out, so no turn axis exists there and the spin is left as it was.
        if (cross.LengthSquared() > 0.0001f)
        {
            Vector3 targetAxis = Vector3.Normalize(cross);
            Vector3 forcedSpin = targetAxis * ForcedCorrectionTurnRateRadPerSec;
            // The blend weight is 4 per second of step, capped at 1: a 1/60 s step moves about
            // 6.7% toward the forced spin, and a step of 0.25 s or more replaces the spin
            // outright.
            correctiveAngular = Vector3.Lerp(correctiveAngular, forcedSpin, Math.Min(1.0f, deltaSeconds * 4.0f));
        }

        // Only the two velocities are replaced; position is left unchanged, so the craft is
        // steered back rather than moved.
        return kinematics with 
        { 
            LinearVelocity = newVelocity, 
            AngularVelocity = correctiveAngular 
        };
    }
}
