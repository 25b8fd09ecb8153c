/*
 * Parses a raw IRC-style chat line into the profile fields inherited from ViewerProfile, and
 * defines a JSON-serializable record of chat message data. ProcessInput stores the raw line in
 * DisplayName and then calls ParseMessages. ParseMessages matches the line against AllTagsRegex,
 * splits the tag block with PerTag into the shared Attributes dictionary, and then derives flags
 * and fields from particular keys. Later checks can overwrite earlier ones, so Nickname ends as
 * the last matching marker. ChatMessage3 is separate from the parser and only holds string values
 * under fixed JSON names.
 */
using System;
using Serilog;
using Serilog.Context;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;

public class ChatLogParser : ViewerProfile
{
    public ChatLogParser()
    {

    }

    public override void ProcessInput(string message)
    {
        // DisplayName keeps the raw line even when ParseMessages returns early.
        DisplayName = message;
        ParseMessages(message);
    }


    private static readonly Regex AllTagsRegex = new Regex(@"^(@(?<all_tags>[^\s]+)\s)?:(?<prefix>[^\s]+)\s(?<cmd_params>.*)$",
RegexOptions.Multiline | RegexOptions.Compiled);

    /// <summary>
    /// Each match is one key=value pair with an optional trailing semicolon, so "a=1;b=" yields (a,
    /// "1") and (b, "").
    /// </summary>
    private static readonly Regex PerTag = new Regex("([^=]+)=([^;]*);?",
        RegexOptions.Multiline | RegexOptions.Compiled);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ParseMessages(string m)
    {
        MatchCollection allTagsMatch;
        int i;

        if (m.Length == 0)
        {
            return;
        }

        // With Multiline, several lines can match, but only the first match (index i) is read
        // below.
        allTagsMatch = AllTagsRegex.Matches(m);
        if (allTagsMatch.Count == 0)
        {
            return;
        }

        i = 0;
        // A line without a leading tag block changes nothing beyond DisplayName.
        if (!allTagsMatch[i].Groups["all_tags"].Success)
        {
            return;
        }

        // Nickname first holds the raw tag block; the marker checks below may replace it.
        Nickname = allTagsMatch[i].Groups["all_tags"].Value;

        // PerTag runs over all_tags only; Attributes.Add throws on a repeated key, including one left
        // from an earlier call on this instance.
        var matches = PerTag.Matches(allTagsMatch[i].Groups["all_tags"].Value);
        foreach (Match match in matches)
        {
            Attributes.Add(match.Groups[1].Value, match.Groups[2].Value);
        }

        if (allTagsMatch[i].Groups["cmd_params"].Success)
        {
            Contents = allTagsMatch[i].Groups["cmd_params"].Value;
        }

        if (allTagsMatch[i].Groups["prefix"].Success)
        {
            Bio = allTagsMatch[i].Groups["prefix"].Value;
        }

        if (allTagsMatch[i].Groups["channel"].Success)
        {
            Notes = allTagsMatch[i].Groups["channel"].Value.Trim('#');
        }

        if (!string.IsNullOrEmpty(Bio) && string.Equals("server_prefix", Bio, StringComparison.OrdinalIgnoreCase))
        {
            Nickname = "server_message_type";
        }

        if (!string.IsNullOrEmpty(Bio) && Bio.Contains("user_separator"))
        {
            // Splits the prefix at '!' and '@': for "Nick!Login@host" Color becomes "login" and
            // BadgeText "Nick".
            Color = Bio.Split('!')[1].Split('@')[0].ToLower();
            BadgeText = Bio.Split('!')[0];
        }

        // The tag value is only a fallback; a Color taken from the prefix wins.
        if (Attributes.ContainsKey("login_key") && string.IsNullOrEmpty(Color))
        {
            Color = Attributes["login_key"];
        }

        if (Attributes.ContainsKey("pending_key"))
        {
            Timezone = Attributes["pending_key"];
        }

        // Unlike Color, this tag overrides the BadgeText taken from the prefix.
        if (Attributes.ContainsKey("badge_text_key"))
        {
            BadgeText = Attributes["badge_text_key"];
        }

        if (Attributes.ContainsKey("badges"))
        {
            IsBroadcaster = Attributes["badges"].Contains("broadcaster");
            // A missing "moderator_key" or "partner_key" counts as not set.
            IsModerator = Attributes.ContainsKey("moderator_key") && Attributes["moderator_key"].Contains("moderator_value");
            // IsPartner is also true for any broadcaster, because IsBroadcaster is ORed in.
            IsPartner = IsBroadcaster | (Attributes.ContainsKey("partner_key") && Attributes["partner_key"].Contains("partner_value"));
            IsVip = Attributes["badges"].Contains("vip_badge");
        }

        // The key's presence alone sets IsVip, even when the badges check above set it false.
        if (Attributes.ContainsKey("vip_key"))
        {
            IsVip = true;
        }

        if (Attributes.ContainsKey("type_key"))
        {
            IsMuted = Attributes.ContainsKey("note_key") && Attributes["note_key"].Contains("note_value");
            // alt_type_key is consulted only when type_key exists and does not match.
            if (string.Equals(Attributes["type_key"], "type_value", StringComparison.OrdinalIgnoreCase))
            {
                Nickname = "type_message";
            }
            else if (Attributes.ContainsKey("alt_type_key") && string.Equals(Attributes["alt_type_key"], "type_value", StringComparison.OrdinalIgnoreCase))
            {
                Nickname = "alt_type_message";
            }
        }

        if (Attributes.ContainsKey("following_key"))
        {
            IsFollowing = true;
        }

        // Checked last among the markers, so it overrides any Nickname set above; Convert.ToInt32
        // throws on a non-numeric or out-of-range value.
        if (Attributes.ContainsKey("number_key"))
        {
            Nickname = "numbered_message";
            RetryCount = Convert.ToInt32(Attributes["number_key"]);
        }

        if (Contents == null)
        {
            return;
        }

        // Text wrapped in \x0001 is an action line: after stripping the markers, the first 7
        // characters are dropped, e.g. "ACTION waves" becomes "waves". Shorter text is only
        // trimmed.
        if (Contents.StartsWith("\x0001"))
        {
            IsBlocked = true;
            Contents = Contents.Trim('\x0001');
            Contents = Contents.Length >= 7 ? Contents.Substring(7).Trim() : Contents.Trim();
        }
    }
}

