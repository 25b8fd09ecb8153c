/*
 * Parses one raw protocol line into the inherited viewer fields. ApplyPatch stores the line and
 * calls ParseLine, which splits it into a tag dictionary (Attributes), a source prefix
 * (ChannelName and Bio), a command (Login), a first '#' parameter (Timezone) and the other
 * parameters (Tags). ApplyPatch then derives identity, flags, badges and emotes from those parts,
 * reading the badge-set dictionary, the cheermote dictionary and the provider list given at
 * construction. Emotes placed by tag ranges are handled first and their names are recorded, so the
 * later word scan skips them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Only the lookup tables are declared here; every parsed value is written to inherited
/// ViewerRecord members.
/// </summary>
public class ConfigParser : ViewerRecord
{
    private readonly List<ApiClientBase> _emoteProviders;
    private readonly Dictionary<string, ConfigEntry> _cheermotes;
    private readonly Dictionary<string, BadgeSet> _badgeSets;
    /// <summary>
    /// When false, the tag-range emotes, cheers and provider emotes are all skipped.
    /// </summary>
    private readonly bool _parseEmotes;

    /// <summary>
    /// True only when the prefix is non-blank and contains both compared strings; ApplyPatch relies
    /// on this before splitting the prefix on '!' and '@'.
    /// </summary>
    public bool IsRootSection
    {
        get
        {
            if (string.IsNullOrWhiteSpace(ChannelName))
                return false;

            if (!ChannelName.Contains(Module.p<string>(940762306)))
                return false;

            return ChannelName.Contains(Module.q<string>(106765722));
        }
    }

    /// <summary>
    /// Excludes IsRootSection: a prefix that passes that check is never global, even if it also
    /// contains this property's compared string.
    /// </summary>
    public bool IsGlobalScope
    {
        get
        {
            if (string.IsNullOrWhiteSpace(ChannelName))
                return false;

            if (IsRootSection)
                return false;

            return ChannelName.Contains(Module.s<string>(-1236951222));
        }
    }

    /// <summary>
    /// The collections are stored as references, so changes the caller makes to them later are seen
    /// by later parses.
    /// </summary>
    public ConfigParser(bool parseEmotes, List<ApiClientBase> emoteProviders, Dictionary<string, ConfigEntry> cheermotes, Dictionary<string, BadgeSet> badgeSets)
    {
        _parseEmotes = parseEmotes;
        _emoteProviders = emoteProviders;
        _cheermotes = cheermotes;
        _badgeSets = badgeSets;
    }

    /// <summary>
    /// Order matters: ParseLine must fill Attributes, Tags, ChannelName and Login first, and Text
    /// must be set before the emote ranges and cheer positions index into it.
    /// </summary>
    public override void ApplyPatch(string line)
    {
        DisplayName = line;
        ParseLine(line.AsSpan());

        // The last parameter is the message text; for 'CMD #c :hi there' Tags ends with 'hi
        // there'.
        if (Tags.Count > 0)
            Text = Tags[Tags.Count - 1];

        if (IsRootSection)
        {
            if (!string.Equals(Module.o<string>(-387516676), Bio, StringComparison.OrdinalIgnoreCase))
            {
                // Expects the form nick!user@host: for 'a!b@c', Nickname becomes 'a' and UserName
                // becomes 'b'. If '!' or '@' is absent, IndexOf returns -1 and Slice throws.
                ReadOnlySpan<char> prefix = ChannelName.AsSpan();
                int separator = prefix.IndexOf('!');
                Nickname = prefix.Slice(0, separator).ToString();
                prefix = prefix.Slice(separator + 1);
                separator = prefix.IndexOf('@');
                UserName = prefix.Slice(0, separator).ToString();
            }
            else
            {
                // The command is replaced here. Only a two-parameter line whose second parameter
                // contains the searched text supplies a name: its first space-separated word,
                // lower-cased again for UserName.
                Login = Module.q<string>(-496536775);
                if (Tags.Count == 2 && Tags[1].IndexOf(Module.r<string>(125605972), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    Nickname = Tags[1].Split(' ').First();
                    UserName = Nickname.ToLowerInvariant();
                }
            }
        }

        // The value is read as Unix milliseconds, so '1500' is one and a half seconds past the
        // epoch; a non-numeric value makes Convert.ToInt64 throw.
        if (Attributes.TryGetValue(Module.s<string>(504134962), out string sentAt))
            UpdatedAt = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(sentAt)).DateTime;

        // The tag fills UserName only when prefix parsing left it null or empty.
        if (Attributes.ContainsKey(Module.q<string>(444776587)) && string.IsNullOrEmpty(UserName))
            UserName = Attributes[Module.s<string>(262880805)];

        if (Attributes.ContainsKey(Module.s<string>(-1122535052)))
            Locale = Attributes[Module.o<string>(-463963868)];

        if (Attributes.ContainsKey(Module.o<string>(-2045908907)))
            Nickname = Attributes[Module.r<string>(545988507)];

        if (Attributes.ContainsKey(Module.s<string>(-786847648)))
            Status = Attributes[Module.s<string>(-786847648)];

        // The value is a comma list of name/value pairs. Each pair is split at its first '/', and
        // only a pair whose name equals the compared string sets Level; for two matching pairs the
        // later one wins.
        if (Attributes.ContainsKey(Module.r<string>(-1055658954)))
        {
            ReadOnlySpan<char> badgeInfo = Attributes[Module.r<string>(-1055658954)].AsSpan();
            while (badgeInfo.Length > 0)
            {
                int infoEnd = badgeInfo.IndexOf(',');
                ReadOnlySpan<char> info;
                if (infoEnd == -1)
                {
                    info = badgeInfo;
                    badgeInfo = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    info = badgeInfo.Slice(0, infoEnd);
                    badgeInfo = badgeInfo.Slice(infoEnd + 1);
                }

                int infoSlash = info.IndexOf('/');
                ReadOnlySpan<char> infoName = info.Slice(0, infoSlash);
                ReadOnlySpan<char> infoValue = info.Slice(infoSlash + 1);
                if (infoName.ToString() == Module.q<string>(-1697614860))
                    Level = Convert.ToInt32(infoValue.ToString());
            }
        }

        // Each flag is a substring test, so it is set when the compared text appears anywhere in
        // the tag value. IsPrivileged also becomes true whenever IsModerator is.
        if (Attributes.ContainsKey(Module.p<string>(-1945955339)))
        {
            IsModerator = Attributes[Module.r<string>(1791469455)].Contains(Module.q<string>(1468124168));
            IsVip = Attributes[Module.r<string>(1791469455)].Contains(Module.p<string>(-343251866));
            IsPartner = Attributes[Module.o<string>(-13096047)].Contains(Module.r<string>(1435302942));
            IsPrivileged = IsModerator | Attributes[Module.s<string>(2011528095)].Contains(Module.s<string>(1199273246));
            IsBroadcaster = Attributes[Module.r<string>(1791469455)].Contains(Module.q<string>(-413633140));
        }

        // The presence of this tag alone sets IsBroadcaster, overriding a false from the block
        // above.
        if (Attributes.ContainsKey(Module.q<string>(815079490)))
            IsBroadcaster = true;

        if (Attributes.ContainsKey(Module.p<string>(-2026206603)))
        {
            IsMuted = Attributes[Module.o<string>(-1833904111)].Contains(Module.s<string>(-1354607866));
            if (string.Equals(Attributes[Module.s<string>(-435497953)], Module.r<string>(985790788), StringComparison.OrdinalIgnoreCase))
                Login = Module.r<string>(1482302913);
            else if (string.Equals(Attributes[Module.o<string>(-1833904111)], Module.s<string>(-1585060443), StringComparison.OrdinalIgnoreCase))
                Login = Module.q<string>(-391525504);
        }

        // Only a value of exactly 1 sets the flag; a non-numeric value makes Convert.ToInt32
        // throw.
        if (Attributes.ContainsKey(Module.s<string>(-1469024036)) && Convert.ToInt32(Attributes[Module.p<string>(-292323412)]) == 1)
            IsFlagged = true;

        if (Attributes.ContainsKey(Module.r<string>(-1752325323)))
            IsHidden = true;

        // The presence of this tag marks the record deleted and keeps the tag's value as Note.
        if (Attributes.TryGetValue(Module.o<string>(-2135289784), out string note))
        {
            IsDeleted = true;
            Note = note;
        }

        if (Text != null && Text.StartsWith(Module.r<string>(1361377047)))
        {
            IsAction = true;
            Text = Text.Trim('\u0001');
            Text = Text.Substring(7).Trim();
        }

        // Score gates the word scan below: words are tested as cheers only when Score is positive.
        if (Attributes.ContainsKey(Module.o<string>(-66097246)))
            Score = Convert.ToInt32(Attributes[Module.s<string>(-541812938)]);

        if (Attributes.ContainsKey(Module.r<string>(713914344)))
            IsReviewed = true;

        // Each comma-separated setId/version pair is looked up in _badgeSets, then among that
        // set's versions by exact id. Pairs with an empty part, an unknown set or an unknown
        // version are skipped, and matches are added to Penalties.
        if (Attributes.ContainsKey(Module.o<string>(-13096047)))
        {
            ReadOnlySpan<char> badges = Attributes[Module.q<string>(-1603657407)].AsSpan();
            while (badges.Length > 0)
            {
                int badgeEnd = badges.IndexOf(',');
                ReadOnlySpan<char> badge;
                if (badgeEnd == -1)
                {
                    badge = badges;
                    badges = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    badge = badges.Slice(0, badgeEnd);
                    badges = badges.Slice(badgeEnd + 1);
                }

                int badgeSlash = badge.IndexOf('/');
                string setId = badge.Slice(0, badgeSlash).ToString();
                string version = badge.Slice(badgeSlash + 1).ToString();
                if (!string.IsNullOrEmpty(setId) && !string.IsNullOrEmpty(version) && _badgeSets.TryGetValue(setId, out BadgeSet badgeSet))
                {
                    CacheNode badgeVersion = badgeSet.GetVersions().FirstOrDefault(v => string.Equals(v.GetId(), version));
                    if (badgeVersion != null)
                        Penalties.Add(new Badge(badgeSet.GetSetId(), version, badgeVersion.GetImageUrl()));
                }
            }
        }

        // Holds the names of emotes placed by tag ranges; the word scan skips these words so they
        // are not added twice.
        HashSet<string> knownEmotes = new HashSet<string>();
        if (_parseEmotes && Attributes.ContainsKey(Module.q<string>(-320545103)))
        {
            // Entries are separated by '/', and each has the form 'id:range,range'. For
            // 'e1:0-3,5-8' with Text 'abcd abcd', two entries with id e1 and text 'abcd' are
            // added.
            ReadOnlySpan<char> emotes = Attributes[Module.r<string>(1648025055)].AsSpan();
            while (emotes.Length > 0)
            {
                int emoteEnd = emotes.IndexOf('/');
                ReadOnlySpan<char> emoteEntry;
                if (emoteEnd != -1)
                {
                    emoteEntry = emotes.Slice(0, emoteEnd);
                    emotes = emotes.Slice(emoteEnd + 1);
                }
                else
                {
                    emoteEntry = emotes;
                    emotes = ReadOnlySpan<char>.Empty;
                }

                int idEnd = emoteEntry.IndexOf(':');
                ReadOnlySpan<char> emoteId = emoteEntry.Slice(0, idEnd);
                ReadOnlySpan<char> ranges = emoteEntry.Slice(idEnd + 1);
                while (ranges.Length > 0)
                {
                    int rangeEnd = ranges.IndexOf(',');
                    ReadOnlySpan<char> range;
                    if (rangeEnd == -1)
                    {
                        range = ranges;
                        ranges = ReadOnlySpan<char>.Empty;
                    }
                    else
                    {
                        range = ranges.Slice(0, rangeEnd);
                        ranges = ranges.Slice(rangeEnd + 1);
                    }

                    // Malformed, negative or out-of-bounds ranges are skipped without throwing.
                    // The end is inclusive, so 0-3 covers four characters.
                    int dash = range.IndexOf('-');
                    if (dash > -1
                        && int.TryParse(range.Slice(0, dash).ToString(), out int start)
                        && dash != range.Length - 1
                        && int.TryParse(range.Slice(dash + 1).ToString(), out int end)
                        && Text != null
                        && start >= 0
                        && end >= start
                        && end < Text.Length)
                    {
                        string emoteText = Text.Substring(start, end - start + 1);
                        ChatLogEntry chatEmote = new ChatLogEntry(emoteId.ToString(), emoteText, start, end);
                        Badges.Add(chatEmote);
                        knownEmotes.Add(chatEmote.GetName());
                    }
                }
            }
        }

        // The word scan continues only for the three compared commands; any other command returns
        // here.
        if (Login != Module.q<string>(-1127473817) && Login != Module.o<string>(-1080659758) && Login != Module.q<string>(1949834667))
            return;

        if (!_parseEmotes)
            return;

        // position is the start index of the current word in Text. Consecutive spaces give empty
        // words, which still advance it by one.
        ReadOnlySpan<char> remaining = Text.AsSpan();
        int position = 0;
        while (remaining.Length > 0)
        {
            int wordEnd = remaining.IndexOf(' ');
            ReadOnlySpan<char> word;
            if (wordEnd != -1)
            {
                word = remaining.Slice(0, wordEnd);
                remaining = remaining.Slice(wordEnd + 1);
            }
            else
            {
                word = remaining;
                remaining = ReadOnlySpan<char>.Empty;
            }

            string wordText = word.ToString();
            if (!knownEmotes.Contains(wordText))
            {
                if (Score > 0 && TryParseCheer(word, out ConfigEntry cheermote, out int bits))
                {
                    // Picks the highest tier whose minimum does not exceed the amount. With
                    // minimums 1, 100 and 1000, an amount of 250 picks the 100 tier; if no tier
                    // qualifies, nothing is added.
                    ConfigItem tier = cheermote.GetTiers()
                        .OrderByDescending(t => t.GetMinBits())
                        .FirstOrDefault(t => bits >= t.GetMinBits());
                    if (tier != null)
                    {
                        // The end index is inclusive: a six-character word at position 4 spans 4
                        // to 9.
                        CheerEmote cheer = new CheerEmote(cheermote.GetPrefix(), bits, tier.GetColor(), tier.GetImages().GetImageSet().GetUrls()[Module.p<string>(-1790084321)], position, position + word.Length - 1);
                        Sessions.Add(cheer);
                    }
                }
                else
                {
                    // Providers are tried in list order, and the first one that knows the word
                    // wins.
                    foreach (ApiClientBase provider in _emoteProviders)
                    {
                        if (provider.TryGetEmote(wordText, out EmoteEntry found))
                        {
                            ChatEvent providerEmote = new ChatEvent(found.Id, found.Name, found.Url, position, position + wordText.Length - 1);
                            Badges.Add(providerEmote);
                            break;
                        }
                    }
                }
            }

            // Adds the word length plus the separating space. On the last word wordEnd is -1, so
            // nothing is added and the loop then ends.
            position += wordEnd + 1;
        }
    }

    /// <summary>
    /// Splits a word into a letter-led prefix and trailing digits; 'abc100' gives prefix 'abc' and
    /// 100 bits. It fails for words of two or fewer characters, words not starting with a letter,
    /// words not ending with a digit, unknown prefixes, and amounts that overflow int.
    /// </summary>
    private bool TryParseCheer(ReadOnlySpan<char> word, out ConfigEntry cheermote, out int bits)
    {
        cheermote = null;
        bits = 0;

        if (word.Length > 2 && char.IsLetter(word[0]) && char.IsDigit(word[word.Length - 1]))
        {
            int amountStart = -1;
            for (int i = word.Length - 1; i > 0; i--)
            {
                if (!char.IsDigit(word[i]))
                {
                    amountStart = i + 1;
                    break;
                }
            }

            // If every character after the first is a digit, no split point is found, so 'a100' is
            // not a cheer.
            if (amountStart > -1)
            {
                ReadOnlySpan<char> prefix = word.Slice(0, amountStart);
                if (int.TryParse(word.Slice(amountStart).ToString(), out int amount)
                    && _cheermotes.TryGetValue(prefix.ToString(), out cheermote))
                {
                    bits = amount;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Reads the line in order: an optional '@' tag block, an optional ':' prefix, the command,
    /// then the parameters. A tag block or prefix with no following space throws FormatException.
    /// </summary>
    private void ParseLine(ReadOnlySpan<char> line)
    {
        if (line.Length == 0)
            return;

        if (line.IndexOf('@') == 0)
        {
            int tagsEnd = line.IndexOf(' ');
            if (tagsEnd == -1)
                throw new FormatException(Module.q<string>(1539104569));

            // Tags are ';'-separated key=value pairs. Entries without '=' or with an empty value
            // are dropped, and a repeated key keeps its last value; for '@a=1;b=;c=2 X' only a and
            // c are stored.
            ReadOnlySpan<char> tags = line.Slice(1, tagsEnd - 1);
            while (tags.Length > 0)
            {
                ReadOnlySpan<char> tag;
                int tagEnd = tags.IndexOf(';');
                if (tagEnd != -1)
                {
                    tag = tags.Slice(0, tagEnd);
                    tags = tags.Slice(tagEnd + 1);
                }
                else
                {
                    tag = tags;
                    tags = ReadOnlySpan<char>.Empty;
                }

                int equals = tag.IndexOf('=');
                if (equals > -1 && equals != tag.Length - 1)
                {
                    ReadOnlySpan<char> key = tag.Slice(0, equals);
                    ReadOnlySpan<char> value = tag.Slice(equals + 1);
                    Attributes[key.ToString()] = value.ToString();
                }
            }

            line = line.Slice(tagsEnd + 1);
        }

        if (line.IndexOf(':') == 0)
        {
            int prefixEnd = line.IndexOf(' ');
            if (prefixEnd == -1)
                throw new FormatException(Module.s<string>(-1352447550));

            // ChannelName and Bio both receive the prefix without its colon. ApplyPatch compares
            // Bio and splits ChannelName.
            ChannelName = line.Slice(1, prefixEnd - 1).ToString();
            Bio = ChannelName;
            line = line.Slice(prefixEnd + 1);
        }

        // With no space left, the line is a bare command with no parameters.
        int commandEnd = line.IndexOf(' ');
        if (commandEnd == -1)
        {
            Login = line.ToString();
            return;
        }

        Login = line.Slice(0, commandEnd).ToString();
        line = line.Slice(commandEnd + 1);

        bool channelRead = false;
        while (line.Length > 0)
        {
            int paramEnd = line.IndexOf(' ');
            // A parameter starting with ':' is the trailing text and takes the rest of the line,
            // spaces included.
            if (line.IndexOf(':') == 0)
            {
                Tags.Add(line.Slice(1, line.Length - 1).ToString());
                return;
            }

            // Only the first '#' parameter goes to Timezone, without its '#'; any later one is
            // added to Tags.
            if (!channelRead && line.IndexOf('#') == 0)
            {
                if (paramEnd == -1)
                {
                    Timezone = line.Slice(1, line.Length - 1).ToString();
                    return;
                }

                Timezone = line.Slice(1, paramEnd - 1).ToString();
                channelRead = true;
                line = line.Slice(paramEnd + 1);
                continue;
            }

            if (paramEnd == -1)
            {
                Tags.Add(line.Slice(0).ToString());
                return;
            }

            Tags.Add(line.Slice(0, paramEnd).ToString());
            line = line.Slice(paramEnd + 1);
        }
    }
}
