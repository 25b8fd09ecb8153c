/*
 * Turns one raw IRC-style chat line into the viewer state held in members that ChatClient
 * inherits, then derives identity, role flags, badges and emote positions from it. ApplyUpdate
 * stores the line, and ParseIrcLine splits it into tag pairs (Metadata), the source prefix
 * (UserName and AvatarUrl), the command (ChannelName), the first '#' parameter (Bio) and the other
 * parameters (Tags). ApplyUpdate then reads those to set identity and role properties and to
 * resolve badges against the global badge table. It records emote ranges from a tag, converting
 * code-point positions with CodePointToCharIndex. For three command values it also scans the
 * message words for cheers through TryParseCheer and for third-party emotes through the providers.
 * ParseIrcLine must run first, and the emote-range pass must come before the word scan, because it
 * fills the set of names the scan skips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public class ChatClient : ChatViewer
{
    /// <summary>
    /// Tried in list order for each word of the message; the first provider that resolves a word
    /// wins.
    /// </summary>
    private readonly List<IChatClient> _emoteProviders;
    /// <summary>
    /// Keyed by the text before a word's trailing digits, as TryParseCheer slices it.
    /// </summary>
    private readonly Dictionary<string, Cheermote> _cheermotes;
    /// <summary>
    /// Keyed by badge set id; each entry's Versions are matched by exact, ordinal version id.
    /// </summary>
    private readonly Dictionary<string, TwitchApiBadge> _globalBadgeMetadata;

    /// <summary>
    /// When false, neither the emote-range pass nor the word scan runs.
    /// </summary>
    private readonly bool _parseEmotes;

    /// <summary>
    /// True only when UserName is non-blank and contains both constant substrings.
    /// </summary>
    public bool IsSubscriber2 =>
        !string.IsNullOrWhiteSpace(UserName) &&
        UserName.Contains(Module.p<string>(-1117232170)) &&
        UserName.Contains(Module.p<string>(905499008));

    /// <summary>
    /// Excludes every prefix that IsSubscriber2 accepts, so the two are never true together.
    /// </summary>
    public bool IsFounder =>
        !string.IsNullOrWhiteSpace(UserName) &&
        !IsSubscriber2 &&
        UserName.Contains(Module.s<string>(-754193499));

    /// <summary>
    /// Stores the caller's collection references as given, so later changes to those collections
    /// are seen by ApplyUpdate.
    /// </summary>
    public ChatClient(bool parseEmotes, List<IChatClient> emoteProviders,
        Dictionary<string, Cheermote> cheermotes, Dictionary<string, TwitchApiBadge> globalBadgeMetadata)
    {
        _parseEmotes = parseEmotes;
        _emoteProviders = emoteProviders;
        _cheermotes = cheermotes;
        _globalBadgeMetadata = globalBadgeMetadata;
    }

    /// <summary>
    /// Parses the line, then fills properties in a fixed order in which later steps overwrite
    /// earlier ones: Nickname and Login from the prefix can be replaced by tag values, and
    /// ChannelName can be replaced by constants.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ApplyUpdate(string input)
    {
        // Set before parsing, so it holds the raw line even when ParseIrcLine throws.
        DisplayName = input;

        // Throws FormatException for an empty line or for a tag section with no following space.
        ParseIrcLine(input.AsSpan());

        if (Tags.Count > 0)
        {
            // The last parameter is taken as the message text; with "PRIVMSG #c :hi there" it is
            // "hi there".
            Token = Tags[Tags.Count - 1];
        }

        if (IsSubscriber2)
        {
            // AvatarUrl was set equal to UserName by ParseIrcLine, so this compares the prefix
            // itself.
            if (string.Equals(Module.q<string>(2079339262), AvatarUrl, StringComparison.OrdinalIgnoreCase))
            {
                ChannelName = Module.o<string>(-671350881);
                if (Tags.Count == 2 &&
                    Tags[1].IndexOf(Module.o<string>(1530006642), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Login is the first space-separated word of the second parameter, and
                    // Nickname is its lowercase copy.
                    Login = Tags[1].Split(' ').First();
                    Nickname = Login.ToLowerInvariant();
                }
            }
            else
            {
                // Splits a prefix of the form nick!user@host: for "alice!bob@host" Login becomes
                // "alice" and Nickname "bob".
                var prefix = UserName.AsSpan();
                var separatorIndex = prefix.IndexOf('!');
                Login = prefix.Slice(0, separatorIndex).ToString();
                prefix = prefix.Slice(separatorIndex + 1);
                separatorIndex = prefix.IndexOf('@');
                Nickname = prefix.Slice(0, separatorIndex).ToString();
            }
        }

        if (Metadata.TryGetValue(Module.s<string>(1245262941), out var expires))
        {
            // The value is read as Unix milliseconds; "1500" gives 1.5 seconds past the epoch, as
            // a UTC clock time.
            ExpiresAt = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(expires)).DateTime;
        }

        if (Metadata.ContainsKey(Module.o<string>(672000725)))
        {
            Nickname = Metadata[Module.o<string>(672000725)];
        }

        if (Metadata.ContainsKey(Module.p<string>(-37989040)))
        {
            ChatColor = Metadata[Module.s<string>(1818051523)];
        }

        if (Metadata.ContainsKey(Module.q<string>(-1077246665)))
        {
            Login = Metadata[Module.r<string>(-178113493)];
        }

        if (Metadata.ContainsKey(Module.o<string>(260790470)))
        {
            Region = Metadata[Module.o<string>(260790470)];
        }

        // Entries look like "name/value", separated by commas
        if (Metadata.ContainsKey(Module.o<string>(798527724)))
        {
            // Entries are split on commas and each entry on its first slash; only an entry whose
            // name equals the constant sets SubscriberMonths, so "name/14" gives 14.
            var badgeInfo = Metadata[Module.p<string>(-1953953586)].AsSpan();
            while (badgeInfo.Length > 0)
            {
                var commaIndex = badgeInfo.IndexOf(',');
                var entry = ReadOnlySpan<char>.Empty;
                if (commaIndex == -1)
                {
                    entry = badgeInfo;
                    badgeInfo = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    entry = badgeInfo.Slice(0, commaIndex);
                    badgeInfo = badgeInfo.Slice(commaIndex + 1);
                }

                var slashIndex = entry.IndexOf('/');
                var name = entry.Slice(0, slashIndex).ToString();
                var value = entry.Slice(slashIndex + 1);
                if (name == Module.q<string>(364659524))
                {
                    SubscriberMonths = Convert.ToInt32(value.ToString());
                }
            }
        }

        if (Metadata.ContainsKey(Module.o<string>(-677280121)))
        {
            // Each flag is a substring test over the whole tag value rather than over single
            // entries; the non-short-circuit | lets HasRoleOverride alone make IsBroadcaster true.
            HasRoleOverride = Metadata[Module.o<string>(-677280121)].Contains(Module.q<string>(-28798576));
            IsSubscriber = Metadata[Module.o<string>(-677280121)].Contains(Module.r<string>(-1778686392));
            IsModerator = Metadata[Module.q<string>(-1088488325)].Contains(Module.q<string>(353417864));
            IsBroadcaster = HasRoleOverride |
                            Metadata[Module.p<string>(1971396309)].Contains(Module.s<string>(-346574111));
            IsVip = Metadata[Module.q<string>(-1088488325)].Contains(Module.p<string>(897367386));
        }

        if (Metadata.ContainsKey(Module.s<string>(1153018219)))
        {
            // The key's presence alone sets IsVip, even when the role test above left it false.
            IsVip = true;
        }

        if (Metadata.ContainsKey(Module.r<string>(1495396247)))
        {
            IsStaff = Metadata[Module.s<string>(1641043940)].Contains(Module.o<string>(562279884));
            // An exact, case-insensitive match against one of two constants chooses which constant
            // replaces ChannelName; other values leave it unchanged.
            if (string.Equals(Metadata[Module.s<string>(1641043940)], Module.p<string>(-1125363792),
                    StringComparison.OrdinalIgnoreCase))
            {
                ChannelName = Module.q<string>(-1352340747);
            }
            else if (string.Equals(Metadata[Module.q<string>(1407813371)], Module.o<string>(2131993941),
                         StringComparison.OrdinalIgnoreCase))
            {
                ChannelName = Module.q<string>(83618024);
            }
        }

        // The && keeps the lookup from running when the key is absent; only a value of 1 sets
        // IsTurbo.
        if (Metadata.ContainsKey(Module.s<string>(1449072635)) &&
            Convert.ToInt32(Metadata[Module.r<string>(-1751572982)]) == 1)
        {
            IsTurbo = true;
        }

        if (Metadata.ContainsKey(Module.s<string>(107167638)))
        {
            IsEmailVerified = true;
        }

        if (Metadata.TryGetValue(Module.o<string>(-974813386), out var sessionId))
        {
            // The key's presence sets IsMuted, and its value is kept as SessionId.
            IsMuted = true;
            SessionId = sessionId;
        }

        if (Token != null && Token.StartsWith(Module.r<string>(-452683137)))
        {
            IsPartner = true;
            Token = Token.Trim('\u0001');
            Token = Token.Substring(7).Trim();
        }

        if (Metadata.ContainsKey(Module.s<string>(1356827913)))
        {
            FollowerCount = Convert.ToInt32(Metadata[Module.r<string>(185178236)]);
        }

        if (Metadata.ContainsKey(Module.o<string>(157990398)))
        {
            IsPrime = true;
        }

        // Subscriber/0,Broadcaster/1
        if (Metadata.ContainsKey(Module.r<string>(1859198743)))
        {
            // For "a/1,b/2" this yields set "a" with version "1", then set "b" with version "2";
            // entries with an empty half, an unknown set or an unknown version are skipped.
            var badgeList = Metadata[Module.o<string>(-677280121)].AsSpan();
            while (badgeList.Length > 0)
            {
                var commaIndex = badgeList.IndexOf(',');
                var version = ReadOnlySpan<char>.Empty;
                if (commaIndex == -1)
                {
                    version = badgeList;
                    badgeList = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    version = badgeList.Slice(0, commaIndex);
                    badgeList = badgeList.Slice(commaIndex + 1);
                }

                var indexOfSlash = version.IndexOf('/');
                var badgeSetId = version.Slice(0, indexOfSlash).ToString();
                var badgeVersionId = version.Slice(indexOfSlash + 1).ToString();

                if (string.IsNullOrEmpty(badgeSetId) || string.IsNullOrEmpty(badgeVersionId))
                {
                    continue;
                }

                if (!_globalBadgeMetadata.TryGetValue(badgeSetId, out var tBadge))
                {
                    continue;
                }

                var twitchApiBadgeVersion = tBadge.Versions.FirstOrDefault(x => string.Equals(x.Id, badgeVersionId));
                if (twitchApiBadgeVersion != null)
                {
                    // The badge takes the set's Id from the metadata and the matched version's
                    // large image.
                    var badge = new Badge(tBadge.Id, badgeVersionId, twitchApiBadgeVersion.ImageLarge);
                    badges.Add(badge);
                }
            }
        }

        // Repeated emotes are listed once per position; the names found are kept so the word scan below skips them
        var playedEmotes = new HashSet<string>();
        // Each emote is listed once per position, as in "25:0-4,6-10/1902:12-16": groups split on
        // '/', the id comes before ':', and ranges split on ','.
        if (_parseEmotes && Metadata.ContainsKey(Module.s<string>(1186070996)))
        {
            // "emoteId:0-10,12-22/otherEmoteId:24-30"
            var emoteSpan = Metadata[Module.r<string>(-2135107033)].AsSpan();
            while (emoteSpan.Length > 0)
            {
                var slashIndex = emoteSpan.IndexOf('/');
                var emote = ReadOnlySpan<char>.Empty;
                if (slashIndex != -1)
                {
                    emote = emoteSpan.Slice(0, slashIndex);
                    emoteSpan = emoteSpan.Slice(slashIndex + 1);
                }
                else
                {
                    emote = emoteSpan;
                    emoteSpan = ReadOnlySpan<char>.Empty;
                }

                var indexOfColon = emote.IndexOf(':');
                var emoteKey = emote.Slice(0, indexOfColon);
                emote = emote.Slice(indexOfColon + 1);

                while (emote.Length > 0)
                {
                    var commaIndex = emote.IndexOf(',');
                    var range = ReadOnlySpan<char>.Empty;
                    if (commaIndex == -1)
                    {
                        range = emote;
                        emote = ReadOnlySpan<char>.Empty;
                    }
                    else
                    {
                        range = emote.Slice(0, commaIndex);
                        emote = emote.Slice(commaIndex + 1);
                    }

                    // Malformed ranges are skipped one at a time: no dash, a non-numeric start, a
                    // trailing dash or a non-numeric end.
                    var dashIndex = range.IndexOf('-');
                    if (dashIndex <= -1)
                    {
                        continue;
                    }

                    if (!int.TryParse(range.Slice(0, dashIndex).ToString(), out var start))
                    {
                        continue;
                    }

                    if (dashIndex == range.Length - 1)
                    {
                        continue;
                    }

                    if (!int.TryParse(range.Slice(dashIndex + 1).ToString(), out var end))
                    {
                        continue;
                    }

                    // Bounds are checked on the raw numbers before conversion; an inverted range
                    // or one past the text is dropped.
                    if (Token == null || start < 0 || end < start || end >= Token.Length)
                    {
                        continue;
                    }

                    // Positions are given in code points; map them to UTF-16 indices
                    start = CodePointToCharIndex(Token, start);
                    end = CodePointToCharIndex(Token, end);
                    if (start < 0 || end < 0)
                    {
                        continue;
                    }

                    // Extends the end by one when it lands on a high surrogate, so Substring keeps
                    // the whole pair.
                    if (char.IsHighSurrogate(Token[end]) && end + 1 < Token.Length)
                    {
                        end++;
                    }

                    // Ranges are inclusive: "0-4" takes five characters starting at index 0.
                    var emoteName = Token.Substring(start, end - start + 1);
                    var twitchEmote = new TwitchEmote(emoteKey.ToString(), emoteName, start, end);
                    playedEmotes.Add(twitchEmote.Name);
                    EmotesPlayedInMessage.Add(twitchEmote);
                }
            }
        }

        // The word scan runs only for three command values; any other ChannelName ends the update
        // here.
        if (ChannelName != Module.o<string>(-506273855) &&
            ChannelName != Module.q<string>(375901184) &&
            ChannelName != Module.q<string>(-1363582407))
        {
            return;
        }

        if (!_parseEmotes)
        {
            return;
        }

        // A null Token gives an empty span, so the loop doesn't run.
        var remainingMessage = Token.AsSpan();
        var position = 0;
        // Words are split on single spaces, so two spaces in a row yield an empty word that moves
        // position forward by one.
        while (remainingMessage.Length > 0)
        {
            var spaceIndex = remainingMessage.IndexOf(' ');
            var word = ReadOnlySpan<char>.Empty;
            if (spaceIndex == -1)
            {
                word = remainingMessage;
                remainingMessage = ReadOnlySpan<char>.Empty;
            }
            else
            {
                word = remainingMessage.Slice(0, spaceIndex);
                remainingMessage = remainingMessage.Slice(spaceIndex + 1);
            }

            var wordText = word.ToString();
            // Words already recorded as emote names are not looked up again as cheers or provider
            // emotes.
            if (!playedEmotes.Contains(wordText))
            {
                if (TryParseCheer(word, out var cheermote, out var bits))
                {
                    // Picks the highest tier whose MinBits is at or below bits: with tiers 1, 100
                    // and 1000, 250 bits picks 100, and no tier applies when bits are below every
                    // MinBits.
                    var tier = cheermote.Tiers.OrderByDescending(x => x.MinBits).FirstOrDefault(x => bits >= x.MinBits);
                    if (tier != null)
                    {
                        // Start and end are inclusive UTF-16 offsets into Token; the image is the
                        // dark animated one stored under a constant key.
                        var cheerEmote = new CheerEmote(cheermote.Prefix, bits, tier.Color,
                            tier.Images.Dark.Animated[Module.o<string>(-2072031763)], position,
                            position + word.Length - 1);
                        cheerEmotes.Add(cheerEmote);
                    }
                }
                else
                {
                    foreach (var provider in _emoteProviders)
                    {
                        if (provider.TryResolveChannel(wordText, out var image))
                        {
                            EmotesPlayedInMessage.Add(new ThirdPartyEmote(image.Kind, image.Name, image.ImageUrl,
                                position, position + wordText.Length - 1));
                            break;
                        }
                    }
                }
            }

            // Moves past the word and its space: in "hi there" position goes from 0 to 3. On the
            // last word spaceIndex is -1, but the loop has already run out of text.
            position += spaceIndex + 1;
        }
    }

    /// <summary>
    /// Accepts a word of more than two characters that starts with a letter and ends with a digit.
    /// The trailing digits become bits and the text before them is the lookup key, so "Cheer100"
    /// gives "Cheer" and 100. A digit run too long for int fails, and bits is set even when the key
    /// is unknown.
    /// </summary>
    private bool TryParseCheer(ReadOnlySpan<char> word, out Cheermote cheermote, out int bits)
    {
        cheermote = null;
        bits = 0;

        if (word.Length <= 2 || !char.IsLetter(word[0]) || !char.IsDigit(word[word.Length - 1]))
        {
            return false;
        }

        var digitIndex = -1;
        // The scan stops before index 0, which is safe because word[0] is a letter and is never a
        // digit.
        for (var j = word.Length - 1; j > 0; --j)
        {
            if (!char.IsDigit(word[j]))
            {
                digitIndex = j + 1;
                break;
            }
        }

        if (digitIndex <= -1)
        {
            return false;
        }

        if (!int.TryParse(word.Slice(digitIndex).ToString(), out var amount))
        {
            return false;
        }

        bits = amount;
        return _cheermotes.TryGetValue(word.Slice(0, digitIndex).ToString(), out cheermote);
    }

    /// <summary>
    /// Walks codePoint code points from the start, stepping two chars over each surrogate pair; in
    /// "😀a" code point 1 maps to index 2. It returns -1 when the walk reaches the end of the text.
    /// </summary>
    private static int CodePointToCharIndex(string text, int codePoint)
    {
        var index = 0;
        for (var i = 0; i < codePoint && index < text.Length; i++)
        {
            index += char.IsSurrogatePair(text, index) ? 2 : 1;
        }

        return index < text.Length ? index : -1;
    }

    /// <summary>
    /// Fills Metadata, UserName, AvatarUrl, ChannelName, Bio and Tags from the line in IRC order:
    /// optional tags, optional prefix, command, then parameters.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ParseIrcLine(ReadOnlySpan<char> b)
    {
        if (b.Length == 0)
        {
            throw new FormatException(Module.s<string>(640084525));
        }

        // @key=value;key=value
        if (b.IndexOf('@') == 0)
        {
            var tagsEnd = b.IndexOf(' ');
            if (tagsEnd == -1)
            {
                throw new FormatException(Module.p<string>(-329828259));
            }

            var tags = b.Slice(1, tagsEnd - 1);
            while (tags.Length > 0)
            {
                var tag = ReadOnlySpan<char>.Empty;
                var semicolonIndex = tags.IndexOf(';');
                if (semicolonIndex != -1)
                {
                    tag = tags.Slice(0, semicolonIndex);
                    tags = tags.Slice(semicolonIndex + 1);
                }
                else
                {
                    tag = tags;
                    tags = ReadOnlySpan<char>.Empty;
                }

                var equalsIndex = tag.IndexOf('=');
                if (equalsIndex > -1)
                {
                    var key = tag.Slice(0, equalsIndex);
                    var value = ReadOnlySpan<char>.Empty;
                    if (equalsIndex != tag.Length - 1)
                    {
                        value = tag.Slice(equalsIndex + 1);
                    }

                    Metadata[key.ToString()] = value.ToString();
                }
            }

            b = b.Slice(tagsEnd + 1);
        }

        if (b.IndexOf(':') == 0)
        {
            var prefixEnd = b.IndexOf(' ');
            if (prefixEnd == -1)
            {
                // A prefix with no following space ends parsing before UserName is set.
                return;
            }

            UserName = b.Slice(1, prefixEnd - 1).ToString();
            AvatarUrl = UserName;
            b = b.Slice(prefixEnd + 1);
        }

        var commandEnd = b.IndexOf(' ');
        if (commandEnd == -1)
        {
            // A command with no parameters takes the rest of the line.
            ChannelName = b.ToString();
            return;
        }

        ChannelName = b.Slice(0, commandEnd).ToString();
        b = b.Slice(commandEnd + 1);

        var channelParsed = false;
        // A parameter starting with ':' takes the rest of the line, spaces included. The first '#'
        // parameter goes to Bio without its '#', and others go to Tags, so "PRIVMSG #chan :hello
        // world" gives Bio "chan" and Tags ["hello world"].
        while (b.Length > 0)
        {
            var paramEnd = b.IndexOf(' ');

            if (b.IndexOf(':') == 0)
            {
                Tags.Add(b.Slice(1, b.Length - 1).ToString());
                return;
            }

            if (!channelParsed && b.IndexOf('#') == 0)
            {
                if (paramEnd == -1)
                {
                    Bio = b.Slice(1, b.Length - 1).ToString();
                    return;
                }

                Bio = b.Slice(1, paramEnd - 1).ToString();
                channelParsed = true;
                b = b.Slice(paramEnd + 1);
                continue;
            }

            if (paramEnd == -1)
            {
                Tags.Add(b.Slice(0).ToString());
                return;
            }

            Tags.Add(b.Slice(0, paramEnd).ToString());
            b = b.Slice(paramEnd + 1);
        }
    }
}
