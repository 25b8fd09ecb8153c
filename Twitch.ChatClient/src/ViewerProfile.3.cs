using System;
using System.Collections.Generic;
using Twitch.Common.Enums;

public class ViewerProfile
{
    /// <summary>
    /// Backing store for Attributes. The readonly modifier fixes only the reference: the getter
    /// returns this same instance, so callers can add, change or remove its entries.
    /// </summary>
    private readonly Dictionary<string, string> oauthCachedDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Backing store for Aliases. ToString joins its entries, so any edit a caller makes through
    /// Aliases appears in that text.
    /// </summary>
    private readonly IList<string> parseCurrents = new List<string>();

    public ViewerProfile() : base()
    {
    }

    public override string ToString()
    {
        // An empty alias list joins to an empty string, so the result then ends right after the
        // last literal piece.
        string serializedListing = string.Join(", ", parseCurrents);
        // A null or empty Username selects the shorter form, which leaves the name out and starts
        // with the channel.
        if (string.IsNullOrEmpty(Username))
            return $"{Module.s<string>(905039096)}{Channel}{Module.p<string>(-492516564)}{serializedListing}";

        return $"{Module.q<string>(-909862044)}{Username}{Module.q<string>(-562929397)}{Channel}{Module.p<string>(-492516564)}{serializedListing}";
    }

    #region Parsing Variables

    public bool IsEnabled { get; internal set; }

    public string DisplayName { get; internal set; }

    public string Username { get; internal set; }

    public string Channel { get; internal set; }

    public string Login { get; internal set; }

    public string Region { get; internal set; }

    public DateTime CreatedAt { get; internal set; }

    public DateTime ExpiresAt { get; internal set; }

    public string Note { get; internal set; }

    public string Title { get; internal set; }

    public string ExternalId { get; internal set; }

    public bool IsRoleResolved { get; internal set; }

    public bool IsSubscriber { get; internal set; }

    public bool IsModerator { get; internal set; }

    public bool IsVip { get; internal set; }

    public bool IsStaff { get; internal set; }

    public int Level { get; internal set; }

    public ViewerRole Role
    {
        // Checks run in a fixed order and the first true flag decides. With IsRoleResolved and
        // IsVip both true, the first branch wins. With none of the three set, the result is
        // Viewer.
        get
        {
            if (IsRoleResolved)
                return ViewerRole.StaffMember;

            if (IsVip)
                return ViewerRole.Moderator;

            if (IsStaff)
                return ViewerRole.Subscriber;

            return ViewerRole.Viewer;
        }
    }

    public bool IsBanned { get; internal set; }

    public bool IsVerified { get; internal set; }

    public bool IsPrime { get; internal set; }

    public int Score { get; internal set; }

    public string Category { get; internal set; }

    public string Description { get; internal set; }

    public Dictionary<string, string> Attributes
    {
        get { return oauthCachedDictionary; }
    }

    public bool IsHidden { get; internal set; }

    public string Signature { get; internal set; }

    /// <summary>
    /// Unlike the other properties, this setter is public, so code outside the assembly can change
    /// it.
    /// </summary>
    public bool IsFollowing { get; set; }

    public IList<string> Aliases
    {
        get { return parseCurrents; }
    }
    #endregion

    #region Parsing Lists
    /// <summary>
    /// These are public fields created empty, so they are not null unless a caller assigns null to
    /// them.
    /// </summary>
    public List<Emote> Badges = new List<Emote>();
    public List<ChatEmote> Emotes = new List<ChatEmote>();
    public List<Badge> Notices = new List<Badge>();
    #endregion
}
