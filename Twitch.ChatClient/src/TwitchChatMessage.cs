/*
 * Parses one raw chat line into fields. A compiled multiline pattern must match, and its required
 * group must succeed, or parsing stops. A second pattern then collects every key/value tag into
 * the tags dictionary. Optional groups fill path, rawValue and fragment. Later steps derive
 * category, name, flags and currentName from rawValue and from tag lookups, and later steps
 * overwrite earlier ones. ProcessInput is the entry point and stores the input in source before
 * parsing.
 */
using System;

public class TwitchChatMessage : IrcMessage
{
    private static readonly System.Text.RegularExpressions.Regex messagePattern = new System.Text.RegularExpressions.Regex(Module.r<string>(144516304), System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Multiline);

    private static readonly System.Text.RegularExpressions.Regex tagPattern = new System.Text.RegularExpressions.Regex(Module.p<string>(-2138322696), System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Multiline);

    public TwitchChatMessage()
    { }

    public override void ProcessInput(string message)
    {
        source = message;
        ParseEntries(message);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ParseEntries(string message)
    {
        // Empty input returns before any field is touched.
        if (message.Length == 0)
        {
            return;
        }

        var matches = messagePattern.Matches(message);

        if (matches.Count == 0)
        {
            return;
        }

        // Only the first match supplies the main fields, while tagPattern below scans the whole
        // message, including any later lines.
        var match = matches[0];

        if (!match.Groups[Module.r<string>(594051436)].Success)
        {
            return;
        }

        currentName = match.Groups[Module.p<string>(-905941843)].Value;

        var entries = tagPattern.Matches(message);

        foreach (System.Text.RegularExpressions.Match entry in entries)
        {
            // Dictionary.Add throws ArgumentException if the same tag key appears twice in the
            // message.
            tags.Add(entry.Groups[Module.q<string>(-1386492485)].Value, entry.Groups[Module.q<string>(255848549)].Value);
        }

        if (match.Groups[Module.r<string>(-627008483)].Success)
        {
            path = match.Groups[Module.s<string>(411588244)].Value;
        }

        if (match.Groups[Module.q<string>(779121619)].Success)
        {
            rawValue = match.Groups[Module.p<string>(780676481)].Value;
        }

        if (match.Groups[Module.s<string>(-497661906)].Success)
        {
            // Trim removes every leading and trailing '#', so "##room#" becomes "room".
            fragment = match.Groups[Module.o<string>(-546534388)].Value.Trim(new[] { '#' });
        }

        if (!string.IsNullOrEmpty(rawValue))
        {
            if (string.Equals(Module.p<string>(1483434116), rawValue, StringComparison.OrdinalIgnoreCase))
            {
                currentName = Module.p<string>(241946046);
            }

            if (rawValue.Contains(Module.o<string>(359253367)))
            {
                // For a rawValue of "Nick!User@host", category becomes "user" and name becomes
                // "Nick". Name may be replaced again by a tag further down.
                category = rawValue.Split(new[] { '!' })[1].Split(new[] { '@' })[0].ToLower();
                name = rawValue.Split(new[] { '!' })[0];
            }
        }

        // The tag only fills category when rawValue did not already supply one.
        if (tags.ContainsKey(Module.p<string>(-1755322483)) && string.IsNullOrEmpty(category))
        {
            category = tags[Module.p<string>(-1755322483)];
        }

        if (tags.ContainsKey(Module.o<string>(1168481464)))
        {
            lastValue = tags[Module.p<string>(-1687120964)];
        }

        if (tags.ContainsKey(Module.o<string>(-862069285)))
        {
            name = tags[Module.o<string>(-862069285)];
        }

        if (tags.ContainsKey(Module.o<string>(-706158753)))
        {
            // These flags are substring tests on a single tag value, so any value that merely
            // contains the searched text sets them.
            lowBits = tags[Module.q<string>(1229872865)].Contains(Module.s<string>(117321608));
            highBits = tags[Module.r<string>(818819002)].Contains(Module.s<string>(-973778572));

            combinedBits = lowBits | tags[Module.p<string>(-422157221)].Contains(Module.q<string>(-96440266));

            IsVip = tags[Module.r<string>(818819002)].Contains(Module.s<string>(-1701178692));
        }

        if (tags.ContainsKey(Module.s<string>(-1519328662)))
        {
            // The presence of this key alone forces IsVip to true, overriding the value derived
            // above.
            IsVip = true;
        }

        if (tags.ContainsKey(Module.s<string>(-1565613508)))
        {
            hasTag = tags[Module.q<string>(1121369818)].Contains(Module.o<string>(778705134));

            // Each step that assigns currentName overwrites the previous one, so the assignment at
            // the step below wins whenever its tag is present.
            if (string.Equals(tags[Module.q<string>(1121369818)], Module.q<string>(-1811303124), StringComparison.OrdinalIgnoreCase))
            {
                currentName = Module.p<string>(523049100);
            }
            else if (string.Equals(tags[Module.s<string>(-1565613508)], Module.o<string>(1721595992), StringComparison.OrdinalIgnoreCase))
            {
                currentName = Module.p<string>(1470178410);
            }
        }

        if (tags.ContainsKey(Module.p<string>(-2122031251)))
        {
            isEnabled = true;
        }

        if (tags.ContainsKey(Module.r<string>(-337426191)))
        {
            currentName = Module.p<string>(-1419273616);
            // Convert.ToInt32 throws FormatException if the tag value is empty or not numeric.
            pageNumber = Convert.ToInt32(tags[Module.p<string>(-1700376670)]);
        }

        if (path != null && path.StartsWith(Module.r<string>(-1558486110)))
        {
            isActive = true;
            path = path.Trim(new[] { '\u0001' });
            path = path.Substring(7).Trim();
        }
    }
}
