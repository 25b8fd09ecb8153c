/*
 * Holds one chat viewer's profile: identity strings, status flags, counters and collections of
 * tags, metadata, emotes and badges. Most properties are set only from inside the assembly, while
 * IsHighlighted and IsPinned can be set by any caller. Role is not stored; it is worked out from
 * the moderator, subscriber and VIP flags on each read. The tag and metadata collections are
 * created with the object and their references never change, so they are not null, though callers
 * can change their contents.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Twitch.Common.Enums;
using Twitch.Common.Models;

public class ViewerProfile
{
    public bool IsFollower { get; internal set; }
    public string UserId { get; internal set; }
    public string DisplayName { get; internal set; }
    public string ChannelName { get; internal set; }
    public string AvatarUrl { get; internal set; }
    public string Color { get; internal set; }
    public DateTime CreatedAt { get; internal set; }
    public DateTime UpdatedAt { get; internal set; }
    public string Login { get; internal set; }
    public string Nickname { get; internal set; }
    public string Bio { get; internal set; }
    public bool IsModerator { get; internal set; }
    public bool IsStaff { get; internal set; }
    public bool IsPartner { get; internal set; }
    public bool IsSubscriber { get; internal set; }
    public bool IsVip { get; internal set; }
    public int Level { get; internal set; }
    /// <summary>
    /// Precedence is moderator, then subscriber, then VIP; a viewer with both IsSubscriber and
    /// IsVip true gets Subscriber. Staff, partner and other flags have no effect on the result.
    /// </summary>
    public ViewerRole Role
    {
        get
        {
            if (IsModerator)
            {
                return ViewerRole.Moderator;
            }

            if (IsSubscriber)
            {
                return ViewerRole.Subscriber;
            }

            if (IsVip)
            {
                return ViewerRole.Vip;
            }

            return ViewerRole.Viewer;
        }
    }
    public bool IsBanned { get; internal set; }
    public bool IsMuted { get; internal set; }
    public bool IsVerified { get; internal set; }
    public int Points { get; internal set; }
    public string Language { get; internal set; }
    public string Region { get; internal set; }
    /// <summary>
    /// Returns the same dictionary instance each time, so changes made through it change this
    /// profile.
    /// </summary>
    public Dictionary<string, string> Metadata => _metadata;
    public bool IsActive { get; internal set; }
    public string Note { get; internal set; }
    public bool IsHighlighted { get; set; }
    public bool IsPinned { get; set; }
    public IList<string> Tags => _tags;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
        var tags = string.Join(", ", Tags);
        // Leaves out an empty DisplayName; ChannelName "abc" with tags "a" and "b" gives
        // "ChannelName = abc, Tags = a, b".
        if (string.IsNullOrEmpty(DisplayName))
        {
            return $"ChannelName = {ChannelName}, Tags = {tags}";
        }
        return $"DisplayName = {DisplayName}, ChannelName = {ChannelName}, Tags = {tags}";
    }

    private readonly Dictionary<string, string> _metadata = new Dictionary<string, string>();
    private readonly IList<string> _tags = new List<string>();
    /// <summary>
    /// Unlike Tags and Metadata, these are public fields, so callers can replace a whole list and
    /// not only its contents.
    /// </summary>
    public List<Emote> Emotes = new List<Emote>();
    public List<CheerEmote> CheerEmotes = new List<CheerEmote>();
    public List<Badge> Badges = new List<Badge>();
}
