using BeltaZa.Framework.Math;
using BeltaZa.Framework.Netcode;
using BeltaZa.PeldaTor.Core.Control;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Threading.Channels;

namespace BeltaZa.PeldaTor.Core.Npc;

/// <summary>
/// Deterministic station-proximity broker for authoritative NPC interactions and dialogues.
/// Evaluates grounded player avatar distances and facing vectors against NPC vendor stalls.
/// </summary>
public static class NpcProximityBroker
{
    /// <summary>
    /// Negative, so an NPC slightly behind the avatar's facing still passes the dot-product check.
    /// </summary>
    private const float MinForwardDotThreshold = -0.2f;

    /// <summary>
    /// Finds the broker nearest the crosshair: the one whose direction from the camera lies
    /// closest to the camera forward, within the aim cone given by minAimDot (0.85 is a cone of
    /// about 32 degrees), and whose interaction radius reaches the avatar. On a hit the prompt is
    /// filled with that broker; otherwise it is set to None.
    /// </summary>
    public static bool TryFindAimedNpc(
        Vector3 cameraPosition,
        Vector3 cameraForward,
        Vector3 avatarPosition,
        ReadOnlySpan<NpcBrokerDefinition> npcs,
        ref NpcInteractionPrompt prompt,
        float minAimDot)
    {
        prompt = NpcInteractionPrompt.None;
        if (cameraForward.LengthSquared() < 1e-6f)
        {
            return false;
        }

        Vector3 aim = Vector3.Normalize(cameraForward);
        int bestIndex = -1;
        float bestDot = float.NegativeInfinity;
        float bestDistance = float.MaxValue;

        for (int i = 0; i < npcs.Length; i++)
        {
            ref readonly var npc = ref npcs[i];
            float distance = Vector3.Distance(avatarPosition, npc.Position);
            if (distance > npc.InteractionRadiusMeters)
            {
                continue;
            }

            Vector3 toNpc = npc.Position - cameraPosition;
            if (toNpc.LengthSquared() < 1e-6f)
            {
                continue;
            }

            // Ties on the dot go to the first broker in the span.
            float dot = Vector3.Dot(aim, Vector3.Normalize(toNpc));
            if (dot < minAimDot || dot <= bestDot)
            {
                continue;
            }

            bestIndex = i;
            bestDot = dot;
            bestDistance = distance;
        }

        if (bestIndex < 0)
        {
            return false;
        }

        prompt = CreatePrompt(in npcs[bestIndex], bestDistance);
        return true;
    }

    /// <summary>
    /// Finds the nearest broker whose interaction radius reaches the avatar and that is not
    /// behind it (forward dot at least MinForwardDotThreshold). On a hit the prompt is filled with
    /// that broker; otherwise it is set to None.
    /// </summary>
    public static bool TryFindInteractableNpc(
        Vector3 avatarPosition,
        Vector3 avatarForward,
        ReadOnlySpan<NpcBrokerDefinition> npcs,
        ref NpcInteractionPrompt prompt)
    {
        prompt = NpcInteractionPrompt.None;
        Vector3 forward = avatarForward.LengthSquared() > 1e-6f ? Vector3.Normalize(avatarForward) : Vector3.Zero;
        int bestIndex = -1;
        float bestDistance = float.MaxValue;

        for (int i = 0; i < npcs.Length; i++)
        {
            ref readonly var npc = ref npcs[i];
            Vector3 toNpc = npc.Position - avatarPosition;
            float distance = toNpc.Length();
            if (distance > npc.InteractionRadiusMeters || distance >= bestDistance)
            {
                continue;
            }

            // A broker standing on the avatar has no direction and always passes the facing check.
            if (distance > 1e-3f && Vector3.Dot(forward, toNpc / distance) < MinForwardDotThreshold)
            {
                continue;
            }

            bestIndex = i;
            bestDistance = distance;
        }

        if (bestIndex < 0)
        {
            return false;
        }

        prompt = CreatePrompt(in npcs[bestIndex], bestDistance);
        return true;
    }

    private static NpcInteractionPrompt CreatePrompt(in NpcBrokerDefinition npc, float distanceMeters) => new(
        HasTarget: true,
        NpcId: npc.NpcId,
        Name: npc.Name,
        Title: npc.Title,
        Role: npc.Role,
        DistanceMeters: distanceMeters,
        PromptText: npc.EffectivePromptText);
}
