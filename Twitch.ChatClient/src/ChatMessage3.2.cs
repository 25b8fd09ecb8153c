using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Serilog;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public class ChatMessage3
{
    private List<Emote> _emotes;
    private List<CheerEmote> _cheerEmotes;
    private List<Badge> _badges;
    private int _monthsSubscribed;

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
    
    /// <summary>
    /// The channel the message came from.
    /// </summary>
    [JsonProperty("channel")]
    public string Channel { get; set; }
    
    /// <summary>
    /// The chat message.
    /// </summary>
    [JsonProperty("message")]
    public string Message { get; set; }
    
    /// <summary>
    /// Whether the message was highlighted.
    /// </summary>
    [JsonProperty("isHighlighted")]
    public bool IsHighlighted { get; set; }
    
    /// <summary>
    /// Whether the message belongs to the authenticated user.
    /// </summary>
    [JsonProperty("isMe")]
    public bool IsMe { get; set; }
    
    /// <summary>
    /// Whether the message was redeemed using channel points.
    /// </summary>
    [JsonProperty("isCustomReward")]
    public bool IsCustomReward { get; set; }
    
    [JsonProperty("isAnonymous")]
    public bool IsAnonymous { get; set; }
    
    /// <summary>
    /// Whether the message was a reply to a specific message in the chat.
    /// </summary>
    [JsonProperty("isReply")]
    public bool IsReply { get; set; }
    
    /// <summary>
    /// The display name of the user who was replied to.
    /// </summary>
    [JsonProperty("replyTo")]
    public string ReplyTo { get; set; }
    
    /// <summary>
    /// The bits included in this message.
    /// </summary>
    [JsonProperty("bits")]
    public int Bits { get; set; }
    
    /// <summary>
    /// Whether the message was the user's first message.
    /// </summary>
    [JsonProperty("firstMessage")]
    public bool IsFirstMessage { get; set; }
    
    /// <summary>
    /// Whether the message included bits.
    /// </summary>
    [JsonProperty("hasBits")]
    public bool HasBits => Bits > 0;
    
    /// <summary>
    /// A list of native emotes included in this message.
    /// </summary>
    [JsonProperty("emotes")]
    public List<Emote> Emotes
    {
        get => _emotes;
        set => _emotes = value;
    }
    
    /// <summary>
    /// A list of emotes that a taken from the chat message that are cheer emotes.
    /// </summary>
    [JsonProperty("cheerEmotes")]
    public List<CheerEmote> CheerEmotes
    {
        get => _cheerEmotes;
        set => _cheerEmotes = value;
    }
    
    /// <summary>
    /// A list of badges that this message includes.
    /// </summary>
    [JsonProperty("badges")]
    public List<Badge> Badges
    {
        get => _badges;
        set => _badges = value;
    }
    
    /// <summary>
    /// The number of months the user has subscribed to this channel.
    /// </summary>
    [JsonProperty("monthsSubscribed")]
    public int MonthsSubscribed
    {
        get => _monthsSubscribed;
        set => _monthsSubscribed = value;
    }
    
    /// <summary>
    /// Whether or not this message was sent manually from within the application.
    /// </summary>
    [JsonProperty("isTest")]
    public bool IsTest { get; set; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetTextWithoutEmotes(bool ignoreBttv = false)
    {
        var emotes = new List<Emote>();
        // CheerEmotes is taken as a list of Emote, and AddRange throws if either list is null, so
        // both must be set before calling.
        emotes.AddRange(CheerEmotes);
        emotes.AddRange(Emotes);
        
        // Removing from the highest start index down keeps the indices of earlier emotes valid,
        // since each removal only shifts text after it.
        emotes = emotes.OrderByDescending(b => b.StartIndex).ToList();
        var line = Message;
        int offset;
        
        foreach (var emote in emotes)
        {
            // EndIndex is inclusive, so the span length is EndIndex - StartIndex + 1.
            offset = emote.EndIndex - emote.StartIndex + 1;
            // When the emote is not at the end, one more character is removed, taken to be the
            // separating space. For "hi Kappa there" with Kappa at 3..7, the offset is 6 and the
            // result is "hi there".
            if (emote.EndIndex + 1 < line.Length) offset++;
            // TrimEnd can shorten the line below an index that was valid in the original message,
            // so emotes starting past the current end are skipped.
            if (emote.StartIndex >= line.Length) continue;
            try
            {
                line = line.Remove(emote.StartIndex, offset).TrimEnd();
            }
            catch (ArgumentOutOfRangeException e)
            {
                // A failed removal leaves the line unchanged for this emote and processing
                // continues with the next one.
                Log.Error(e, "Error while trying to parse emotes (" + emote.Name + ", " + emote.Type + ") from line: \"" + line + "\"");
            }
        }
        
        return line;
    }
}
