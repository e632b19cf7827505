/*
 * Tests channel routing, whisper lookup, word masking, ignore lists and the per-sender token
 * bucket of the chat router. Each test builds a fresh router with three participants. The Send
 * helper fixes the sender as participant 1 and returns the sorted recipient ids together with the
 * sanitized body.
 */
using BeltaZa.PeldaTor.Core.Chat;

namespace PeldaTor.Tests.Core;

public class ChatTests
{
    /// <summary>
    /// Ace and Bolt share the third and fifth values. Ace and Cobra share the fourth, the zone,
    /// which UpdateParticipantZone changes later.
    /// </summary>
    private static ChatRouter CreateRouter()
    {
        var router = new ChatRouter();
        router.RegisterParticipant(new ChatParticipant(1, "Ace", 1, 10, 5));
        router.RegisterParticipant(new ChatParticipant(2, "Bolt", 1, 20, 5));
        router.RegisterParticipant(new ChatParticipant(3, "Cobra", 2, 10, 0));
        return router;
    }

    private static (ChatRouteResult Result, uint[] Recipients, string Body) Send(ChatRouter router, ChatChannelKind channel, long timeMs, string body = "o7", string target = "")
    {
        // The sender id is 1 (Ace) for every send. The recipients are sorted, so the router's
        // delivery order does not affect the asserts.
        var message = new ChatMessageRecord(1, 1, "spoofed", 0, 0, 0, target, channel, timeMs, body);
        var buffer = new uint[8];
        var result = router.TryRouteMessage(in message, buffer, out int written, out var sanitized);
        return (result, buffer[..written].Order().ToArray(), sanitized.MessageBody);
    }

    [Fact]
    public void Router_delivers_each_channel_to_its_members_and_whispers_to_the_target()
    {
        var router = CreateRouter();
        // Sends are a second apart so the rate limiter never interferes.
        Assert.Equal([1u, 3u], Send(router, ChatChannelKind.Zone, 0).Recipients);
        Assert.Equal([1u, 2u], Send(router, ChatChannelKind.Faction, 1000).Recipients);
        Assert.Equal([1u, 2u], Send(router, ChatChannelKind.Squadron, 2000).Recipients);
        Assert.Equal([1u, 2u, 3u], Send(router, ChatChannelKind.Trade, 3000).Recipients);
        // The target "cobra" finds Cobra despite the case, and the whisper also goes back to the
        // sender.
        Assert.Equal([1u, 3u], Send(router, ChatChannelKind.Whisper, 4000, target: "cobra").Recipients);
        Assert.Equal(ChatRouteResult.TargetNotFound, Send(router, ChatChannelKind.Whisper, 5000, target: "Nobody").Result);

        router.UpdateParticipantZone(1, 20);
        // After Ace moves to zone 20, the zone channel reaches Bolt instead of Cobra.
        Assert.Equal([1u, 2u], Send(router, ChatChannelKind.Zone, 6000).Recipients);
    }

    [Fact]
    public void Moderation_masks_banned_words_honours_ignores_and_limits_the_rate()
    {
        var router = CreateRouter();
        Assert.Equal("buy at ********* now", Send(router, ChatChannelKind.Trade, 0, "buy at www.CheapCredits.com/ now").Body);
        // A body of only whitespace is rejected as empty. It is sent at time 0 like the send
        // before it and is still within the burst.
        Assert.Equal(ChatRouteResult.EmptyMessage, Send(router, ChatChannelKind.Trade, 0, "  ").Result);

        // Cobra ignores Ace, written with a different case, so Cobra drops out of Ace's zone
        // message.
        router.ModerationFilter.AddIgnore("Cobra", "ace");
        Assert.Equal([1u], Send(router, ChatChannelKind.Zone, 1000).Recipients);
        var whisper = Send(router, ChatChannelKind.Whisper, 2000, target: "Cobra");
        // A whisper to a target who ignores the sender still reports Success but reaches no one,
        // not even the sender.
        Assert.Equal((ChatRouteResult.Success, 0), (whisper.Result, whisper.Recipients.Length));

        // A burst of five, then one token a second.
        var filter = new ChatModerationFilter();
        for (int i = 0; i < 5; i++) Assert.True(filter.TryConsumeRateLimitToken(9, 10_000));
        // At 10.5 s the bucket has not refilled. By 11 s one token is back, and it is gone after
        // one use.
        Assert.False(filter.TryConsumeRateLimitToken(9, 10_500));
        Assert.True(filter.TryConsumeRateLimitToken(9, 11_000));
        Assert.False(filter.TryConsumeRateLimitToken(9, 11_000));
        // Sender 8 has its own full bucket, unaffected by sender 9.
        Assert.True(filter.TryConsumeRateLimitToken(8, 11_000));
    }
}
