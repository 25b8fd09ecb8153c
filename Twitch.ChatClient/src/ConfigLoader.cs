/*
 * Parses one raw chat line in IRC form and fills the inherited ViewerProfile fields from it.
 * ProcessInput first strips a Module string into DisplayName, then calls ParseLine. ParseLine
 * splits an optional '@' tag block into Attributes, an optional ':' prefix into Login and Bio, the
 * command into Nickname, and the parameters into Tags. Every later step of ProcessInput reads only
 * those results, so ParseLine must run first. From them it sets flags, subscriber months and
 * badges (matched against _badgeSets), emote ranges (into Sessions) and cheer words (matched
 * against _cheerChannels, into Purchases).
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Adds no state of its own beyond three values fixed at construction; all parsed output lands in
/// members inherited from ViewerProfile.
/// </summary>
public class ConfigLoader : ViewerProfile
{
    /// <summary>
    /// Keyed by the letter part of a cheer word, as prefix "abc" of "abc100"; only TryParseCheer
    /// reads it.
    /// </summary>
    private readonly Dictionary<string, ChannelInfo> _cheerChannels;

    /// <summary>
    /// Keyed by the set name before '/' in each badges attribute entry; each set's entries are then
    /// matched by version name.
    /// </summary>
    private readonly Dictionary<string, UserInfo> _badgeSets;

    /// <summary>
    /// When false, the emote range parsing and the cheer word scan are both skipped.
    /// </summary>
    private readonly bool _parseEmotes;

    /// <summary>
    /// True only when Login is non-blank and contains both Module strings; false in every other
    /// case, including a null Login.
    /// </summary>
    public bool IsRelativePath
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            if (!string.IsNullOrWhiteSpace(Login) && Login.Contains(Module.s<string>(6128661)))
            {
                return Login.Contains(Module.r<string>(1069431719));
            }

            return false;
        }
    }

    /// <summary>
    /// A stricter form of IsRelativePath that also needs a third Module string in Login; a blank
    /// Login gives false.
    /// </summary>
    public bool IsRootedPath
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            if (!string.IsNullOrWhiteSpace(Login))
            {
                if (IsRelativePath)
                {
                    return Login.Contains(Module.s<string>(-1125159248));
                }

                return false;
            }

            return false;
        }
    }

    /// <summary>
    /// The dictionaries are kept as references, so changes the caller makes to them later are seen
    /// by ProcessInput.
    /// </summary>
    public ConfigLoader(bool parseEmotes, Dictionary<string, ChannelInfo> cheerChannels, Dictionary<string, UserInfo> badgeSets)
    {
        _parseEmotes = parseEmotes;
        _cheerChannels = cheerChannels;
        _badgeSets = badgeSets;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void ProcessInput(string b)
    {
        // Taken from the raw input before any parsing, so DisplayName still holds the tag block,
        // prefix and command.
        DisplayName = b.Replace(Module.o<string>(-722095996), "");
        ParseLine(b.AsSpan());
        if (Tags.Count > 0)
        {
            // The last parameter becomes the message text; for a line ending in ":some text" this
            // is the whole trailing text, spaces included.
            MessageText = Tags[Tags.Count - 1];
        }

        if (IsRelativePath)
        {
            // Bio equals Login after ParseLine, so this compares the prefix itself; a
            // nick!user@host prefix such as "ann!bob@host" gives BadgeText "ann" and Color "bob".
            if (!string.Equals(Module.q<string>(333389336), Bio, StringComparison.OrdinalIgnoreCase))
            {
                ReadOnlySpan<char> prefix = Login.AsSpan();
                int index = prefix.IndexOf('!');
                BadgeText = prefix.Slice(0, index).ToString();
                prefix = prefix.Slice(index + 1);
                index = prefix.IndexOf('@');
                Color = prefix.Slice(0, index).ToString();
            }
            else
            {
                Nickname = Module.r<string>(640740573);
                // Only a line with exactly two parameters qualifies; the first space-separated
                // word of the second becomes BadgeText, and its lowercase copy becomes Color.
                if (Tags.Count == 2 && Tags[1].IndexOf(Module.q<string>(344552238), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    BadgeText = Tags[1].Split(' ').First();
                    Color = BadgeText.ToLowerInvariant();
                }
            }
        }

        if (Attributes.TryGetValue(Module.s<string>(-1717949262), out string sentAt))
        {
            // The value is read as Unix milliseconds in UTC, so "1500" gives 1.5 seconds after the
            // epoch; an empty or non-numeric value makes Convert.ToInt64 throw.
            DateTimeOffset sentTime = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(sentAt));
            Timestamp = sentTime.UtcDateTime;
        }

        // The attribute only fills Color when the prefix step left it null or empty.
        if (Attributes.ContainsKey(Module.s<string>(1774371472)) && string.IsNullOrEmpty(Color))
        {
            Color = Attributes[Module.o<string>(100976590)];
        }

        if (Attributes.ContainsKey(Module.s<string>(-1117773990)))
        {
            Timezone = Attributes[Module.o<string>(463706484)];
        }

        if (Attributes.ContainsKey(Module.s<string>(1710866113)))
        {
            // Unlike Color, BadgeText from this attribute always overwrites what the prefix step
            // set.
            BadgeText = Attributes[Module.o<string>(517208463)];
        }

        if (Attributes.ContainsKey(Module.s<string>(1753203019)))
        {
            Language = Attributes[Module.r<string>(1357911095)];
        }

        if (Attributes.ContainsKey(Module.r<string>(1136275046)))
        {
            // Entries are comma-separated "name/version" pairs; for a matching name, as in "x/12",
            // the version 12 becomes SubscriberMonths, and a later matching entry overwrites an
            // earlier one.
            ReadOnlySpan<char> badgeInfo = Attributes[Module.r<string>(1136275046)].AsSpan();
            while (badgeInfo.Length > 0)
            {
                int comma = badgeInfo.IndexOf(',');
                ReadOnlySpan<char> entry;
                if (comma == -1)
                {
                    entry = badgeInfo;
                    badgeInfo = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    entry = badgeInfo.Slice(0, comma);
                    badgeInfo = badgeInfo.Slice(comma + 1);
                }

                int slash = entry.IndexOf('/');
                string name = entry.Slice(0, slash).ToString();
                ReadOnlySpan<char> version = entry.Slice(slash + 1);
                if (name == Module.o<string>(-1007439884) || name == Module.o<string>(-936103912))
                {
                    SubscriberMonths = Convert.ToInt32(version.ToString());
                }
            }
        }

        if (Attributes.ContainsKey(Module.r<string>(-345535095)))
        {
            // All five flags test substring containment, not exact entries, and IsPartner is also
            // true whenever IsBroadcaster is.
            IsBroadcaster = Attributes[Module.o<string>(588544435)].Contains(Module.q<string>(570897270));
            IsModerator = Attributes[Module.q<string>(1201428879)].Contains(Module.q<string>(-1951229166));
            IsSubscriber = Attributes[Module.s<string>(-244236811)].Contains(Module.o<string>(-882601933));
            IsPartner = IsBroadcaster | Attributes[Module.s<string>(-244236811)].Contains(Module.o<string>(142694610));
            IsVip = Attributes[Module.o<string>(588544435)].Contains(Module.s<string>(1014061816));
        }

        if (Attributes.ContainsKey(Module.s<string>(36510354)))
        {
            // The attribute's presence alone sets IsVip, whatever its value and whatever the badge
            // check above found.
            IsVip = true;
        }

        if (Attributes.ContainsKey(Module.p<string>(1409853951)))
        {
            // IsMuted tests containment, while Nickname is replaced only on a case-insensitive
            // exact match with one of two Module strings.
            IsMuted = Attributes[Module.q<string>(1390819200)].Contains(Module.r<string>(1876082356));
            if (string.Equals(Attributes[Module.q<string>(1390819200)], Module.s<string>(1638147514), StringComparison.OrdinalIgnoreCase))
            {
                Nickname = Module.p<string>(-1171462046);
            }
            else if (string.Equals(Attributes[Module.s<string>(-1064395862)], Module.p<string>(-1155977691), StringComparison.OrdinalIgnoreCase))
            {
                Nickname = Module.r<string>(1315235276);
            }
        }

        // Only the value 1 sets IsOnline; no step here ever sets this or the other flags back to
        // false.
        if (Attributes.ContainsKey(Module.s<string>(2119537987)) && Convert.ToInt32(Attributes[Module.q<string>(-2058820231)]) == 1)
        {
            IsOnline = true;
        }

        if (Attributes.ContainsKey(Module.s<string>(-805731141)))
        {
            IsFollowing = true;
        }

        // Each of the seven fields is null when its attribute is absent, through GetValueOrNull.
        if (Attributes.ContainsKey(Module.p<string>(282236110)))
        {
            IsLinked = true;
            ChatMessage3 val2 = new ChatMessage3 {
                MessageId = GetValueOrNull(Attributes, Module.s<string>(164435063)),
                UserLogin = GetValueOrNull(Attributes, Module.o<string>(-1132277835)),
                UserName = GetValueOrNull(Attributes, Module.p<string>(2080777579)),
                MessageBody = GetValueOrNull(Attributes, Module.r<string>(2001713174)),
                UserId = GetValueOrNull(Attributes, Module.r<string>(200731033)),
                ThreadMessageId = GetValueOrNull(Attributes, Module.s<string>(1942805105)),
                ThreadUserLogin = GetValueOrNull(Attributes, Module.p<string>(-556463868))
            };
            Membership = val2;
        }

        if (MessageText != null && MessageText.StartsWith(Module.p<string>(-38743344)))
        {
            MessageText = MessageText.Substring(7).Trim();
            IsBlocked = true;
            MessageText = MessageText.Trim('\u0001');
        }

        if (Attributes.ContainsKey(Module.s<string>(1045357500)))
        {
            // Cheer words are looked for later only when this count is above zero.
            RetryCount = Convert.ToInt32(Attributes[Module.r<string>(-976488060)]);
        }

        if (Attributes.ContainsKey(Module.s<string>(-854539314)))
        {
            IsVerified = true;
        }

        if (Attributes.ContainsKey(Module.s<string>(-244236811)))
        {
            ReadOnlySpan<char> badges = Attributes[Module.o<string>(588544435)].AsSpan();
            while (badges.Length > 0)
            {
                int comma = badges.IndexOf(',');
                ReadOnlySpan<char> badge;
                if (comma == -1)
                {
                    badge = badges;
                    badges = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    badge = badges.Slice(0, comma);
                    badges = badges.Slice(comma + 1);
                }

                int slash = badge.IndexOf('/');
                string setName = badge.Slice(0, slash).ToString();
                string version = badge.Slice(slash + 1).ToString();
                // Entries with an empty set name, a set missing from _badgeSets, or an empty
                // version are skipped without error.
                if (string.IsNullOrEmpty(setName) || !_badgeSets.TryGetValue(setName, out UserInfo badgeSet) || string.IsNullOrEmpty(version))
                {
                    continue;
                }

                // The version must equal an entry name exactly (ordinal); only the first such
                // entry is used, and a version with no matching entry adds nothing.
                BadgeInfo entry = badgeSet.GetEntries().FirstOrDefault(e => string.Equals(e.GetName(), version));
                if (entry != null)
                {
                    ChatMessages.Add(new ChatBadge(badgeSet.GetGroupName(), version, entry.GetKey()));
                }
            }
        }

        // Collects every emote's name so that the cheer scan below does not also count a word
        // already marked as an emote.
        HashSet<string> emoteNames = new HashSet<string>();
        if (_parseEmotes && Attributes.ContainsKey(Module.r<string>(1066169161)))
        {
            // Emotes are separated by '/', each written "id:ranges", with comma-separated
            // inclusive "start-end" ranges.
            ReadOnlySpan<char> emotes = Attributes[Module.p<string>(-196136200)].AsSpan();
            while (emotes.Length > 0)
            {
                int slash = emotes.IndexOf('/');
                ReadOnlySpan<char> emote;
                if (slash != -1)
                {
                    emote = emotes.Slice(0, slash);
                    emotes = emotes.Slice(slash + 1);
                }
                else
                {
                    emote = emotes;
                    emotes = ReadOnlySpan<char>.Empty;
                }

                int colon = emote.IndexOf(':');
                ReadOnlySpan<char> emoteId = emote.Slice(0, colon);
                ReadOnlySpan<char> ranges = emote.Slice(colon + 1);
                while (ranges.Length > 0)
                {
                    int comma = ranges.IndexOf(',');
                    ReadOnlySpan<char> range;
                    if (comma == -1)
                    {
                        range = ranges;
                        ranges = ReadOnlySpan<char>.Empty;
                    }
                    else
                    {
                        range = ranges.Slice(0, comma);
                        ranges = ranges.Slice(comma + 1);
                    }

                    int dash = range.IndexOf('-');
                    // Ranges with no dash, an empty or non-numeric bound, or end before start are
                    // skipped; "3-7" gives start 3 and length 5.
                    if (dash <= -1 || !int.TryParse(range.Slice(0, dash).ToString(), out int start))
                    {
                        continue;
                    }

                    if (dash == range.Length - 1 || !int.TryParse(range.Slice(dash + 1).ToString(), out int end))
                    {
                        continue;
                    }

                    int length = end - start + 1;
                    if (length <= 0)
                    {
                        continue;
                    }

                    // Keeps the cut inside MessageText: with text of length 6, "3-7" becomes
                    // length 3, while the stored end stays 7.
                    if (start + length > MessageText.Length)
                    {
                        length = MessageText.Length - start;
                    }

                    string text = MessageText.Substring(start, length);
                    SpanRange span = new SpanRange(emoteId.ToString(), text, start, end);
                    Sessions.Add(span);
                    emoteNames.Add(span.GetName());
                }
            }
        }

        // The cheer scan runs only for one of three Nickname values and only with _parseEmotes on.
        if (Nickname != Module.p<string>(-571948223) && Nickname != Module.p<string>(-2034025883) && Nickname != Module.s<string>(422185793))
        {
            return;
        }

        if (!_parseEmotes)
        {
            return;
        }

        ReadOnlySpan<char> words = MessageText.AsSpan();
        // position is each word's start offset in MessageText, so a cheer's range is inclusive:
        // "hi abc100" gives start 3 and end 8.
        int position = 0;
        while (words.Length > 0)
        {
            // Splitting on single spaces yields empty words for doubled spaces; TryParseCheer
            // rejects those because their length is under 3.
            int space = words.IndexOf(' ');
            ReadOnlySpan<char> word;
            if (space != -1)
            {
                word = words.Slice(0, space);
                words = words.Slice(space + 1);
            }
            else
            {
                word = words;
                words = ReadOnlySpan<char>.Empty;
            }

            if (!emoteNames.Contains(word.ToString()) && RetryCount > 0 && TryParseCheer(word, out ChannelInfo channel, out int amount))
            {
                // Picks the highest tier whose sort key does not exceed the amount: with keys 1,
                // 100 and 1000, an amount of 250 gets the 100 tier, and an amount below every key
                // gets none.
                ItemNode tier = channel.GetItems().OrderByDescending(item => item.GetSortKey()).FirstOrDefault(item => amount >= item.GetSortKey());
                if (tier != null)
                {
                    CheerEmote cheer = new CheerEmote(channel.GetName(), amount, tier.GetName(), tier.GetScope().GetScopeData().GetProperties()[Module.p<string>(423051730)], position, position + word.Length - 1);
                    Purchases.Add(cheer);
                }
            }

            // Steps past the word and its space; on the last word space is -1, but the loop has
            // already run out of input.
            position += space + 1;
        }
    }

    /// <summary>
    /// Splits a word into a letter part and a trailing number: "abc100" gives split 3, prefix "abc"
    /// and amount 100, and it succeeds only when the prefix is a key of _cheerChannels.
    /// </summary>
    private bool TryParseCheer(ReadOnlySpan<char> b, out ChannelInfo channel, out int amount)
    {
        channel = null;
        int split = -1;
        amount = 0;
        // Needs at least three characters, a leading letter and a trailing digit; otherwise split
        // stays -1 and the word is rejected.
        if (b.Length > 2 && char.IsLetter(b[0]) && char.IsDigit(b[b.Length - 1]))
        {
            // The scan stops before index 0, so a word such as "a99", with digits right after its
            // first letter, finds no split and is rejected.
            for (int index = b.Length - 1; index > 0; index--)
            {
                if (!char.IsDigit(b[index]))
                {
                    split = index + 1;
                    break;
                }
            }
        }

        if (split <= -1)
        {
            return false;
        }

        ReadOnlySpan<char> prefix = b.Slice(0, split);
        if (_cheerChannels.TryGetValue(prefix.ToString(), out channel))
        {
            ReadOnlySpan<char> digits = b.Slice(split);
            // An amount too large for int fails TryParse; the result is then false and amount
            // stays 0.
            if (int.TryParse(digits.ToString(), out int value))
            {
                amount = value;
                return true;
            }
        }

        return false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ParseLine(ReadOnlySpan<char> b)
    {
        // Empty input leaves every member unchanged.
        if (b.Length == 0)
        {
            return;
        }

        if (b.IndexOf('@') == 0)
        {
            // The tag block must end in a space, otherwise a FormatException is thrown; the '@'
            // itself is left out.
            int tagsEnd = b.IndexOf(' ');
            if (tagsEnd == -1)
            {
                throw new FormatException(Module.p<string>(-795650023));
            }

            ReadOnlySpan<char> tags = b.Slice(1, tagsEnd - 1);
            b = b.Slice(tagsEnd + 1);
            while (tags.Length > 0)
            {
                int separator = tags.IndexOf(';');
                ReadOnlySpan<char> tag;
                if (separator != -1)
                {
                    tag = tags.Slice(0, separator);
                    tags = tags.Slice(separator + 1);
                }
                else
                {
                    tag = tags;
                    tags = ReadOnlySpan<char>.Empty;
                }

                int equalsIndex = tag.IndexOf('=');
                // Pairs without '=' are ignored, "key=" stores an empty string, and a repeated key
                // keeps its last value because the indexer overwrites.
                if (equalsIndex <= -1)
                {
                    continue;
                }

                ReadOnlySpan<char> key = tag.Slice(0, equalsIndex);
                ReadOnlySpan<char> value = equalsIndex == tag.Length - 1 ? ReadOnlySpan<char>.Empty : tag.Slice(equalsIndex + 1);
                Attributes[key.ToString()] = value.ToString();
            }
        }

        if (b.IndexOf(':') == 0)
        {
            int prefixEnd = b.IndexOf(' ');
            if (prefixEnd == -1)
            {
                throw new FormatException(Module.q<string>(-2022058457));
            }

            // The prefix without its ':' goes into both Login and Bio; a prefix with no following
            // space throws a FormatException.
            Login = b.Slice(1, prefixEnd - 1).ToString();
            Bio = Login;
            b = b.Slice(prefixEnd + 1);
        }

        int commandEnd = b.IndexOf(' ');
        if (commandEnd == -1)
        {
            // A command with nothing after it leaves Tags empty.
            Nickname = b.ToString();
            return;
        }

        Nickname = b.Slice(0, commandEnd).ToString();
        b = b.Slice(commandEnd + 1);
        bool channelFound = false;
        while (b.Length > 0)
        {
            // A parameter starting with ':' takes the rest of the line, spaces included, and ends
            // parsing: "PRIVMSG #chan :hi there" gives Tags "#chan" and "hi there".
            if (b.IndexOf(':') == 0)
            {
                Tags.Add(b.Slice(1, b.Length - 1).ToString());
                return;
            }

            int num = b.IndexOf(' ');
            if (num == -1)
            {
                Tags.Add(b.Slice(0).ToString());
                // Only the first parameter starting with '#' fills Notes, minus the '#';
                // channelFound stops later ones from overwriting it.
                if (!channelFound && b.IndexOf('#') == 0)
                {
                    Notes = b.Slice(1, b.Length - 1).ToString();
                }

                return;
            }

            Tags.Add(b.Slice(0, num).ToString());
            if (!channelFound && b.IndexOf('#') == 0)
            {
                Notes = b.Slice(1, num - 1).ToString();
                channelFound = true;
            }

            b = b.Slice(num + 1);
        }
    }

    /// <summary>
    /// Returns the first parameter that contains '#' anywhere, with its first character dropped, so
    /// "#chan" gives "chan"; null when none has one.
    /// </summary>
    private string GetChannelName()
    {
        foreach (string item in Tags)
        {
            ReadOnlySpan<char> val = item.AsSpan();
            if (val.IndexOf('#') > -1)
            {
                val = val.Slice(1);
                return val.ToString();
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null for a missing key, since TryGetValue leaves a string out-value null; an empty
    /// value is returned as it is.
    /// </summary>
    internal static string GetValueOrNull(Dictionary<string, string> values, string key)
    {
        values.TryGetValue(key, out string value);
        return value;
    }
}
