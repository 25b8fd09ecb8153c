/*
 * Defines JSON-mapped shapes for a chat message and a money amount, where ChatMessage2 can also
 * strip emote spans from its text. StripEmotes collects cheer emotes, and optionally regular
 * emotes, then cuts each span out of a copy of Message and returns the copy.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Twitch.Common.Enums;

public class ChatMessage2
{
    [JsonProperty("internal")] public bool IsInternal { get; set; }
    [JsonProperty("msgId")] public string MessageId { get; set; }
    [JsonProperty("userId")] public string UserId { get; set; }
    [JsonProperty("username")] public string Username { get; set; }
    [JsonProperty("role")] public ViewerRole Role { get; set; }
    [JsonProperty("subscriber")] public bool IsSubscriber { get; set; }
    [JsonProperty("displayName")] public string DisplayName { get; set; }
    [JsonProperty("color")] public string Color { get; set; }
    [JsonProperty("channel")] public string Channel { get; set; }
    [JsonProperty("message")] public string Message { get; set; }
    [JsonProperty("isHighlighted")] public bool IsHighlighted { get; set; }
    [JsonProperty("isMe")] public bool IsMe { get; set; }
    [JsonProperty("isCustomReward")] public bool IsCustomReward { get; set; }
    [JsonProperty("isAnonymous")] public bool IsAnonymous { get; set; }
    [JsonProperty("isReply")] public bool IsReply { get; set; }
    [JsonProperty("reply")] public ChatMessage Reply { get; set; }
    [JsonProperty("bits")] public int Bits { get; set; }
    [JsonProperty("firstMessage")] public bool IsFirstMessage { get; set; }
    /// <summary>
    /// Derived from Bits with no setter, so for example Bits 0 gives false and Bits 100 gives true.
    /// </summary>
    [JsonProperty("hasBits")] public bool HasBits { get => Bits > 0; }

    [JsonProperty("emotes")] public List<Emote> Emotes { get; set; }
    [JsonProperty("cheerEmotes")] public List<CheerEmote> CheerEmotes { get; set; }
    [JsonProperty("badges")] public List<Badge> Badges { get; set; }

    [JsonProperty("monthsSubscribed")] public int MonthsSubscribed { get; set; }
    [JsonProperty("isTest")] public bool IsTest { get; set; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public string StripEmotes(bool shouldIncludeEmotes = false)
    {
        var cleaned = Message;

        var emotes = new List<Emote>();

        // Cheer emotes are always removed; regular emotes are removed only when
        // shouldIncludeEmotes is true.
        emotes.AddRange(CheerEmotes);

        if (shouldIncludeEmotes) emotes.AddRange(Emotes);
        // Sorting by the start index in descending order cuts the latest spans first, so the
        // earlier indices still point at the same text after each removal.
        emotes = emotes.OrderByDescending(e => e._Cn2H8ixBd1zsuWhBF6JhBDVFK9v()).ToList();

        foreach (var emote in emotes)
        {
            // Trimming can shorten the text, so a span that starts past the current end is
            // skipped.
            if (emote._Cn2H8ixBd1zsuWhBF6JhBDVFK9v() >= cleaned.Length) continue;
            var length = emote._sNVenl8z9jrKfC5P2k5l9l6E3Yc() - emote._Cn2H8ixBd1zsuWhBF6JhBDVFK9v() + 1;
            // Also removes the one character after the span when one exists. For example, "hi
            // Kappa there" with a span from 3 to 7 gives length 6 and leaves "hi there".
            if (emote._sNVenl8z9jrKfC5P2k5l9l6E3Yc() + 1 < cleaned.Length) length++;

            try
            {
                cleaned = cleaned.Remove(emote._Cn2H8ixBd1zsuWhBF6JhBDVFK9v(), length).TrimEnd();
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // A span that does not fit the text is logged and skipped, and the loop goes on
                // with the remaining emotes.
                Serilog.Log.Error(ex, $"Error replacing emote: [{emote._p7MYRS6Bub42UAhHIk7HxBvPxBL()}] [{emote._eKB8NdRoqTIuFEzSd0SgkOYUeck()}] in message [{cleaned}]");
            }
        }

        return cleaned;
    }
}

/// <summary>
/// Holds an amount with its currency, exponent and level, read from the matching JSON keys.
/// </summary>
public class MoneyAmount
{
    [JsonProperty("amount")] public int Amount { get; set; }
    [JsonProperty("canonicalAmount")] public int CanonicalAmount { get; set; }
    [JsonProperty("currency")] public string Currency { get; set; }
    [JsonProperty("exponent")] public int Exponent { get; set; }
    [JsonProperty("isSystemMessage")] public bool IsSystemMessage { get; set; }
    [JsonProperty("level")] public int Level { get; set; }
}
