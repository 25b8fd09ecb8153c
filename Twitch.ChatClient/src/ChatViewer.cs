/*
 * Holds one chat participant's profile, session and status data, which code in the same assembly
 * sets and any caller can read. It also derives a single role from the status flags and formats
 * the name, channel and tags as one line of text.
 */
using System;
using System.Collections.Generic;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public class ChatViewer
{
    /// <summary>
    /// Metadata returns this same dictionary, so entries that callers add through the property are
    /// stored here.
    /// </summary>
    private readonly Dictionary<string, string> metadata = new Dictionary<string, string>();
    private readonly IList<string> tags = new List<string>();

    public List<Emote> Emotes = new List<Emote>();
    public List<CheerEmote> cheerEmotes = new List<CheerEmote>();
    public List<Badge> badges = new List<Badge>();

    public bool IsAutomatic { get; internal set; }
    public string DisplayName { get; internal set; }
    public string UserName { get; internal set; }
    public string ChannelName { get; internal set; }
    public string Token { get; internal set; }
    public string AvatarUrl { get; internal set; }
    public DateTime CreatedAt { get; internal set; }
    public DateTime ExpiresAt { get; internal set; }
    public string Nickname { get; internal set; }
    public string UserId { get; internal set; }
    public string Region { get; internal set; }
    public bool HasRoleOverride { get; internal set; }
    public bool IsSubscriber { get; internal set; }
    public bool IsFounder { get; internal set; }
    public bool IsBroadcaster { get; internal set; }
    public bool IsVip { get; internal set; }
    public int BitAmount { get; internal set; }
    /// <summary>
    /// Recomputed on every read in a fixed order: HasRoleOverride beats IsBroadcaster, which beats
    /// IsVip. For example, a broadcaster who is also a VIP reads as Broadcaster, or as Mod if the
    /// override is set. IsSubscriber and IsFounder play no part.
    /// </summary>
    public ViewerRole Role
    {
        get
        {
            if (HasRoleOverride)
                return ViewerRole.Mod;

            if (IsBroadcaster)
                return ViewerRole.Broadcaster;

            if (IsVip)
                return ViewerRole.Vip;

            return ViewerRole.Viewer;
        }
    }
    public bool IsPartner { get; internal set; }
    public bool IsStaff { get; internal set; }
    public bool IsEmailVerified { get; internal set; }
    public int FollowerCount { get; internal set; }
    public string ChatColor { get; internal set; }
    public string Bio { get; internal set; }
    public Dictionary<string, string> Metadata => metadata;
    public bool IsMuted { get; internal set; }
    public string SessionId { get; internal set; }
    /// <summary>
    /// Unlike the other flags, IsTurbo and IsPrime can be set from outside the assembly.
    /// </summary>
    public bool IsTurbo { get; set; }
    public bool IsPrime { get; set; }
    public IList<string> Tags => tags;

    public override string ToString()
    {
        // Tags are joined with single spaces. An empty list gives an empty message, so the result
        // ends in ": ".
        var message = string.Join(" ", Tags);

        // A null or empty UserName is left out entirely, so the text has no leading space.
        if (string.IsNullOrEmpty(UserName))
        {
            return $"{ChannelName}: {message}";
        }

        return $"{UserName} {ChannelName}: {message}";
    }
}
