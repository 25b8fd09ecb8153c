/*
 * Holds one viewer's profile data, flags, lists and free-form attributes, most set only from
 * within the assembly. Role is derived from three flags on each read, and ToString joins the
 * login, the optional channel name and the tags.
 */
using System;
using System.Collections.Generic;

using Twitch.Common.Enums;

public class ViewerRecord
{
    public List<Emote> Badges = new List<Emote>();
    public List<CheerEmote> Sessions = new List<CheerEmote>();
    public List<Badge> Penalties = new List<Badge>();
    
    public bool IsSubscriber { get; internal set; }
    public string DisplayName { get; internal set; }
    public string ChannelName { get; internal set; }
    public string Login { get; internal set; }
    public string ColorHex { get; internal set; }
    public string Bio { get; internal set; }
    public DateTime CreatedAt { get; internal set; }
    public DateTime UpdatedAt { get; internal set; }
    public string RoomId { get; internal set; }
    public string Nickname { get; internal set; }
    public string Status { get; internal set; }
    public bool IsModerator { get; internal set; }
    public bool IsVip { get; internal set; }
    public bool IsPartner { get; internal set; }
    public bool IsTurbo { get; internal set; }
    public bool IsSub { get; internal set; }
    public int Level { get; internal set; }
    /// <summary>
    /// Checked in order moderator, Turbo, then IsSub, so a moderator who is also Turbo yields Mod;
    /// IsVip, IsPartner and IsSubscriber play no part.
    /// </summary>
    public ViewerRole Role
    {
        get
        {
            if (IsModerator) return ViewerRole.Mod;
            if (IsTurbo) return ViewerRole.Turbo;
            if (IsSub) return ViewerRole.Sub;

            return ViewerRole.Normal;
        }
    }
    public bool IsAction { get; internal set; }
    public bool IsMuted { get; internal set; }
    public bool IsHidden { get; internal set; }
    public int Score { get; internal set; }
    public string Locale { get; internal set; }
    public string Timezone { get; internal set; }

    public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

    public bool IsDeleted { get; internal set; }
    public string Note { get; internal set; }

    /// <summary>
    /// Unlike the other flags, these two have public setters, so any caller can change them.
    /// </summary>
    public bool IsFlagged { get; set; } = false;
    public bool IsReviewed { get; set; } = false;

    /// <summary>
    /// Returns the backing list itself, so callers can add or remove tags, and ToString shows those
    /// changes.
    /// </summary>
    public IList<string> Tags => _tags;
    private readonly IList<string> _tags = new List<string>();

    public override string ToString()
    {
        var res = string.Join(";", Tags);
        // Example: Login "bob" with tags "a" and "b" gives "bob:a;b", or "chan bob:a;b" with
        // ChannelName "chan"; with no tags nothing follows the colon.
        if(string.IsNullOrEmpty(ChannelName))
            return $"{Login}:{res}";

        return $"{ChannelName} {Login}:{res}";
    }
}
