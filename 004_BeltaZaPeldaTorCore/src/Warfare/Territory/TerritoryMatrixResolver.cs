/*
 * Advances one territory node's influence ratios and derives its dominant faction and outpost
 * control state, returning a new node value. Pilot presence is applied first, then convoy
 * arrivals, and only then are faction and control recomputed, so the thresholds see the updated
 * ratios.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;
using BeltaZa.PeldaTor.Core.Warfare.CapitalShips;

namespace BeltaZa.PeldaTor.Core.Warfare.Territory;

/// <summary>
/// Authoritative macro-warfare matrix resolver for dynamic territorial control and supply convoy reinforcements.
/// </summary>
public static class TerritoryMatrixResolver
{
    private const float CaptureRatePerSec = 0.05f;
    private const float DeltaTimeSec = 1.0f / 60.0f;

    public static TerritoryNodeState StepNode(
        in TerritoryNodeState node,
        int directoratePilots,
        int syndicatePilots,
        int convoyArrivalsDir,
        int convoyArrivalsSyn)
    {
        float dirInfluence = node.DirectorateInfluenceRatio;
        float synInfluence = node.SyndicateInfluenceRatio;

        // 1. Pilot Presence Influence Shifting
        int pilotDelta = directoratePilots - syndicatePilots;
        if (pilotDelta > 0)
        {
            // Each ratio moves by 0.05/60 per pilot of advantage, capped at four pilots. A 6-to-2
            // lead gives 4 × 0.000833 ≈ 0.0033 per call, gained by one side and lost by the other,
            // each clamped to [0,1].
            dirInfluence = Math.Clamp(dirInfluence + CaptureRatePerSec / 60.0f * Math.Min(pilotDelta, 4), 0.0f, 1.0f);
            synInfluence = Math.Clamp(synInfluence - CaptureRatePerSec / 60.0f * Math.Min(pilotDelta, 4), 0.0f, 1.0f);
        }
        else if (pilotDelta < 0)
        {
            int absDelta = -pilotDelta;
            synInfluence = Math.Clamp(synInfluence + CaptureRatePerSec / 60.0f * Math.Min(absDelta, 4), 0.0f, 1.0f);
            dirInfluence = Math.Clamp(dirInfluence - CaptureRatePerSec / 60.0f * Math.Min(absDelta, 4), 0.0f, 1.0f);
        }

        // 2. Supply Convoy Reinforcements (0.10 influence boost per arrival)
        if (convoyArrivalsDir > 0) dirInfluence = Math.Clamp(dirInfluence + 0.10f * convoyArrivalsDir, 0.0f, 1.0f);
        // Convoys add 0.10 per arrival to their own side only. The other ratio is not reduced, so
        // both can be high at once.
        if (convoyArrivalsSyn > 0) synInfluence = Math.Clamp(synInfluence + 0.10f * convoyArrivalsSyn, 0.0f, 1.0f);

        // 3. Sector Faction Determination
        ZoneFaction dominant = node.ControllingFaction;
        // A side takes the node only at 0.70 or more with a lead above 0.20. A gap under 0.20
        // makes the node Contested. Otherwise the previous faction is kept, so 0.65 against 0.35
        // leaves the owner unchanged.
        if (dirInfluence >= 0.70f && dirInfluence > synInfluence + 0.20f)
        {
            dominant = ZoneFaction.BeltaZaDirectorate;
        }
        else if (synInfluence >= 0.70f && synInfluence > dirInfluence + 0.20f)
        {
            dominant = ZoneFaction.SovereignSyndicate;
        }
        else if (Math.Abs(dirInfluence - synInfluence) < 0.20f)
        {
            dominant = ZoneFaction.Contested;
        }

        // 4. Outpost Control State Transitions
        OutpostControlState control = OutpostControlState.Secured;
        // Control is Secured only when the gap is at least 0.30 and the node is not Contested.
        // Vulnerable is checked last and overrides both when each ratio is under 0.25.
        if (dominant == ZoneFaction.Contested || Math.Abs(dirInfluence - synInfluence) < 0.30f)
        {
            control = OutpostControlState.Contested;
        }
        if (dirInfluence < 0.25f && synInfluence < 0.25f)
        {
            control = OutpostControlState.Vulnerable;
        }

        return new TerritoryNodeState(
            node.ZoneId,
            dominant,
            control,
            dirInfluence,
            synInfluence,
            node.ActiveConvoys,
            node.ActivePatrolFighters,
            node.IsFrontlineBorder);
    }
}
