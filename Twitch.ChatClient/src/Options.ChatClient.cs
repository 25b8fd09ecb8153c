using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

/// <summary>
/// Fills the inherited profile fields from one raw chat line; fields a line does not carry keep
/// whatever value they already had.
/// </summary>
public class ProfileParser : ViewerProfile
{
    private static readonly Regex LineRegex =
        new Regex(GetString(1031685881), RegexOptions.Compiled | RegexOptions.Multiline);

    private static readonly Regex TagRegex =
        new Regex(GetString(1541152106), RegexOptions.Compiled | RegexOptions.Multiline);

    public ProfileParser()
    {
    }

    public override void ApplyChange(string b)
    {
        UserId = b;
        ParseLine(b);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ParseLine(string b)
    {
        if (b.Length == 0)
        {
            return;
        }
        MatchCollection matchCollection = LineRegex.Matches(b);
        if (matchCollection.Count == 0)
        {
            return;
        }
        Match line = matchCollection[0];
        if (!line.Groups[GetString(-2069438984)].Success)
        {
            return;
        }
        ChannelName = line.Groups[GetString(1644276375)].Value;
        // Tags are read from the whole line, not only the matched part, and each one is stored in
        // Metadata, so a tag key that is already present there takes the newer value.
        MatchCollection matchCollection2 = TagRegex.Matches(b);
        foreach (Match match in matchCollection2)
        {
            Metadata[match.Groups[GetString(1797848203)].Value] =
                match.Groups[GetString(-2005238494)].Value;
        }
        if (line.Groups[GetString(338877499)].Success)
        {
            AvatarUrl = line.Groups[GetString(2107117724)].Value;
        }
        if (line.Groups[GetString(-354254919)].Success)
        {
            Color = line.Groups[GetString(2048127164)].Value;
        }
        if (line.Groups[GetString(607711786)].Success)
        {
            Region = line.Groups[GetString(607711786)].Value.Trim('#');
        }
        if (!string.IsNullOrEmpty(Color) && string.Equals(GetString(-304515602), Color, StringComparison.OrdinalIgnoreCase))
        {
            ChannelName = GetString(-547795817);
        }
        if (!string.IsNullOrEmpty(Color) && Color.Contains(GetString(1422048262)))
        {
            // The prefix has the form nick!login@host, so a value like "ann!ann@host" gives the
            // login "ann" and the nickname "ann".
            Login = Color.Split('!')[1].Split('@')[0].ToLower();
            Nickname = Color.Split('!')[0];
        }
        // The login taken from the prefix wins; the tag only fills it in when the prefix gave
        // none.
        if (Metadata.ContainsKey(GetString(1173042323)) && string.IsNullOrEmpty(Login))
        {
            Login = Metadata[GetString(887780909)];
        }
        if (Metadata.ContainsKey(GetString(-1306149169)))
        {
            Language = Metadata[GetString(752083110)];
        }
        if (Metadata.ContainsKey(GetString(1914659517)))
        {
            Nickname = Metadata[GetString(-1941524206)];
        }
        if (Metadata.ContainsKey(GetString(-188057058)))
        {
            IsModerator = Metadata[GetString(-1847932618)].Contains(GetString(930035053));
            IsStaff = Metadata[GetString(-1847932618)].Contains(GetString(1540666905));
            // A moderator is always counted as a subscriber as well, whatever the subscriber badge
            // says.
            IsSubscriber = IsModerator | Metadata[GetString(-1606638943)].Contains(GetString(-1000833243));
            IsVip = Metadata[GetString(2057378407)].Contains(GetString(1072971587));
        }
        if (Metadata.ContainsKey(GetString(1005598766)))
        {
            // This tag sets the VIP flag even when the badge check above left it false.
            IsVip = true;
        }
        if (Metadata.ContainsKey(GetString(635580086)))
        {
            IsMuted = Metadata[GetString(-1017178722)].Contains(GetString(-1000866040));
            if (string.Equals(Metadata[GetString(635580086)], GetString(-390550346), StringComparison.OrdinalIgnoreCase))
            {
                ChannelName = GetString(-1604981190);
            }
            else if (string.Equals(Metadata[GetString(298564733)], GetString(683510662), StringComparison.OrdinalIgnoreCase))
            {
                ChannelName = GetString(55732672);
            }
        }
        if (Metadata.ContainsKey(GetString(-812872873)))
        {
            IsVerified = true;
        }
        if (Metadata.ContainsKey(GetString(-1877732097)))
        {
            ChannelName = GetString(-1694208575);
            // Convert.ToInt32 throws on a value that is not numeric or does not fit in an int.
            Points = Convert.ToInt32(Metadata[GetString(-1728122664)]);
        }
        if (AvatarUrl != null && AvatarUrl.StartsWith(GetString(-1196802443)))
        {
            IsBanned = true;
            AvatarUrl = AvatarUrl.Trim('\u0001');
            AvatarUrl = AvatarUrl.Substring(7).Trim();
        }
    }
}
