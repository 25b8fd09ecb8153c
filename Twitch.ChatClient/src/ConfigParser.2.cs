using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

/// <summary>
/// Viewer record built from one raw chat line. Each parse adds to Metadata, so a fresh instance is
/// expected per line.
/// </summary>
public class ConfigParser : ChatViewer
{
    public ConfigParser()
    { }

    /// <summary>
    /// Keeps the raw line as DisplayName before parsing, so it is set even when parsing stops
    /// early.
    /// </summary>
    public override void NotSupported(string b)
    {
        DisplayName = b;
        ParseEntries(b);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ParseEntries(string b)
    {
        // An empty line leaves every field untouched. A null line throws here.
        if (b.Length == 0)
            return;

        MatchCollection matchCollection = _MessageRegex.Matches(b);
        if (matchCollection.Count == 0)
            return;

        // Only the first match is used, even when the line holds several.
        Match match = matchCollection[0];
        if (!match.Groups[Module.q<string>(-954663479)].Success)
            return;

        ChannelName = match.Groups[Module.q<string>(-954663479)].Value;

        foreach (Match tagMatch in _TagRegex.Matches(b))
            if (!Metadata.ContainsKey(tagMatch.Groups[Module.o<string>(1815471452)].Value))
                Metadata.Add(tagMatch.Groups[Module.o<string>(1815471452)].Value, tagMatch.Groups[Module.o<string>(-2129260874)].Value);

        if (match.Groups[Module.s<string>(-1646326051)].Success)
            ColorHex = match.Groups[Module.s<string>(-1646326051)].Value;

        if (match.Groups[Module.s<string>(711554168)].Success)
            Tag = match.Groups[Module.o<string>(-2012515884)].Value;

        if (match.Groups[Module.p<string>(726029055)].Success)
        {
            Description = match.Groups[Module.r<string>(760992194)].Value.Trim('#');
        }
        else
        {
            // Runs only when the first match lacks that group, and may replace ChannelName.
            if (!string.IsNullOrEmpty(Tag) && string.Equals(Module.q<string>(806242854), Tag, StringComparison.OrdinalIgnoreCase))
                ChannelName = Module.r<string>(-191790224);

            if (!string.IsNullOrEmpty(Tag) && Tag.Contains(Module.p<string>(341302090)))
            {
                // Bio is the text between the first '!' and the next '@', lowercased, and Locale
                // is the text before '!'. For example, "a!b@c" gives Bio "b" and Locale "a".
                Bio = Tag.Split('!')[1].Split('@')[0].ToLower();
                Locale = Tag.Split('!')[0];
            }

            // The tag fills Bio only when the prefix did not.
            if (Metadata.ContainsKey(Module.s<string>(-1023696236)) && string.IsNullOrEmpty(Bio))
                Bio = Metadata[Module.q<string>(419833641)];

            if (Metadata.ContainsKey(Module.p<string>(1988421811)))
                Title = Metadata[Module.q<string>(-211336082)];

            // This tag overrides any Locale taken from the prefix.
            if (Metadata.ContainsKey(Module.q<string>(-1608845381)))
                Locale = Metadata[Module.q<string>(-1608845381)];

            if (Metadata.ContainsKey(Module.p<string>(284663578)))
            {
                IsStaff = Metadata[Module.s<string>(-1009309998)].Contains(Module.s<string>(321259505));
                IsPartner = Metadata[Module.s<string>(-1009309998)].Contains(Module.r<string>(-1922550600));
                // IsAffiliate is also true whenever IsStaff is.
                IsAffiliate = IsStaff | Metadata[Module.o<string>(623424218)].Contains(Module.q<string>(-1143008948));
                IsVip = Metadata[Module.s<string>(-1009309998)].Contains(Module.r<string>(1784673024));
            }

            // This tag sets IsVip regardless of the check above.
            if (Metadata.ContainsKey(Module.s<string>(2140812227)))
                IsVip = true;

            if (Metadata.ContainsKey(Module.o<string>(1726259943)))
            {
                IsBanned = Metadata[Module.o<string>(1726259943)].Contains(Module.s<string>(506983937));
                if (string.Equals(Metadata[Module.o<string>(1726259943)], Module.r<string>(857867118), StringComparison.OrdinalIgnoreCase))
                    ChannelName = Module.s<string>(-1921819917);
                else if (string.Equals(Metadata[Module.o<string>(1726259943)], Module.p<string>(-1803476333), StringComparison.OrdinalIgnoreCase))
                    ChannelName = Module.o<string>(-461055853);
            }
        }

        if (Metadata.ContainsKey(Module.p<string>(-854321828)))
            IsMuted = true;

        // Checked last, so it wins over every earlier ChannelName. Convert.ToInt32 throws on a
        // non-numeric or out-of-range value.
        if (Metadata.ContainsKey(Module.o<string>(-1861995733)))
        {
            ChannelName = Module.p<string>(-1044152729);
            UserId = Convert.ToInt32(Metadata[Module.o<string>(-1861995733)]);
        }

        if (ColorHex == null || !ColorHex.StartsWith(Module.p<string>(-1233983630)))
            return;

        IsLive = true;
        ColorHex = ColorHex.Trim('\u0001');
        ColorHex = ColorHex.Substring(7).Trim();
    }

    /// <summary>
    /// Multiline makes ^ and $ match at each line break.
    /// </summary>
    private static readonly Regex _MessageRegex = new Regex(Module.q<string>(115754869), RegexOptions.Compiled | RegexOptions.Multiline);
    private static readonly Regex _TagRegex = new Regex(Module.r<string>(767486322), RegexOptions.Compiled | RegexOptions.Multiline);
}
