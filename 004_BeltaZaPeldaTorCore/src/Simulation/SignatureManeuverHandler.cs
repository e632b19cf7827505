using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Skills;

namespace BeltaZa.PeldaTor.Core.Simulation;

/// <summary>
/// Executes the physical/mechanical frame maneuvers associated with skill signatures.
/// Decouples high-level skill activation from PilotFlightRigSimulator orchestration.
/// </summary>
public static class SignatureManeuverHandler
{
    /// <summary>
    /// Executes the signature mechanical action for a specific skill identifier.
    /// </summary>
    /// <param name="skillId">The skill identifier being activated.</param>
    /// <param name="tickRunner">Canonical fixed-step tick runner managing kinematics states.</param>
    /// <param name="chassis">The frame strategy controller chassis.</param>
    /// <param name="combatStepper">The orthogonal combat stepper managing weapons and vitals.</param>
    public static void Execute(SkillId skillId, FixedTickRunner tickRunner, FrameChassis chassis, FlightRigCombatStepper combatStepper)
    {
        ArgumentNullException.ThrowIfNull(tickRunner);
        ArgumentNullException.ThrowIfNull(chassis);
        ArgumentNullException.ThrowIfNull(combatStepper);

        switch (skillId)
        {
            case SkillId.IFrameSnapTurn180:
            {
                FlightKinematics currentState = tickRunner.CurrentState;
                // Rotates π about the current up axis, reversing heading while keeping the roll
                // plane.
                Quaternion flipQuat = Quaternion.CreateFromAxisAngle(currentState.Up, MathF.PI);
                tickRunner.OverrideCurrentState(currentState with
                {
                    Orientation = Quaternion.Normalize(flipQuat * currentState.Orientation),
                });
                break;
            }

            case SkillId.AFrameSiegeLockout:
                // The result is ignored: if the chassis refuses to toggle, the skill still counts
                // as used.
                chassis.TryToggleGroundSiege();
                break;

            case SkillId.UniversalEmergencyShieldPulse:
            {
                FrameVitalsState currentVitals = combatStepper.PlayerVitals;
                // Restores 35% of max shield, capped at max. For example, with a max of 2200 and
                // 1800 current, the pulse adds 770 and the result is capped to 2200.
                float pulseAmount = currentVitals.MaxShieldPoints * 0.35f;
                combatStepper.UpdateVitals(currentVitals with
                {
                    ShieldPoints = Math.Min(currentVitals.MaxShieldPoints, currentVitals.ShieldPoints + pulseAmount),
                });
                break;
            }
        }
    }
}
