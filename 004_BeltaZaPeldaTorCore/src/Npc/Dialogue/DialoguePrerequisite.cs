using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Npc.Dialogue;

/// <summary>
/// Gating requirements and conditions that determine whether a pilot is able to choose a specific dialogue branch.
/// Value-typed record struct, completely allocation-free and entirely deterministic.
/// </summary>
public readonly record struct DialoguePrerequisite(
    int MinPilotLevel = 1,
    ZoneFaction RequiredFaction = ZoneFaction.Neutral,
    uint RequiredQuestId = 0,
    long RequiredCredits = 0)
{
    /// <summary>Default prerequisite satisfied by any pilot profile at any time.</summary>
    public static DialoguePrerequisite None => default;

    /// <summary>
    /// Evaluates whether the specified pilot progression data and faction standing satisfy these prerequisites.
    /// </summary>
    /// <param name="progression">Zero-allocation pilot progression snapshot.</param>
    /// <param name="pilotFaction">Faction of the pilot attempting to engage with dialogue.</param>
    /// <param name="pilotCredits">Current credit balance of the pilot.</param>
    /// <returns>True if all prerequisites are successfully satisfied; false otherwise.</returns>
    public bool IsSatisfied(in PilotProgressionState progression, ZoneFaction pilotFaction, long pilotCredits)
    {
        // 1. Evaluate Pilot Level requirement
        if (progression.Level < MinPilotLevel)
        {
            // Levels are compared directly, so a MinPilotLevel of 1 is met by any pilot at level 1
            // or above.
            return false;
        }

        // 2. Evaluate Faction affiliation requirement
        if (RequiredFaction != ZoneFaction.Neutral && RequiredFaction != pilotFaction)
        {
            // Neutral on the option means "any faction"; any other value must match the pilot's
            // faction exactly.
            return false;
        }

        // 3. Evaluate Credit requirement (or cost gating)
        if (pilotCredits < RequiredCredits)
        {
            // Credits are only compared here, never deducted, so a pilot with exactly
            // RequiredCredits passes.
            return false;
        }

        // RequiredQuestId is not checked, so it never gates an option in this method.
        return true;
    }
}
