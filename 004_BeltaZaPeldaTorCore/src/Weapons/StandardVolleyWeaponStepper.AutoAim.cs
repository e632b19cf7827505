namespace BeltaZa.PeldaTor.Core.Weapons;

using System;
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Radar;

public sealed partial class StandardVolleyWeaponStepper
{
    /// <summary>
    /// Bends the volley toward the lead point of one target, never further from the boresight than
    /// the weapon's auto-aim cone. The forced target is used when it is among the active
    /// candidates; otherwise the active candidate closest to the boresight inside the cone (and
    /// within MaxRangeMeters when that is set) is chosen. With no cone or no target the boresight
    /// comes back unchanged.
    /// </summary>
    private static Vector3 CalculateAutoAimDirection(
        in StandardWeaponSpec spec,
        Vector3 craftNoseWorld,
        Vector3 fireDirection,
        Vector3 craftVelocity,
        ReadOnlySpan<TargetCandidate> targets,
        uint forcedTargetId)
    {
        if (spec.AutoAimAngleRad <= 0.0f || targets.IsEmpty || fireDirection.LengthSquared() <= 0.001f)
        {
            return fireDirection;
        }

        if (!TrySelectAutoAimTarget(in spec, craftNoseWorld, fireDirection, targets, forcedTargetId, out TargetCandidate target))
        {
            return fireDirection;
        }

        // Projectiles inherit the craft velocity, so the lead is solved in the craft's moving
        // frame: the target moves at its velocity minus the craft's.
        Vector3 relativeTargetVelocity = target.Velocity - craftVelocity;
        Vector3 aimPoint = LeadTargetPredictor.TryPredictLeadIntercept(
                craftNoseWorld,
                target.Position,
                relativeTargetVelocity,
                spec.ProjectileSpeed,
                out Vector3 interceptPosition,
                out _)
            ? interceptPosition
            : target.Position;

        Vector3 desiredDirection = aimPoint - craftNoseWorld;
        if (desiredDirection.LengthSquared() <= 0.001f)
        {
            return fireDirection;
        }

        return PredictiveBallisticsSolver.ClampAimDirectionToCone(
            fireDirection,
            Vector3.Normalize(desiredDirection),
            spec.AutoAimAngleRad);
    }

    private static bool TrySelectAutoAimTarget(
        in StandardWeaponSpec spec,
        Vector3 craftNoseWorld,
        Vector3 fireDirection,
        ReadOnlySpan<TargetCandidate> targets,
        uint forcedTargetId,
        out TargetCandidate target)
    {
        if (forcedTargetId != 0)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                if (targets[i].IsActive && targets[i].EntityId == forcedTargetId)
                {
                    target = targets[i];
                    return true;
                }
            }
        }

        Vector3 boresight = Vector3.Normalize(fireDirection);
        float minCos = MathF.Cos(spec.AutoAimAngleRad);
        float maxRangeSquared = spec.MaxRangeMeters * spec.MaxRangeMeters;
        float bestCos = float.NegativeInfinity;
        int bestIndex = -1;

        for (int i = 0; i < targets.Length; i++)
        {
            ref readonly TargetCandidate candidate = ref targets[i];
            if (!candidate.IsActive)
            {
                continue;
            }

            Vector3 toTarget = candidate.Position - craftNoseWorld;
            float distanceSquared = toTarget.LengthSquared();
            if (distanceSquared <= 0.001f || (spec.MaxRangeMeters > 0.0f && distanceSquared > maxRangeSquared))
            {
                continue;
            }

            float cosAngle = Vector3.Dot(boresight, toTarget / MathF.Sqrt(distanceSquared));
            // Ties keep the earlier candidate in span order.
            if (cosAngle >= minCos && cosAngle > bestCos)
            {
                bestCos = cosAngle;
                bestIndex = i;
            }
        }

        target = bestIndex >= 0 ? targets[bestIndex] : default;
        return bestIndex >= 0;
    }
}
