/*
 * Latency, jitter, loss and duplication settings that NetworkFaultSimulator reads for each
 * enqueued packet, plus three presets.
 */
namespace BeltaZa.Framework.Netcode.Simulation;

public readonly record struct NetworkFaultProfile(float LatencyMs, float JitterMs, float PacketLossRatio, float DuplicationRatio = 0f)
{
    public static NetworkFaultProfile Ideal => new(0f, 0f, 0f, 0f);
    public static NetworkFaultProfile StandardInternet => new(40f, 10f, 0.02f, 0f);
    /// <summary>
    /// Only preset that duplicates packets.
    /// </summary>
    public static NetworkFaultProfile DegradedInternet => new(80f, 20f, 0.05f, 0.01f);
}
