using System;
using System.Collections.Generic;

using Twitch.Common.Enums;
using Twitch.Common.Models;

/// <summary>
/// The viewer profile.
/// </summary>
public class ViewerProfile
{
    /// <summary>
    /// Gets a value indicating whether the viewer is online.
    /// </summary>
    public bool IsOnline { get; internal set; }

    /// <summary>
    /// Gets display name of the viewer.
    /// </summary>
    public string DisplayName { get; internal set; }

    /// <summary>
    /// Gets login of the viewer.
    /// </summary>
    public string Login { get; internal set; }

    /// <summary>
    /// Gets nickname of the viewer.
    /// </summary>
    public string Nickname { get; internal set; }

    /// <summary>
    /// Gets color of the viewer's chat name.
    /// </summary>
    public string Color { get; internal set; }

    /// <summary>
    /// Gets the url of the viewer's profile image.
    /// </summary>
    public string ProfileImageUrl { get; internal set; }

    /// <summary>
    /// Gets the time the profile was created.
    /// </summary>
    public DateTime CreatedAt { get; internal set; }

    /// <summary>
    /// Gets the time the profile was last updated.
    /// </summary>
    public DateTime UpdatedAt { get; internal set; }

    /// <summary>
    /// Gets the bio of the viewer.
    /// </summary>
    public string Bio { get; internal set; }

    /// <summary>
    /// Gets the user-type.
    /// </summary>
    public string UserType { get; internal set; }

    /// <summary>
    /// Gets the website of the viewer.
    /// </summary>
    public string Website { get; internal set; }

    /// <summary>
    /// Gets true if the viewer is a broadcaster
    /// </summary>
    public bool IsBroadcaster { get; internal set; }

    /// <summary>
    /// Gets true if the viewer is a subscriber
    /// </summary>
    public bool IsSubscriber { get; internal set; }

    /// <summary>
    /// Gets true if the viewer is a partner
    /// </summary>
    public bool IsPartner { get; internal set; }

    /// <summary>
    /// Gets true if the viewer is staff
    /// </summary>
    public bool IsStaff { get; internal set; }

    /// <summary>
    /// Gets true if the viewer is a vip
    /// </summary>
    public bool IsVip { get; internal set; }

    /// <summary>
    /// Gets the viewer's points
    /// </summary>
    public int Points { get; internal set; }

    /// <summary>
    /// Gets the viewer's role for the channel
    /// </summary>
    public ViewerRole Role
    {
        // Derived on every read and never stored, so the role always follows the current flags.
        // IsSubscriber, IsPartner, IsBanned and IsMuted play no part in it.
        get
        {
            // Flags are checked in a fixed precedence, so a viewer with several flags set gets
            // only the first match: broadcaster, then staff, then vip. Reordering these checks
            // changes the role reported for such viewers.
            if (this.IsBroadcaster)
            {
                return ViewerRole.Broadcaster;
            }

            // A staff flag is reported as the Moderator role; no other flag yields Moderator.
            if (this.IsStaff)
            {
                return ViewerRole.Moderator;
            }

            if (this.IsVip)
            {
                return ViewerRole.VIP;
            }

            // Reached only when none of the three flags is set, including a freshly created
            // profile with all flags false.
            return ViewerRole.Viewer;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the viewer is banned
    /// </summary>
    public bool IsBanned { get; internal set; }

    /// <summary>
    /// Gets a value indicating whether the viewer is muted
    /// </summary>
    public bool IsMuted { get; internal set; }

    /// <summary>
    /// Gets a value indicating whether the viewer is following the channel
    /// </summary>
    public bool IsFollower { get; internal set; }

    /// <summary>
    /// Gets the viewer's reputation score
    /// </summary>
    public int ReputationScore { get; internal set; }

    /// <summary>
    /// Gets the viewer's motto
    /// </summary>
    public string Motto { get; internal set; }

    /// <summary>
    /// Gets the viewer's language
    /// </summary>
    public string Language { get; internal set; }

    /// <summary>
    /// Gets the viewer's attributes
    /// </summary>
    public Dictionary<string, string> Attributes => this.attributes;

    /// <summary>
    /// Gets a value indicating whether the viewer is verified
    /// </summary>
    public bool IsVerified { get; internal set; }

    /// <summary>
    /// Gets the viewer's title
    /// </summary>
    public string Title { get; internal set; }

    /// <summary>
    /// Gets or sets a value indicating whether the viewer is hidden
    /// </summary>
    public bool IsHidden { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the viewer is pinned
    /// </summary>
    public bool IsPinned { get; set; }

    /// <summary>
    /// Gets the viewer's tags.
    /// </summary>
    public IList<string> Tags => this.tags;

    /// <inheritdoc />
    public override string ToString()
    {
        // Tags are joined with single spaces. With no tags the message is empty, so the result
        // ends in ": " with nothing after it.
        var message = string.Join(" ", this.Tags);

        // A null or empty login selects the nickname-only form, e.g. "Nick: a b". Otherwise both
        // appear, e.g. "user, (Nick): a b". A null nickname is interpolated as an empty string,
        // giving ": a b" or "user, (): a b".
        return string.IsNullOrEmpty(this.Login)
                   ? $"{this.Nickname}: {message}"
                   : $"{this.Login}, ({this.Nickname}): {message}";
    }

    /// <summary>
    /// The viewer's attributes.
    /// </summary>
    private readonly Dictionary<string, string> attributes = new Dictionary<string, string>();

    /// <summary>
    /// The viewer's tags.
    /// </summary>
    private readonly IList<string> tags = new List<string>();

    /// <summary>
    /// Emotes of the viewer
    /// </summary>
    public List<Emote> Emotes = new List<Emote>();

    /// <summary>
    /// Cheer emotes of the viewer
    /// </summary>
    public List<CheerEmote> CheerEmotes = new List<CheerEmote>();

    /// <summary>
    /// Badges of the viewer
    /// </summary>
    public List<Badge> Badges = new List<Badge>();
}
