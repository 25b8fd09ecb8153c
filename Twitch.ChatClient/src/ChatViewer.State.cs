using System;
using System.Collections.Generic;
using Twitch.Common.Enums;
using Twitch.Common.Models;

/// <summary>
/// Viewer state is set only inside this library, except IsHidden and the collection fields, which
/// any caller can change.
/// </summary>
public partial class ChatViewer
{
    /// <summary>
    /// Represents if the current user is a subscriber.
    /// </summary>
    public bool IsSubscriber { get; internal set; }

    /// <summary>
    /// The display name defined by the user. This can be changed by the user.
    /// </summary>
    public string DisplayName { get; internal set; }

    /// <summary>
    /// The username of the user.
    /// </summary>
    public string Username { get; internal set; }

    /// <summary>
    /// The name of the channel.
    /// </summary>
    public string ChannelName { get; internal set; }

    /// <summary>
    /// The hex color of the user.
    /// </summary>
    public string ColorHex { get; internal set; }

    public string Tag { get; internal set; }

    public string Prefix { get; internal set; }

    public string UserColor { get; internal set; }

    public int Bits { get; internal set; }

    /// <summary>
    /// Parses one raw line into this viewer; the parser subclass supplies it.
    /// </summary>
    public virtual void NotSupported(string message)
    {
    }

    /// <summary>
    /// The datetime when this user account was created.
    /// </summary>
    public DateTime CreatedAt { get; internal set; }

    /// <summary>
    /// The datetime when the user was last seen.
    /// </summary>
    public DateTime LastSeen { get; internal set; }

    public string Bio { get; internal set; }

    public string Locale { get; internal set; }

    public string Avatar { get; internal set; }

    public bool IsStaff { get; internal set; }

    public bool IsPartner { get; internal set; }

    public bool IsFounder { get; internal set; }

    public bool IsAffiliate { get; internal set; }

    /// <summary>
    /// Represents if the user is a Vip.
    /// </summary>
    public bool IsVip { get; internal set; }

    public int Points { get; internal set; }

    /// <summary>
    /// Represents a user's role as defined by a combination of staff/affiliate/vip states.
    /// </summary>
    public ViewerRole Role => IsStaff ? ViewerRole.Moderator : IsAffiliate ? ViewerRole.Subscriber : IsVip ? ViewerRole.Vip : ViewerRole.Viewer;

    public bool IsLive { get; internal set; }

    public bool IsBanned { get; internal set; }

    public bool IsMuted { get; internal set; }

    /// <summary>
    /// The total amount of chat messages sent by the user.
    /// </summary>
    public int TotalMessages { get; internal set; }

    public string Title { get; internal set; }

    /// <summary>
    /// The sender's user id.
    /// </summary>
    public string UserId { get; internal set; }

    public string Description { get; internal set; }

    /// <summary>
    /// This returns the backing dictionary itself, so changes made by callers change this viewer.
    /// </summary>
    public Dictionary<string, string> Metadata => dictionary;

    public bool IsVerified { get; internal set; }

    public string Status { get; internal set; }

    public bool IsHidden { get; set; }

    public bool IsPinned { get; set; }

    /// <summary>
    /// This returns the backing list itself, so tags added by callers appear in ToString.
    /// </summary>
    public IList<string> Tags => tagKeys;

    /// <summary>
    /// Returns a semi-human readable format of the viewer. Ideally used for debugging.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // With no tags this is empty, and the output ends in a bare colon.
        var tagstring = string.Join(",", Tags);

        // A null or empty Username uses the channel-only form below.
        if (!string.IsNullOrEmpty(Username))
        {
            // A doubled brace in an interpolated string prints as one literal brace.
            return $"{{:{Username} PRIVMSG #{ChannelName} :{tagstring}";
        }

        return $"{{@{ChannelName}}} :{tagstring}";
    }

    private readonly Dictionary<string, string> dictionary = new Dictionary<string, string>();

    private readonly IList<string> tagKeys = new List<string>();

    /// <summary>
    /// These are public fields, so callers can replace a list or set it to null.
    /// </summary>
    public List<Emote> Emotes = new List<Emote>();

    public List<CheerEmote> CheerEmotes = new List<CheerEmote>();

    public List<Badge> Badges = new List<Badge>();
}