/// <summary>
/// Each property only reads and writes its backing field; the JsonProperty names set the keys
/// Newtonsoft.Json uses, e.g. MessageBody appears as "msgBody".
/// </summary>
[Serializable]
public class ChatMessage3
{
    private string _userId;
    private string _userLogin;
    private string _userName;
    private string _msgId;
    private string _msgBody;
    private string _threadMsgId;
    private string _threadUserLogin;

    [Newtonsoft.Json.JsonProperty("userId")]
    public string UserId
    {
        get => _userId;
        set => _userId = value;
    }

    [Newtonsoft.Json.JsonProperty("userLogin")]
    public string UserLogin
    {
        get => _userLogin;
        set => _userLogin = value;
    }

    [Newtonsoft.Json.JsonProperty("userName")]
    public string UserName
    {
        get => _userName;
        set => _userName = value;
    }

    [Newtonsoft.Json.JsonProperty("msgId")]
    public string MessageId
    {
        get => _msgId;
        set => _msgId = value;
    }

    [Newtonsoft.Json.JsonProperty("msgBody")]
    public string MessageBody
    {
        get => _msgBody;
        set => _msgBody = value;
    }

    [Newtonsoft.Json.JsonProperty("threadMsgId")]
    public string ThreadMessageId
    {
        get => _threadMsgId;
        set => _threadMsgId = value;
    }

    [Newtonsoft.Json.JsonProperty("threadUserLogin")]
    public string ThreadUserLogin
    {
        get => _threadUserLogin;
        set => _threadUserLogin = value;
    }
}
