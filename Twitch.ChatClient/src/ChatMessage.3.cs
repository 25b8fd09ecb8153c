/*
 * Models one chat message as mapped to and from JSON by the property names, and can strip emote
 * text from its body. GetPlainMessage takes either the regular or the cheer emote list, orders it
 * by start position, and cuts each emote's span out of Message, logging spans that do not fit the
 * text.
 */
using Newtonsoft.Json;
using Serilog;
using System.Collections.Generic;
using System.Linq;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public class ChatMessage
{
    [JsonProperty("internal")]
    public bool IsInternal { get; set; }
    [JsonProperty("msgId")]
    public string MessageId { get; set; }
    [JsonProperty("userId")]
    public string UserId { get; set; }
    [JsonProperty("username")]
    public string Username { get; set; }
    [JsonProperty("role")]
    public ViewerRole Role { get; set; }
    [JsonProperty("subscriber")]
    public bool IsSubscriber { get; set; }
    [JsonProperty("displayName")]
    public string DisplayName { get; set; }
    [JsonProperty("color")]
    public string Color { get; set; }
    [JsonProperty("channel")]
    public string Channel { get; set; }
    [JsonProperty("message")]
    public string Message { get; set; }
    [JsonProperty("isHighlighted")]
    public bool IsHighlighted { get; set; }
    [JsonProperty("isMe")]
    public bool IsMe { get; set; }
    [JsonProperty("isCustomReward")]
    public bool IsCustomReward { get; set; }
    [JsonProperty("isAnonymous")]
    public bool IsAnonymous { get; set; }
    [JsonProperty("isReply")]
    public bool IsReply { get; set; }
    [JsonProperty("replyTo")]
    public string ReplyTo { get; set; }
    [JsonProperty("bits")]
    public int Bits { get; set; }
    [JsonProperty("firstMessage")]
    public bool IsFirstMessage { get; set; }
    /// <summary>
    /// Derived from Bits, so it is written to JSON but has no setter.
    /// </summary>
    [JsonProperty("hasBits")]
    public bool HasBits => Bits > 0;
    [JsonProperty("emotes")]
    public List<Emote> Emotes { get; set; }
    [JsonProperty("cheerEmotes")]
    public List<CheerEmote> CheerEmotes { get; set; }
    [JsonProperty("badges")]
    public List<Badge> Badges { get; set; }
    [JsonProperty("monthsSubscribed")]
    public int MonthsSubscribed { get; set; }
    [JsonProperty("isTest")]
    public bool IsTest { get; set; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public string GetPlainMessage(bool useCheerEmotes = false)
    {
        var emotes = new List<Emote>();

        if (useCheerEmotes)
        {
            emotes.AddRange(CheerEmotes);
        }
        else
        {
            emotes.AddRange(Emotes);
        }

        // Removing from the highest start index down leaves the lower indices pointing at
        // unchanged text, since each removal shifts only characters after it.
        emotes = emotes.OrderByDescending(b => b.StartIndex).ToList();
        var message = Message;

        foreach (var emote in emotes)
        {
            // EndIndex is inclusive; a following character is also removed when present. For
            // "Kappa hi" with span 0 to 4, length is 5, and because 5 < 8 it becomes 6, leaving
            // "hi".
            var length = emote.EndIndex - emote.StartIndex + 1;

            if (emote.EndIndex + 1 < message.Length)
            {
                length++;
            }

            // Earlier removals and TrimEnd can shorten the message so a start index lies past its
            // end; such emotes are skipped.
            if (emote.StartIndex >= message.Length)
            {
                continue;
            }

            try
            {
                message = message.Remove(emote.StartIndex, length).TrimEnd();
            }
            catch (System.ArgumentOutOfRangeException error)
            {
                // The message stays as it was for this emote and the loop goes on to the next one.
                Log.Error(error, string.Concat("", emote.Name, ": ", emote.Type, "\n\n", message, ""));
            }
        }

        return message;
    }
}
