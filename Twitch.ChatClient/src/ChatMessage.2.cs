/*
 * Holds one chat message as a JSON-mapped model covering the sender, role, flags, bits, emotes,
 * cheer emotes and badges. GetPlainText rebuilds the message text with emote spans cut out. Cheer
 * emotes are always cut, and regular emotes are cut unless keepEmotes is true.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using Twitch.Common.Enums;

public class ChatMessage
{
    [JsonProperty("internal")]
    public bool Internal
    {
        get;
        set;
    }

    [JsonProperty("msgId")]
    public string MessageId
    {
        get;
        set;
    }

    [JsonProperty("userId")]
    public string UserId
    {
        get;
        set;
    }

    [JsonProperty("username")]
    public string Username
    {
        get;
        set;
    }

    [JsonProperty("role")]
    public ViewerRole Role
    {
        get;
        set;
    }

    [JsonProperty("subscriber")]
    public bool IsSubscriber
    {
        get;
        set;
    }

    [JsonProperty("displayName")]
    public string DisplayName
    {
        get;
        set;
    }

    [JsonProperty("color")]
    public string Color
    {
        get;
        set;
    }

    [JsonProperty("channel")]
    public string Channel
    {
        get;
        set;
    }

    [JsonProperty("message")]
    public string Message
    {
        get;
        set;
    }

    [JsonProperty("isHighlighted")]
    public bool IsHighlighted
    {
        get;
        set;
    }

    [JsonProperty("isMe")]
    public bool IsMe
    {
        get;
        set;
    }

    [JsonProperty("isCustomReward")]
    public bool IsCustomReward
    {
        get;
        set;
    }

    [JsonProperty("isAnonymous")]
    public bool IsAnonymous
    {
        get;
        set;
    }

    [JsonProperty("isReply")]
    public bool IsReply
    {
        get;
        set;
    }

    [JsonProperty("replyTo")]
    public string ReplyTo
    {
        get;
        set;
    }

    [JsonProperty("bits")]
    public int Bits
    {
        get;
        set;
    }

    [JsonProperty("firstMessage")]
    public bool IsFirstMessage
    {
        get;
        set;
    }

    [JsonProperty("hasBits")]
    public bool HasBits => Bits > 0;

    [JsonProperty("emotes")]
    public List<Emote> Emotes
    {
        get;
        set;
    }

    [JsonProperty("cheerEmotes")]
    public List<CheerEmote> CheerEmotes
    {
        get;
        set;
    }

    [JsonProperty("badges")]
    public List<Badge> Badges
    {
        get;
        set;
    }

    [JsonProperty("monthsSubscribed")]
    public int MonthsSubscribed
    {
        get;
        set;
    }

    [JsonProperty("isTest")]
    public bool IsTest
    {
        get;
        set;
    }

    /// <summary>
    /// Emotes and CheerEmotes must be non-null, because List.AddRange throws on a null collection.
    /// </summary>
    public string GetPlainText(bool keepEmotes = false)
    {
        int num = default(int);
        List<Emote> list = new List<Emote>();
        if (!keepEmotes)
        {
            list.AddRange(Emotes);
        }
        list.AddRange(CheerEmotes);
        // Spans are cut from the highest start index down, so removing a later span never shifts
        // the indices of spans still to be cut.
        list = (from emote in list
                orderby emote.GetStartIndex() descending
                select emote).ToList();
        string text = Message;
        foreach (Emote emote in list)
        {
            // Example: in "hi Kappa yo", Kappa spans 3..7, so num is 5. Since 8 < 11, num becomes
            // 6 and the trailing space goes too, leaving "hi yo".
            num = emote.GetEndIndex() - emote.GetStartIndex() + 1;
            if (emote.GetEndIndex() + 1 < text.Length)
            {
                num++;
            }
            // A span starting at or past the end of the current text is skipped.
            if (emote.GetStartIndex() >= text.Length)
            {
                continue;
            }
            try
            {
                // TrimEnd with no characters trims whitespace. This drops the space left before an
                // emote that ended the text.
                text = text.Remove(emote.GetStartIndex(), num).TrimEnd(Array.Empty<char>());
            }
            catch (ArgumentOutOfRangeException e)
            {
                Log.Error(e, "Emote out of range " + emote.GetId() + " ID " + emote.GetName() + " Text " + text + " for Text:");
            }
        }
        return text;
    }
}
