/*
 * Parses one chat protocol line into fields inherited from CacheOptions. Load keeps the raw text
 * and calls ParseContent, which reads command, message, prefix and channel from the first
 * MessageRegex match and collects key/value pairs with TagRegex. User name, color, badge flags,
 * subscriber, room and action state are then derived from the prefix and tags. Later steps may
 * overwrite Command and SenderInfo set by earlier ones. Both regexes are built once in the static
 * constructor and shared by all instances.
 */
using System;
using System.Text.RegularExpressions;

public class PageParser : CacheOptions
{
    private static readonly Regex MessageRegex;

    private static readonly Regex TagRegex;

    public override void Load(string b)
    {
        RawText = b;
        this.ParseContent(b);
    }

    public void ParseContent(string b)
    {
        // Empty input, no match or a failed required group returns early, leaving every field as
        // it was.
        if (b.Length == 0)
        {
            return;
        }
        MatchCollection matchCollection = MessageRegex.Matches(b);
        if (matchCollection.Count == 0)
        {
            return;
        }
        // Only the first match is used; tags are not read when this group fails.
        if (!matchCollection[0].Groups[Module.r<string>(1746402904)].Success)
        {
            return;
        }
        Command = matchCollection[0].Groups["command"].Value;
        MatchCollection matchCollection2 = TagRegex.Matches(b);
        foreach(Match match in matchCollection2)
        {
            Tags.Add(match.Groups["key"].Value, match.Groups["value"].Value);
        }
        if (matchCollection[0].Groups["msg"].Success)
        {
            Message = matchCollection[0].Groups[Module.s<string>(-350183024)].Value;
        }
        if (matchCollection[0].Groups[Module.q<string>(948189879)].Success)
        {
            Prefix = matchCollection[0].Groups[Module.q<string>(948189879)].Value;
        }
        if (matchCollection[0].Groups[Module.o<string>(1220519860)].Success)
        {
            Channel = matchCollection[0].Groups[Module.q<string>(1256196136)].Value.Trim(new char[]
            {
                '#'
            });
        }
        // Command can be replaced several times below; the last matching check wins.
        if (!string.IsNullOrEmpty(Prefix) && string.Equals(Module.r<string>(1690435265), Prefix, StringComparison.OrdinalIgnoreCase))
        {
            Command = Module.o<string>(-1424314506);
        }
        if (!string.IsNullOrEmpty(Prefix) && Prefix.Contains(Module.q<string>(79886221)))
        {
            // For example, "nick!user@host" gives array[0] "nick" and array[1] "user@host", so
            // UserName is "user" and SenderInfo is "nick".
            string[] array = Prefix.Split(new char[]
            {
                '!'
            });
            UserName = array[1].Split(new char[]
            {
                '@'
            })[0].ToLower();
            SenderInfo = array[0];
        }
        if (Tags.ContainsKey("display-name"))
        {
            // The display-name tag is used only when the prefix supplied no user name.
            if (string.IsNullOrEmpty(UserName))
            {
                UserName = Tags["display-name"];
            }
        }
        if (Tags.ContainsKey("color"))
        {
            Color = Tags["color"];
        }
        if (Tags.ContainsKey("tmi-sent-ts"))
        {
            // The timestamp tag replaces any SenderInfo taken from the prefix.
            SenderInfo = Tags["tmi-sent-ts"];
        }
        if (Tags.ContainsKey("badges"))
        {
            // These are substring checks on the whole badges value. A moderator badge also sets
            // IsPrivileged.
            IsModerator = Tags["badges"].Contains("moderator");
            HasSubscriberBadge = Tags["badges"].Contains("subscriber");
            IsPrivileged = IsModerator | Tags["badges"].Contains("vip");
            HasSpecialBadge = Tags["badges"].Contains(Module.o<string>(-27787802));
        }
        if (Tags.ContainsKey(Module.s<string>(1930985126)))
        {
            HasSpecialBadge = true;
        }
        if (Tags.ContainsKey(Module.o<string>(1073461022)))
        {
            HasCheerEmote = Tags["emotes"].Contains("cheerwhal");
            if (string.Equals(Tags[Module.o<string>(1073461022)], Module.r<string>(1744103337), StringComparison.OrdinalIgnoreCase))
            {
                Command = Module.s<string>(-2076443434);
            }
            else if (string.Equals(Tags[Module.p<string>(1965961729)], Module.q<string>(1674880388), StringComparison.OrdinalIgnoreCase))
            {
                Command = Module.p<string>(-1641528715);
            }
        }
        if (Tags.ContainsKey("subscriber"))
        {
            IsSubscriber = true;
        }
        if (Tags.ContainsKey(Module.o<string>(1969736498)))
        {
            Command = Module.o<string>(-1176509300);
            // Convert.ToInt32 throws on a non-numeric room-id value.
            RoomId = Convert.ToInt32(Tags["room-id"]);
        }
        if (Message != null && Message.StartsWith(Module.r<string>(1527131482)))
        {
            IsAction = true;
            // The first seven characters are dropped. Whitespace and then U+0001 characters are
            // trimmed from both ends.
            Message = Message.Substring(7).Trim();
            Message = Message.Trim(new char[]
            {
                '\u0001'
            });
        }
    }

    static PageParser()
    {
        // RegexOptions.Compiled makes construction slower but matching faster, and this cost is
        // paid once per process.
        MessageRegex = new Regex(Module.q<string>(-1648012681), RegexOptions.Compiled | RegexOptions.Multiline);
        TagRegex = new Regex(Module.p<string>(1734566827), RegexOptions.Compiled | RegexOptions.Multiline);
    }
}
