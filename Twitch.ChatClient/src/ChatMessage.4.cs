/*
 * Holds one chat message and its sender's details as a plain object whose properties each read and
 * write a private field under a camelCase JSON key. Emote, cheer emote and badge lists travel with
 * the message. GetMessageTextWithoutEmotes uses the emote positions to cut emote text out of the
 * message body, and logs through Serilog any cut that falls out of range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Serilog;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public class ChatMessage
{
    private bool _internal;
    private string _msgId;
    private string _userId;
    private string _username;
    private ViewerRole _role;
    private bool _subscriber;
    private string _displayName;
    private string _color;
    private string _channel;
    private string _message;
    private bool _isHighlighted;
    private bool _isMe;
    private bool _isCustomReward;
    private bool _isAnonymous;
    private bool _isReply;
    private string _replyTo;
    private int _bits;
    private bool _firstMessage;

    /// <summary>
    /// Emote and cheer emote positions are char indices into _message, and
    /// GetMessageTextWithoutEmotes relies on them matching that exact string.
    /// </summary>
    private List<Emote> _emotes;
    private List<CheerEmote> _cheerEmotes;
    private List<Badge> _badges;
    private int _monthsSubscribed;

    [JsonProperty("internal")]
    public bool IsInternal
    {
        get => _internal;
        set => _internal = value;
    }

    [JsonProperty("msgId")]
    public string MessageId
    {
        get => _msgId;
        set => _msgId = value;
    }

    [JsonProperty("userId")]
    public string UserId
    {
        get => _userId;
        set => _userId = value;
    }

    [JsonProperty("username")]
    public string Username
    {
        get => _username;
        set => _username = value;
    }

    [JsonProperty("role")]
    public ViewerRole Role
    {
        get => _role;
        set => _role = value;
    }

    [JsonProperty("subscriber")]
    public bool IsSubscriber
    {
        get => _subscriber;
        set => _subscriber = value;
    }

    [JsonProperty("displayName")]
    public string DisplayName
    {
        get => _displayName;
        set => _displayName = value;
    }

    [JsonProperty("color")]
    public string Color
    {
        get => _color;
        set => _color = value;
    }

    [JsonProperty("channel")]
    public string Channel
    {
        get => _channel;
        set => _channel = value;
    }

    [JsonProperty("message")]
    public string Message
    {
        get => _message;
        set => _message = value;
    }

    [JsonProperty("isHighlighted")]
    public bool IsHighlighted
    {
        get => _isHighlighted;
        set => _isHighlighted = value;
    }

    [JsonProperty("isMe")]
    public bool IsMe
    {
        get => _isMe;
        set => _isMe = value;
    }

    [JsonProperty("isCustomReward")]
    public bool IsCustomReward
    {
        get => _isCustomReward;
        set => _isCustomReward = value;
    }

    [JsonProperty("isAnonymous")]
    public bool IsAnonymous
    {
        get => _isAnonymous;
        set => _isAnonymous = value;
    }

    [JsonProperty("isReply")]
    public bool IsReply
    {
        get => _isReply;
        set => _isReply = value;
    }

    [JsonProperty("replyTo")]
    public string ReplyTo
    {
        get => _replyTo;
        set => _replyTo = value;
    }

    [JsonProperty("bits")]
    public int Bits
    {
        get => _bits;
        set => _bits = value;
    }

    [JsonProperty("firstMessage")]
    public bool IsFirstMessage
    {
        get => _firstMessage;
        set => _firstMessage = value;
    }

    /// <summary>
    /// Derived from Bits on every read and written to JSON next to it; having no setter, it is
    /// never stored.
    /// </summary>
    [JsonProperty("hasBits")] public bool HasBits => Bits > 0;

    [JsonProperty("emotes")]
    public List<Emote> Emotes
    {
        get => _emotes;
        set => _emotes = value;
    }

    [JsonProperty("cheerEmotes")]
    public List<CheerEmote> CheerEmotes
    {
        get => _cheerEmotes;
        set => _cheerEmotes = value;
    }

    [JsonProperty("badges")]
    public List<Badge> Badges
    {
        get => _badges;
        set => _badges = value;
    }

    [JsonProperty("monthsSubscribed")]
    public int MonthsSubscribed
    {
        get => _monthsSubscribed;
        set => _monthsSubscribed = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetMessageTextWithoutEmotes(bool cheerEmotesOnly = false)
    {
        string returnVal = _message;
        var allEmotes = new List<Emote>();

        if (!cheerEmotesOnly)
        {
            allEmotes.AddRange(_emotes);
        }

        // Cheer emotes go into the same List<Emote>, so they are removed using the same StartIndex
        // and EndIndex logic.
        allEmotes.AddRange(_cheerEmotes);
        // Cutting from the highest start index down only shifts text after each cut, so emotes not
        // yet handled still point at the right characters.
        allEmotes = allEmotes.OrderByDescending(b => b.StartIndex).ToList();

        foreach (var emote in allEmotes)
        {
            int length = emote.EndIndex - emote.StartIndex + 1;

            // EndIndex is inclusive. When a character follows the emote, one more is taken to drop
            // the separator. For example, in "hi Kappa there" with Kappa at 3..7, the length grows
            // from 5 to 6 and "hi there" results. For "hi Kappa", 8 is not below 8, so it stays 5.
            if (emote.EndIndex + 1 < returnVal.Length)
            {
                length++;
            }

            // Skips emotes that start past the current text, which can happen once earlier cuts
            // and trims have shortened it.
            if (emote.StartIndex >= returnVal.Length)
            {
                continue;
            }

            try
            {
                // TrimEnd drops the space left behind when the removed emote was the last word.
                returnVal = returnVal.Remove(emote.StartIndex, length).TrimEnd();
            }
            catch (ArgumentOutOfRangeException aore)
            {
                // On a failed cut that emote is left in place and the loop goes on with the rest.
                Log.Error(aore, "Failed to remove the emote " + emote.Name + " (" + emote.Type + ") from message '" +
                                returnVal + "'");
            }
        }

        return returnVal;
    }
}
