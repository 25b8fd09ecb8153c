/*
 * Chat message model whose properties map to JSON keys through Newtonsoft attributes.
 * StripEmotesFromMessage cuts the character ranges of either the regular or the cheer emotes out
 * of MessageText and returns the remaining text, leaving the stored text unchanged.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public class ChatMessage3
{
    public ChatMessage3()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string StripEmotesFromMessage(bool useCheerEmotes = false)
    {
        int LengthToRemove;
        List<Emote> EmoteList = new List<Emote>();

        // Only one list is used per call; the chosen list must be non-null, since AddRange throws
        // on null.
        if (!useCheerEmotes)
        {
            EmoteList.AddRange(this.Emotes);
        }
        else
        {
            EmoteList.AddRange(this.CheerEmotes);
        }
        // Removing the highest start index first keeps the indices of earlier emotes valid after
        // each cut.
        EmoteList = EmoteList.OrderByDescending(item => item.StartIndex).ToList();
        string TextWithoutEmotes = this.MessageText;
        foreach (Emote emote in EmoteList)
        {
            // EndIndex is inclusive, and one more character is removed when text follows the
            // emote, e.g. "Kappa hi" with Kappa at 0–4 gives 5, then 6, leaving "hi".
            LengthToRemove = emote.EndIndex - emote.StartIndex + 1;
            if (emote.EndIndex + 1 < TextWithoutEmotes.Length)
            {
                LengthToRemove++;
            }
            // Ranges starting beyond the already shortened text are skipped.
            if (emote.StartIndex >= TextWithoutEmotes.Length)
            {
                continue;
            }
            try
            {
                // TrimEnd with no characters trims trailing whitespace, so an emote at the end
                // leaves no dangling space.
                TextWithoutEmotes = TextWithoutEmotes.Remove(emote.StartIndex, LengthToRemove).TrimEnd(Array.Empty<char>());
            }
            catch (ArgumentOutOfRangeException e)
            {
                // A range running past the text is logged and skipped, and the text is left as it
                // was for that emote.
                Log.Error(e, String.Concat(new string[] { "EmoteName: ", emote.Name, "; Type: ", emote.Type, "; Message: ", TextWithoutEmotes, "; exception: " }));
            }
        }
        return TextWithoutEmotes;
    }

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

    public string MessageText { get; set; }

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

    public bool FirstMessage { get; set; }

    /// <summary>
    /// Serialized but computed from Bits, so it is true only when Bits is positive.
    /// </summary>
    [JsonProperty("hasBits")]

    public bool HasBits
    {
        get
        {
            return this.Bits > 0;
        }
    }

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
}
