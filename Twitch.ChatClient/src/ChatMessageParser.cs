/*
 * Parses one raw IRC-style chat line into the profile fields inherited from ViewerProfile.
 * ApplyChange first calls ParseLine, which splits the line into tags (kept in Metadata), a prefix
 * (DisplayName and Color), the command (ChannelName), a '#'-led channel (Region) and parameters
 * (Tags). The last parameter becomes AvatarUrl and is treated as the message text. ApplyChange
 * then derives names, flags, level, points and badges from Metadata and reads emote ranges from a
 * tag. For certain commands it also scans each word of the text for cheers and third-party emotes,
 * using the cheermote and badge dictionaries and the resolver list supplied at construction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Common;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

/// <summary>
/// ApplyChange adds to Badges, Emotes, CheerEmotes and Tags without clearing them, and the static
/// helpers below are thin wrappers over string and model members.
/// </summary>
public class ChatMessageParser : ViewerProfile
{
    /// <summary>
    /// Consulted in list order for words not already matched from tag ranges; the first resolver
    /// whose TryGetSet succeeds supplies the emote.
    /// </summary>
    private readonly List<IEmoteResolver>                _emoteResolvers;
    /// <summary>
    /// Keyed by the cheer prefix exactly as it appears before a word's trailing digits; lookups use
    /// this dictionary's own comparer.
    /// </summary>
    private readonly Dictionary<string, Cheermote>       _cheermotes;
    /// <summary>
    /// Keyed by badge name from the badge tag; each entry's Versions list is then searched by
    /// version id.
    /// </summary>
    private readonly Dictionary<string, TwitchApiBadge>  _globalBadges;
    /// <summary>
    /// When false, neither the tag-based emote ranges nor the word scan for cheers and third-party
    /// emotes run.
    /// </summary>
    private readonly bool                                _parseEmotes;

    public bool HasEmotesTag
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // True only when the prefix held in DisplayName is non-blank and contains both of two
            // fixed substrings, tested ordinally and case-sensitively; ApplyChange uses it to
            // decide whether to split the prefix.
            if (IsBlank(DisplayName))
            {
                return false;
            }

            if (!ContainsText(DisplayName, Module.r<string>(1757495408)))
            {
                return false;
            }

            return ContainsText(DisplayName, Module.r<string>(-1909693898));
        }
    }

    public bool HasBitsTag
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if (IsBlank(DisplayName))
            {
                return false;
            }

            // Returning false whenever HasEmotesTag holds makes the two properties mutually
            // exclusive; only then is a third fixed substring tested.
            if (HasEmotesTag)
            {
                return false;
            }

            return ContainsText(DisplayName, Module.q<string>(-533468485));
        }
    }

    public ChatMessageParser(
      bool                               parseEmotes,
      List<IEmoteResolver>               emoteResolvers,
      Dictionary<string, Cheermote>      cheermotes,
      Dictionary<string, TwitchApiBadge> globalBadges
    ) {
        // The collections are stored by reference, so later changes the caller makes to them are
        // seen by parsing.
        this._parseEmotes    = parseEmotes;
        this._emoteResolvers = emoteResolvers;
        this._cheermotes     = cheermotes;
        this._globalBadges   = globalBadges;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ApplyChange(string line)
    {
        // The raw line is kept in UserId before any parsing.
        this.UserId = line;

        // ParseLine fills Metadata, DisplayName, Color, ChannelName, Region and Tags; every step
        // below reads those values, so it must run first.
        this.ParseLine(ToSpan(line));

        if (this.Tags.Count > 0)
        {
            // The last parameter is taken as the message text, e.g. 'PRIVMSG #chan :hi there'
            // leaves 'hi there' as the final entry in Tags.
            this.AvatarUrl = this.Tags[this.Tags.Count - 1];
        }

        if (this.HasEmotesTag)
        {
            // After ParseLine, Color holds the same prefix as DisplayName, so this compares the
            // prefix case-insensitively against a fixed value; a prefix that does not match is
            // split as nick!user@host.
            if (!EqualsIgnoreCase(Module.o<string>(1145167934), this.Color, StringComparison.OrdinalIgnoreCase))
            {
                // nick!user@host
                var prefix = ToSpan(this.DisplayName);
                var bang   = prefix.IndexOf('!');

                this.Nickname = prefix.Slice(0, bang).ToString();
                prefix        = prefix.Slice(bang + 1);

                var at = prefix.IndexOf('@');

                this.Username = prefix.Slice(0, at).ToString();

                // An empty user part, as in 'Bob!@host', falls back to the lower-cased nickname
                // 'bob'.
                if (IsEmpty(this.Username))
                {
                    this.Username = ToLowerText(this.Nickname);
                }
            }
            else
            {
                // A matching prefix replaces the command with a fixed value; with exactly two
                // parameters whose second contains a fixed substring, ignoring case, that
                // parameter's first space-separated word becomes the nickname.
                this.ChannelName = Module.q<string>(-547795817);

                if (this.Tags.Count == 2 && IndexOfIgnoreCase(this.Tags[1], Module.q<string>(-559686131), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    this.Nickname = SplitOn(this.Tags[1], new[] { ' ' }).First();
                }
            }
        }

        // The tag value is read as Unix milliseconds, e.g. 1500 gives one and a half seconds past
        // the epoch; Convert.ToInt64 throws on non-numeric text.
        if (this.Metadata.TryGetValue(Module.r<string>(-1199823308), out var sentAt))
        {
            this.UpdatedAt = DateTimeOffset.FromUnixTimeMilliseconds(ToLong(sentAt)).DateTime;
        }

        // A username from a tag only fills a gap left by the prefix split above.
        if (this.Metadata.ContainsKey(Module.p<string>(1173042323)) && IsEmpty(this.Username))
        {
            this.Username = this.Metadata[Module.s<string>(-22802536)];
        }

        if (this.Metadata.ContainsKey(Module.r<string>(752083110)))
        {
            this.Language = this.Metadata[Module.p<string>(1034334902)];
        }

        // Running after the prefix handling, a nickname from this tag overrides any nickname found
        // there.
        if (this.Metadata.ContainsKey(Module.s<string>(-1941524206)))
        {
            this.Nickname = this.Metadata[Module.p<string>(1914659517)];
        }

        if (this.Metadata.ContainsKey(Module.r<string>(-1381394542)))
        {
            this.Bio = this.Metadata[Module.r<string>(-1381394542)];
        }

        // The value is a comma-separated list of name/value pairs; only an entry whose name equals
        // one fixed value sets Level, e.g. that name followed by '/12' gives Level 12.
        if (this.Metadata.ContainsKey(Module.p<string>(-140536420)))
        {
            var badgeInfo = ToSpan(this.Metadata[Module.q<string>(915665711)]);

            while (badgeInfo.Length > 0)
            {
                // Entries are consumed from the front; the last entry has no trailing comma, so
                // the span is emptied to end the loop.
                var entry = ReadOnlySpan<char>.Empty;
                var comma = badgeInfo.IndexOf(',');

                if (comma != -1)
                {
                    entry     = badgeInfo.Slice(0, comma);
                    badgeInfo = badgeInfo.Slice(comma + 1);
                }
                else
                {
                    entry     = badgeInfo;
                    badgeInfo = ReadOnlySpan<char>.Empty;
                }

                var slash = entry.IndexOf('/');
                var name  = entry.Slice(0, slash);
                var value = entry.Slice(slash + 1);

                if (AreEqual(name.ToString(), Module.r<string>(-143224596)))
                {
                    // Convert.ToInt32 throws on non-numeric text, so a malformed value stops
                    // ApplyChange here.
                    this.Level = ToInt(value.ToString());
                }
            }
        }

        if (this.Metadata.ContainsKey(Module.p<string>(-1606638943)))
        {
            // Each flag is an ordinal substring test on the raw tag value, not a match on whole
            // badge names.
            this.IsModerator     = ContainsText(this.Metadata[Module.p<string>(-1606638943)], Module.q<string>(286442207));
            this.IsStaff         = ContainsText(this.Metadata[Module.p<string>(-1606638943)], Module.o<string>(-6620776));
            this.HasSpecialBadge = ContainsText(this.Metadata[Module.q<string>(-1847932618)], Module.s<string>(1441694165));
            // The non-short-circuit OR sets IsSubscriber for every moderator as well.
            this.IsSubscriber    = this.IsModerator | ContainsText(this.Metadata[Module.q<string>(-1847932618)], Module.p<string>(1218910324));
            this.IsVip           = ContainsText(this.Metadata[Module.p<string>(-1606638943)], Module.o<string>(-313764432));
        }

        if (this.Metadata.ContainsKey(Module.q<string>(1046753941)))
        {
            // The presence of this tag alone sets IsVip, even when the badge test above left it
            // false.
            this.IsVip = true;
        }

        if (this.Metadata.ContainsKey(Module.o<string>(298564733)))
        {
            this.IsMuted = ContainsText(this.Metadata[Module.p<string>(1675927329)], Module.r<string>(-1000866040));

            // Case-insensitive comparisons with two fixed values pick one of two fixed
            // replacements for ChannelName; any other value leaves the command as parsed.
            if (EqualsIgnoreCase(this.Metadata[Module.q<string>(635580086)], Module.p<string>(658553046), StringComparison.OrdinalIgnoreCase))
            {
                this.ChannelName = Module.r<string>(1129717418);
            }
            else if (EqualsIgnoreCase(this.Metadata[Module.o<string>(298564733)], Module.p<string>(1940080147), StringComparison.OrdinalIgnoreCase))
            {
                this.ChannelName = Module.o<string>(-467336260);
            }
        }

        // Only a value parsing to exactly 1 sets the flag; non-numeric values throw from
        // Convert.ToInt32.
        if (this.Metadata.ContainsKey(Module.s<string>(1924411239)) && ToInt(this.Metadata[Module.p<string>(-700893698)]) == 1)
        {
            this.IsHighlighted = true;
        }

        if (this.Metadata.ContainsKey(Module.q<string>(1705776924)))
        {
            this.IsVerified = true;
        }

        // ParseLine skips tags whose value is empty, so a Note taken from the line is never an
        // empty string.
        if (this.Metadata.TryGetValue(Module.r<string>(-1354354238), out var noteValue))
        {
            this.IsActive = true;
            this.Note     = noteValue;
        }

        if (this.AvatarUrl != null && StartsWithText(this.AvatarUrl, Module.r<string>(1659463871)))
        {
            this.IsBanned  = true;
            this.AvatarUrl = TrimChars(this.AvatarUrl, new[] { '\u0001' });
            this.AvatarUrl = TrimText(SkipChars(this.AvatarUrl, 7));
        }

        if (this.Metadata.ContainsKey(Module.q<string>(-1877732097)))
        {
            // Points later gates the cheer check, so a zero or absent value means no word is
            // tested as a cheer.
            this.Points = ToInt(this.Metadata[Module.q<string>(-1877732097)]);
        }

        if (this.Metadata.ContainsKey(Module.q<string>(-254675063)))
        {
            this.IsPinned = true;
        }

        if (this.Metadata.ContainsKey(Module.s<string>(-188057058)))
        {
            // Each comma-separated 'name/version' entry is looked up in _globalBadges and then by
            // version id; entries with an empty half, an unknown name or an unknown version are
            // skipped without error.
            var badges = ToSpan(this.Metadata[Module.p<string>(-1606638943)]);

            while (badges.Length > 0)
            {
                var entry = ReadOnlySpan<char>.Empty;
                var comma = badges.IndexOf(',');

                if (comma == -1)
                {
                    entry  = badges;
                    badges = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    entry  = badges.Slice(0, comma);
                    badges = badges.Slice(comma + 1);
                }

                var slash     = entry.IndexOf('/');
                var badgeName = entry.Slice(0, slash).ToString();
                var versionId = entry.Slice(slash + 1).ToString();

                if (IsEmpty(versionId) || IsEmpty(badgeName))
                {
                    continue;
                }

                if (!this._globalBadges.TryGetValue(badgeName, out var badge))
                {
                    continue;
                }

                // Version ids are compared ordinally and FirstOrDefault takes the earliest match,
                // so duplicate ids resolve to the first listed version.
                var version = GetVersions(badge).FirstOrDefault(v => string.Equals(v.Id, versionId));

                if (version != null)
                {
                    // Example: an entry 'abc/1' whose badge lists version '1' adds a Badge with
                    // the global badge's Id, '1' and that version's large image URL.
                    this.Badges.Add(CreateBadge(GetBadgeId(badge), versionId, GetImageUrl(version)));
                }
            }
        }

        // Names of emotes found from tag ranges; the word scan skips any word in this set so the
        // same emote is not added twice.
        var emoteNames = new HashSet<string>();

        // The value has the form 'id:start-end,start-end/id:start-end'; each range is an inclusive
        // pair of character indexes into the message text.
        if (this._parseEmotes && this.Metadata.ContainsKey(Module.r<string>(-1304614921)))
        {
            var rawEmotes = ToSpan(this.Metadata[Module.o<string>(1582622125)]);

            while (rawEmotes.Length > 0)
            {
                var emote = ReadOnlySpan<char>.Empty;
                var slash = rawEmotes.IndexOf('/');

                if (slash != -1)
                {
                    emote     = rawEmotes.Slice(0, slash);
                    rawEmotes = rawEmotes.Slice(slash + 1);
                }
                else
                {
                    emote     = rawEmotes;
                    rawEmotes = ReadOnlySpan<char>.Empty;
                }

                var colon = emote.IndexOf(':');

                if (colon == -1)
                {
                    // The outer loop has already moved past this entry, so skipping it only drops
                    // an entry without ':'.
                    continue;
                }

                var emoteId = emote.Slice(0, colon);
                var ranges  = emote.Slice(colon + 1);

                while (ranges.Length > 0)
                {
                    var range = ReadOnlySpan<char>.Empty;
                    var comma = ranges.IndexOf(',');

                    if (comma == -1)
                    {
                        range  = ranges;
                        ranges = ReadOnlySpan<char>.Empty;
                    }
                    else
                    {
                        range  = ranges.Slice(0, comma);
                        ranges = ranges.Slice(comma + 1);
                    }

                    var dash = range.IndexOf('-');

                    // A range needs a dash with text after it, so '5-' and '5' are skipped.
                    if (dash <= -1 || dash == range.Length - 1)
                    {
                        continue;
                    }

                    if (!int.TryParse(range.Slice(0, dash).ToString(), out var start))
                    {
                        continue;
                    }

                    if (!int.TryParse(range.Slice(dash + 1).ToString(), out var end))
                    {
                        continue;
                    }

                    // Bounds are checked before Substring, e.g. text 'hi Kappa' (length 8) with
                    // range '3-7' passes and yields the name 'Kappa', of length 7 - 3 + 1 = 5.
                    if (this.AvatarUrl == null || start < 0 || end < start || end >= GetLength(this.AvatarUrl))
                    {
                        continue;
                    }

                    var name        = SliceText(this.AvatarUrl, start, end - start + 1);
                    var twitchEmote = CreateEmote(emoteId.ToString(), name, start, end);

                    emoteNames.Add(GetEmoteName(twitchEmote));
                    this.Emotes.Add(twitchEmote);
                }
            }
        }

        // The word scan runs only for three fixed command values; every other command returns with
        // tag-derived data alone.
        if (!AreEqual(this.ChannelName, Module.p<string>(1383038375))
        &&  !AreEqual(this.ChannelName, Module.q<string>(1168241487))
        &&  !AreEqual(this.ChannelName, Module.o<string>(423831380)))
        {
            return;
        }

        if (!this._parseEmotes)
        {
            return;
        }

        // The text is walked word by word on single spaces while position tracks each word's start
        // index; AsSpan on a null text gives an empty span, so the loop does not run.
        var words    = ToSpan(this.AvatarUrl);
        var position = 0;

        while (words.Length > 0)
        {
            var space = words.IndexOf(' ');
            var word  = ReadOnlySpan<char>.Empty;

            if (space == -1)
            {
                word  = words;
                words = ReadOnlySpan<char>.Empty;
            }
            else
            {
                word  = words.Slice(0, space);
                words = words.Slice(space + 1);
            }

            var text = word.ToString();

            if (!emoteNames.Contains(text))
            {
                // A word is tried as a cheer first; only when that fails does it go to the
                // resolvers, so a cheer-shaped word whose tier misses adds nothing.
                if (this.Points > 0 && this.TryParseCheer(word, out var cheermote, out var bits))
                {
                    // Tiers are ordered from the highest MinBits down and the first one the amount
                    // reaches is taken, e.g. tiers 1, 100 and 1000 with 250 bits select 100; an
                    // amount below every tier gives null.
                    var tier = GetTiers(cheermote).OrderByDescending(t => t.MinBits).FirstOrDefault(t => bits >= t.MinBits);

                    if (tier != null)
                    {
                        // The cheer covers the word's inclusive range, e.g. 'Cheer100' at position
                        // 6 spans 6 to 13; the URL comes from the dark animated set by a fixed
                        // key, and the indexer throws KeyNotFoundException if that key is absent.
                        var cheer = CreateCheerEmote(GetPrefix(cheermote), bits, GetColor(tier), GetAnimatedUrls(GetDarkImage(GetImages(tier)))[Module.q<string>(351912628)], position, position + word.Length - 1);

                        this.CheerEmotes.Add(cheer);
                    }
                }
                else
                {
                    foreach (var resolver in this._emoteResolvers)
                    {
                        // Only the first resolver that recognises the word contributes, so
                        // resolver order decides precedence.
                        if (resolver.TryGetSet(text, out var set))
                        {
                            this.Emotes.Add(CreateThirdPartyEmote(set.ItemType, set.Name, set.ImageUrl, position, position + GetLength(text) - 1));
                            break;
                        }
                    }
                }
            }

            // Advances past the word and its space, e.g. in 'hi Kappa' from 0 to 3; on the last
            // word space is -1, so position stays put as the loop ends.
            position += space + 1;
        }
    }

    /// <summary>
    /// Splits a word into a letter-led prefix and trailing digits and looks the prefix up in
    /// _cheermotes, e.g. 'Cheer100' gives prefix 'Cheer' and bits 100.
    /// </summary>
    private bool TryParseCheer(ReadOnlySpan<char> word, out Cheermote cheermote, out int bits)
    {
        cheermote = null;
        bits      = 0;

        // Words of two characters or fewer cannot hold both a prefix and an amount.
        if (word.Length <= 2)
        {
            return false;
        }

        // Cheers must start with a letter
        if (!char.IsLetter(word[0]))
        {
            return false;
        }

        // Last character is not a digit.
        if (!char.IsDigit(word[word.Length - 1]))
        {
            return false;
        }

        var bitsIdx = -1;

        // Scanning back from the end finds the first non-digit; because the loop stops before
        // index 0, a word such as 'a123', whose only non-digit is its first letter, leaves bitsIdx
        // at -1 and is rejected.
        for (var i = word.Length - 1; i > 0; i--)
        {
            if (!char.IsDigit(word[i]))
            {
                bitsIdx = i + 1;
                break;
            }
        }

        if (bitsIdx <= -1)
        {
            return false;
        }

        var bitsPart = word.Slice(bitsIdx);

        // Bits part is not a valid integer.
        if (!int.TryParse(bitsPart.ToString(), out var amount))
        {
            return false;
        }

        bits = amount;

        var prefix = word.Slice(0, bitsIdx);

        // bits stays set even when the prefix is unknown and false is returned.
        return this._cheermotes.TryGetValue(prefix.ToString(), out cheermote);
    }

    /// <summary>
    /// Splits a line into an optional '@' tag block, an optional ':' prefix, a command, an optional
    /// '#' channel and parameters, where a parameter starting with ':' takes the rest of the line.
    /// A tag block or prefix with no space after it throws FormatException, and an empty line sets
    /// nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ParseLine(ReadOnlySpan<char> line)
    {
        if (line.Length == 0)
        {
            return;
        }

        // Tags
        if (line.IndexOf('@') == 0)
        {
            var tagsEnd = line.IndexOf(' ');

            if (tagsEnd == -1)
            {
                throw CreateFormatException(Module.r<string>(-248016209));
            }

            // Tags are ';'-separated key=value pairs, e.g. '@a=1;b=;c :x' stores only a = '1',
            // since 'b=' and 'c' have no value.
            var tags = line.Slice(1, tagsEnd - 1);

            while (tags.Length > 0)
            {
                var tag       = ReadOnlySpan<char>.Empty;
                var separator = tags.IndexOf(';');

                if (separator == -1)
                {
                    tag  = tags;
                    tags = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    tag  = tags.Slice(0, separator);
                    tags = tags.Slice(separator + 1);
                }

                var equals = tag.IndexOf('=');

                if (equals <= -1 || equals == tag.Length - 1)
                {
                    continue;
                }

                var key   = tag.Slice(0, equals);
                var value = tag.Slice(equals + 1);

                // The indexer lets a later duplicate key replace an earlier one.
                this.Metadata[key.ToString()] = value.ToString();
            }

            line = line.Slice(tagsEnd + 1);
        }

        // Prefix
        if (line.IndexOf(':') == 0)
        {
            var prefixEnd = line.IndexOf(' ');

            if (prefixEnd == -1)
            {
                throw CreateFormatException(Module.o<string>(929941856));
            }

            // The prefix goes into both DisplayName and Color; ApplyChange relies on Color holding
            // it.
            this.DisplayName = line.Slice(1, prefixEnd - 1).ToString();
            this.Color       = this.DisplayName;
            line             = line.Slice(prefixEnd + 1);
        }

        // Command
        var commandEnd = line.IndexOf(' ');

        if (commandEnd == -1)
        {
            // A command with nothing after it ends parsing, leaving Region and Tags untouched.
            this.ChannelName = line.ToString();
            return;
        }

        this.ChannelName = line.Slice(0, commandEnd).ToString();
        line             = line.Slice(commandEnd + 1);

        // Channel and parameters
        var hasChannel = false;

        // Only the first '#'-led word is taken as the channel, and later ones are ordinary
        // parameters, e.g. '#chan a :b c' sets Region 'chan' and adds 'a' then 'b c' to Tags.
        while (line.Length > 0)
        {
            var space = line.IndexOf(' ');

            if (line.IndexOf(':') == 0)
            {
                this.Tags.Add(line.Slice(1, line.Length - 1).ToString());
                return;
            }

            if (!hasChannel && line.IndexOf('#') == 0)
            {
                if (space == -1)
                {
                    this.Region = line.Slice(1, line.Length - 1).ToString();
                    return;
                }

                this.Region = line.Slice(1, space - 1).ToString();
                hasChannel  = true;
                line        = line.Slice(space + 1);
                continue;
            }

            if (space == -1)
            {
                this.Tags.Add(line.ToString());
                return;
            }

            this.Tags.Add(line.Slice(0, space).ToString());
            line = line.Slice(space + 1);
        }
    }

    internal static bool IsBlank(string value)
    {
        return string.IsNullOrWhiteSpace(value);
    }

    /// <summary>
    /// string.Contains with a string argument is ordinal and case-sensitive, and throws on a null
    /// value.
    /// </summary>
    internal static bool ContainsText(string value, string text)
    {
        return value.Contains(text);
    }

    internal static ReadOnlySpan<char> ToSpan(string value)
    {
        return value.AsSpan();
    }

    /// <summary>
    /// Case handling comes only from the comparison argument; two nulls compare equal.
    /// </summary>
    internal static bool EqualsIgnoreCase(string value, string other, StringComparison comparison)
    {
        return string.Equals(value, other, comparison);
    }

    internal static int IndexOfIgnoreCase(string value, string text, StringComparison comparison)
    {
        return value.IndexOf(text, comparison);
    }

    internal static string[] SplitOn(string value, char[] separators)
    {
        return value.Split(separators);
    }

    internal static string ToLowerText(string value)
    {
        return value.ToLowerInvariant();
    }

    /// <summary>
    /// Convert.ToInt64 returns 0 for null and throws on non-numeric or overflowing text.
    /// </summary>
    internal static long ToLong(string value)
    {
        return Convert.ToInt64(value);
    }

    internal static bool IsEmpty(string value)
    {
        return string.IsNullOrEmpty(value);
    }

    /// <summary>
    /// The == operator compares ordinally, and two nulls are equal.
    /// </summary>
    internal static bool AreEqual(string value, string other)
    {
        return value == other;
    }

    /// <summary>
    /// Convert.ToInt32 returns 0 for null and throws on non-numeric or overflowing text.
    /// </summary>
    internal static int ToInt(string value)
    {
        return Convert.ToInt32(value);
    }

    internal static bool StartsWithText(string value, string text)
    {
        return value.StartsWith(text);
    }

    internal static string TrimChars(string value, char[] chars)
    {
        return value.Trim(chars);
    }

    internal static string SkipChars(string value, int count)
    {
        // Substring throws ArgumentOutOfRangeException when count exceeds the length.
        return value.Substring(count);
    }

    internal static string TrimText(string value)
    {
        return value.Trim();
    }

    internal static List<TwitchApiBadgeVersion> GetVersions(TwitchApiBadge badge)
    {
        return badge.Versions;
    }

    internal static string GetBadgeId(TwitchApiBadge badge)
    {
        return badge.Id;
    }

    internal static string GetImageUrl(TwitchApiBadgeVersion version)
    {
        return version.ImageLarge;
    }

    internal static Badge CreateBadge(string id, string version, string imageUrl)
    {
        return new Badge(id, version, imageUrl);
    }

    /// <summary>
    /// Substring throws when start plus length runs past the end, so callers check bounds first.
    /// </summary>
    internal static string SliceText(string value, int start, int length)
    {
        return value.Substring(start, length);
    }

    internal static TwitchEmote CreateEmote(string id, string name, int start, int end)
    {
        return new TwitchEmote(id, name, start, end);
    }

    internal static string GetEmoteName(Emote emote)
    {
        return emote.Name;
    }

    internal static List<CheermoteTier> GetTiers(Cheermote cheermote)
    {
        return cheermote.Tiers;
    }

    internal static string GetPrefix(Cheermote cheermote)
    {
        return cheermote.Prefix;
    }

    internal static string GetColor(CheermoteTier tier)
    {
        return tier.Color;
    }

    internal static CheermoteImages GetImages(CheermoteTier tier)
    {
        return tier.Images;
    }

    internal static CheermoteImage GetDarkImage(CheermoteImages images)
    {
        return images.Dark;
    }

    internal static Dictionary<string, string> GetAnimatedUrls(CheermoteImage image)
    {
        return image.Animated;
    }

    internal static CheerEmote CreateCheerEmote(string prefix, int bits, string color, string url, int start, int end)
    {
        return new CheerEmote(prefix, bits, color, url, start, end);
    }

    internal static int GetLength(string value)
    {
        return value.Length;
    }

    internal static ThirdPartyEmote CreateThirdPartyEmote(string type, string name, string url, int start, int end)
    {
        return new ThirdPartyEmote(type, name, url, start, end);
    }

    internal static FormatException CreateFormatException(string message)
    {
        return new FormatException(message);
    }
}
