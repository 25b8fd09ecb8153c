using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
#nullable enable

public class QueryStringParser : ChatViewer
{
    private static readonly Regex _ircMatch = new Regex(@"^(?:@\S+\s)?(?::(?<source>\S+)\s)?(?<command>\S+)(?:\s(?<channel>#\S+))?(?:\s:(?<message>.*))?", RegexOptions.Compiled | RegexOptions.Multiline);
    /// <summary>
    /// Tags start after the leading "@" of the line and continue through each directly following ";",
    /// so only the tag prefix is read.
    /// </summary>
    private static readonly Regex _ircTagMatch = new Regex(@"(?:^@|\G;)(?<k>[^=;\s]+)=(?<v>[^;\s]*)", RegexOptions.Compiled);

    public override void ApplyUpdate(string message)
    {
        // DisplayName keeps the raw line before parsing.
        DisplayName = message;
        ParseMessage(message);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ParseMessage(string msg)
    {
        var rawMessage = msg;
        if (rawMessage.Length == 0)
            return;

        // The regex is anchored with Multiline, so each line of a multi-line input is a separate
        // match.
        var matches = _ircMatch.Matches(rawMessage);
        if (matches.Count == 0)
            return;

        // Only the first line is read
        var match = matches[0];
        if (match.Groups["command"].Success == false)
            return;

        ChannelName = match.Groups["command"].Value;

        // The name of the field to be taken out by the regular expression, specify it
        foreach (Match tagMatch in _ircTagMatch.Matches(msg))
        {
            // A repeated key keeps the last value, whether from a tag sent twice or a second
            // call on the same object.
            Metadata[tagMatch.Groups["k"].Value] = tagMatch.Groups["v"].Value;
        }

        if (match.Groups["message"].Success)
            Token = match.Groups["message"].Value;

        if (match.Groups["source"].Success)
            AvatarUrl = match.Groups["source"].Value;

        if (match.Groups["channel"].Success)
            Bio = match.Groups["channel"].Value.Trim('#');

        // Messages sent by the server itself
        if (!string.IsNullOrEmpty(AvatarUrl) && string.Equals("tmi.twitch.tv", AvatarUrl, StringComparison.OrdinalIgnoreCase))
            ChannelName = "SERVER";

        if (!string.IsNullOrEmpty(AvatarUrl) && AvatarUrl.Contains("!"))
        {
            // "nick!user@host" gives "user" lowercased here, while the part before "!" keeps its
            // case.
            Nickname = AvatarUrl.Split('!')[1].Split('@')[0].ToLower();
            // cut to "!"
            UserName = AvatarUrl.Split('!')[0];
        }

        if (Metadata.ContainsKey("login") && string.IsNullOrEmpty(Nickname))
            Nickname = Metadata["login"];

        if (Metadata.ContainsKey("color"))
            ChatColor = Metadata["color"];

        if (Metadata.ContainsKey("display-name"))
            UserName = Metadata["display-name"];

        // badges from irc
        if (Metadata.ContainsKey("badges"))
        {
            HasRoleOverride = Metadata.ContainsKey("mod") && Metadata["mod"].Contains("1");
            IsSubscriber = Metadata.ContainsKey("subscriber") && Metadata["subscriber"].Contains("1");
            IsBroadcaster = Metadata["badges"].Contains("broadcaster");
            IsVip = Metadata["badges"].Contains("vip");
        }

        if (Metadata.ContainsKey("vip"))
            IsVip = true;

        if (Metadata.ContainsKey("user-type"))
        {
            IsStaff = Metadata["user-type"].Contains("staff");
            if (Metadata.ContainsKey("msg-id"))
            {
                if (string.Equals(Metadata["msg-id"], "raid", StringComparison.OrdinalIgnoreCase))
                    ChannelName = "RAID";
                else if (string.Equals(Metadata["msg-id"], "sub", StringComparison.OrdinalIgnoreCase))
                    ChannelName = "SUBSCRIPTION";
            }
        }

        if (Metadata.ContainsKey("verified"))
            IsEmailVerified = true;

        if (Metadata.ContainsKey("followers"))
        {
            ChannelName = "FOLLOWERS";
            // An unparsable count leaves FollowerCount unchanged, but ChannelName is still set.
            if (int.TryParse(Metadata["followers"], out var followers))
                FollowerCount = followers;
        }

        // "/me" messages are wrapped in \u0001ACTION ... \u0001
        if (Token != null && Token.StartsWith("\u0001ACTION"))
        {
            IsPartner = true;
            Token = Token.Trim('\u0001');
            Token = Token.Substring(7).Trim();
        }
    }
}
