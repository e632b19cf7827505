using System;
using System.Collections.Generic;

namespace BeltaZa.PeldaTor.Core.Chat;

/// <summary>
/// Content filtering module masking links and cheat-related keywords,
/// managing ignore lists and executing per-client token-bucket rate-limiting controls.
/// </summary>
public sealed class ChatModerationFilter
{
    private readonly Dictionary<uint, PilotRateLimiterState> _rateLimiters = new();
    /// <summary>
    /// Ignore lists are keyed and searched case-insensitively, so "Ace" and "ACE" share one list.
    /// </summary>
    private readonly Dictionary<string, HashSet<string>> _ignoreLists = new(StringComparer.OrdinalIgnoreCase);

    private static readonly string[] MaskedKeywords = new[]
    {
        "http://", "https://", "www.", ".com/", ".net/", ".org/", ".io/",
        "discord.gg/", "cheatengine", "speedhack", "aimbot", "buygold", "cheapcredits"
    };

    private const double MaxBucketCapacity = 5.0;
    private const double RefillRatePerSecond = 1.0;

    /// <summary>
    /// Consumes one token from the pilot's bucket (burst of 5, refilled at 1 token per second).
    /// Returns false if no token is available.
    /// </summary>
    public bool TryConsumeRateLimitToken(uint clientId, long currentTimestampMs)
    {
        if (!_rateLimiters.TryGetValue(clientId, out var state))
        {
            // A new pilot's first message is always allowed and leaves 4 of 5 tokens, the same as
            // charging a full bucket.
            state = new PilotRateLimiterState(MaxBucketCapacity - 1.0, currentTimestampMs);
            _rateLimiters[clientId] = state;
            return true;
        }

        // Clamped so that a timestamp earlier than the last refill never removes tokens.
        long elapsedMs = Math.Max(0L, currentTimestampMs - state.LastRefillTimestampMs);
        double refillTokens = (elapsedMs / 1000.0) * RefillRatePerSecond;
        double updatedTokens = Math.Min(MaxBucketCapacity, state.Tokens + refillTokens);

        if (updatedTokens < 1.0)
        {
            // The refilled fraction and new timestamp are stored even on refusal, so partial
            // credit builds up. Empty at 0 ms gives 0.5 at 500 ms, then 1.0 at 1000 ms, which
            // allows one more.
            _rateLimiters[clientId] = new PilotRateLimiterState(updatedTokens, currentTimestampMs);
            return false;
        }

        _rateLimiters[clientId] = new PilotRateLimiterState(updatedTokens - 1.0, currentTimestampMs);
        return true;
    }

    /// <summary>
    /// Replaces detected unauthorized URLs or cheat-related keywords with asterisks.
    /// </summary>
    public static string MaskSensitiveContent(string message)
    {
        // Null, empty and whitespace-only input all come back as an empty string.
        if (string.IsNullOrWhiteSpace(message))
        {
            return string.Empty;
        }

        string filtered = message;
        foreach (string keyword in MaskedKeywords)
        {
            // Each search restarts from the start of the string, so text joined around a
            // replacement is checked again. Keywords are applied in array order.
            int index = filtered.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
            while (index >= 0)
            {
                filtered = filtered.Substring(0, index) + "***" + filtered.Substring(index + keyword.Length);
                index = filtered.IndexOf(keyword, StringComparison.OrdinalIgnoreCase);
            }
        }

        return filtered;
    }

    /// <summary>
    /// Adds the target to the issuer's ignore list, blocking messages between the two.
    /// </summary>
    public void AddIgnore(string issuerCallsign, string targetCallsign)
    {
        if (string.IsNullOrWhiteSpace(issuerCallsign) || string.IsNullOrWhiteSpace(targetCallsign))
        {
            return;
        }

        if (!_ignoreLists.TryGetValue(issuerCallsign, out var ignoredSet))
        {
            ignoredSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            _ignoreLists[issuerCallsign] = ignoredSet;
        }

        // Adding a target that is already present changes nothing.
        ignoredSet.Add(targetCallsign);
    }

    public bool RemoveIgnore(string issuerCallsign, string targetCallsign)
    {
        if (string.IsNullOrWhiteSpace(issuerCallsign) || string.IsNullOrWhiteSpace(targetCallsign))
        {
            return false;
        }

        if (_ignoreLists.TryGetValue(issuerCallsign, out var ignoredSet))
        {
            // The issuer's set is kept even when this leaves it empty.
            return ignoredSet.Remove(targetCallsign);
        }

        return false;
    }

    /// <summary>
    /// Returns true if either callsign has added the other to their blacklist.
    /// </summary>
    public bool IsIgnoredBidirectional(string callsignA, string callsignB)
    {
        if (string.IsNullOrWhiteSpace(callsignA) || string.IsNullOrWhiteSpace(callsignB))
        {
            return false;
        }

        if (_ignoreLists.TryGetValue(callsignA, out var setA) && setA.Contains(callsignB))
        {
            return true;
        }

        if (_ignoreLists.TryGetValue(callsignB, out var setB) && setB.Contains(callsignA))
        {
            return true;
        }

        return false;
    }

    private readonly record struct PilotRateLimiterState(double Tokens, long LastRefillTimestampMs);
}
