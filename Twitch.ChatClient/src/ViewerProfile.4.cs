/*
 * Holds one chat viewer's profile as settable properties and lists, with Role derived from the
 * flag properties. Attributes and Tags hand out the private collections themselves, so callers who
 * change them change this profile, and ToString reads Tags.
 */
using System;
using System.Collections.Generic;

using Twitch.Common.Enums;

public class ViewerProfile
{
    private readonly Dictionary<string, string> _emotes = new Dictionary<string, string>();
    /// <summary>
    /// Tags returns this same list, so its order is the order ToString prints.
    /// </summary>
    private readonly IList<string> _emoteOrder = new List<string>();

    public List<Emote> Sessions = new List<Emote>();
    public List<CheerEmote> Purchases = new List<CheerEmote>();
    public List<ChatBadge> ChatMessages = new List<ChatBadge>();

    public bool IsFollower { get; internal set; }
    public string DisplayName { get; internal set; }
    public string Login { get; internal set; }
    public string Nickname { get; internal set; }
    public string ChannelId { get; internal set; }
    public string Bio { get; internal set; }
    public DateTime CreatedAt { get; internal set; }
    public DateTime LastSeenAt { get; internal set; }
    public DateTime TmiSentTs { get; internal set; }
    public string Color { get; internal set; }
    public string BadgeText { get; internal set; }
    public string Language { get; internal set; }
    public bool IsBroadcaster { get; internal set; }
    public bool IsModerator { get; internal set; }
    public bool IsSubscriber { get; internal set; }
    public bool IsPartner { get; internal set; }
    public bool IsVip { get; internal set; }

    public int SubscriptionMonths { get; internal set; }

    /// <summary>
    /// Checks run in a fixed order and the first true flag wins. For example, IsPartner and IsVip
    /// both true give Staff. IsModerator and IsSubscriber are not consulted, so a moderator alone
    /// maps to User.
    /// </summary>
    public ViewerRole Role
    {
        get
        {
            if (this.IsBroadcaster)
            {
                return ViewerRole.Broadcaster;
            }

            if (this.IsPartner)
            {
                return ViewerRole.Staff;
            }

            if (this.IsVip)
            {
                return ViewerRole.Vip;
            }

            return ViewerRole.User;
        }
    }

    public bool IsBlocked { get; internal set; }
    public bool IsMuted { get; internal set; }
    public bool IsFollowing { get; internal set; }
    public int RetryCount { get; internal set; }

    public string Timezone { get; internal set; }
    public string Notes { get; internal set; }

    public Dictionary<string, string> Attributes => this._emotes;

    public bool IsLinked { get; internal set; }
    public ChatMessage3 Membership { get; set; }

    public bool IsOnline { get; set; }
    public bool IsVerified { get; set; }

    public IList<string> Tags => this._emoteOrder;

    public virtual void ProcessInput(string _message)
    {
    }

    public override string ToString()
    {
        // An empty Tags list joins to an empty string, leaving a trailing space after the bracket.
        var emotes = string.Join(@"/", this.Tags);

        // A null or empty Login drops the Login part. For example, Login "a", Nickname "b" and
        // Tags ["x","y"] give "[a/b] x/y", while an empty Login gives "[b] x/y".
        if (string.IsNullOrEmpty(this.Login))
        {
            return $"[{this.Nickname}] {emotes}";
        }

        return $"[{this.Login}/{this.Nickname}] {emotes}";
    }
}
