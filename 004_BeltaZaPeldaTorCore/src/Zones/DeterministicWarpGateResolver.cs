/*
 * Carries a craft through a warp gate. The registry maps the source zone and gate to the paired
 * destination zone and gate. The craft then reappears at a dispersed point around the destination
 * gate, moving along that gate's forward direction. If any step fails, the method returns false
 * with a failed result.
 */
using System;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Zones;

public sealed class DeterministicWarpGateResolver : IWarpGateResolver
{
    public bool TryResolveTransit(
        ZoneRegistry registry,
        uint sourceZoneId,
        uint sourceGateId,
        in FlightKinematics currentKinematics,
        float rollAngleRad,
        float pitchOffsetRad,
        float radialFraction,
        out WarpTransitResult result)
    {
        // Assigned first so that every early return hands back the failed value.
        result = WarpTransitResult.Failed;

        if (registry == null)
        {
            return false;
        }

        if (!registry.TryResolveWarpTransit(sourceZoneId, sourceGateId, out ZoneDefinition destinationZone, out WarpGateDefinition destinationGate))
        {
            return false;
        }

        System.Numerics.Vector3 dispersedPos = destinationGate.CalculateDispersedExitPosition(
            destinationGate.Position,
            destinationGate.Orientation,
            rollAngleRad,
            pitchOffsetRad,
            radialFraction);

        float arrivalSpeed = currentKinematics.LinearVelocity.Length();
        // The arrival speed is kept but raised to the gate's minimum, and the direction is
        // replaced by the gate's forward. For example, 30 m/s into a gate with a 45 m/s minimum
        // leaves the gate at 45 m/s.
        float actualSpeed = Math.Max(arrivalSpeed, destinationGate.MinEntrySpeedMps);
        
        System.Numerics.Vector3 boostedVelocity = destinationGate.Forward * actualSpeed;

        // The tick advances by one, the spin is cleared and the specific energy carries over
        // unchanged.
        FlightKinematics destinationKinematics = new FlightKinematics(
            currentKinematics.Tick + 1,
            dispersedPos,
            destinationGate.Orientation,
            boostedVelocity,
            System.Numerics.Vector3.Zero,
            currentKinematics.SpecificEnergy);

        WarpTransitState destinationState = WarpTransitState.EnterDestinationGrace(destinationGate.GateId);

        result = new WarpTransitResult(
            true,
            sourceZoneId,
            sourceGateId,
            destinationZone.ZoneId,
            destinationGate.GateId,
            destinationKinematics,
            destinationState);

        return true;
    }
}
