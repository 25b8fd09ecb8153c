/*
 * Turns one raw Twitch IRC chat line into the inherited ChatViewer properties, then resolves
 * badge, emote, cheer and third-party emote data from the injected lookup tables. NotSupported
 * drives everything: ParseLine splits the line into Metadata tags, prefix, command, channel and
 * parameters, and the numbered regions then read those in a fixed order. Several regions overwrite
 * the same properties (Locale, Bio, ChannelName, IsVip), so the later assignment wins. Renaming
 * ChannelName to HOSTTARGET, HIGHLIGHT or HYPETRAIN stops processing before the final word pass.
 * Twitch emote ranges come from the tag in code points, while cheer and third-party ranges are
 * UTF-16 offsets of space-separated words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public partial class BadgeEmoteParser : ChatViewer {
    /// <summary>
    /// Tried in list order for each word that is neither a Twitch emote nor a cheer; the first
    /// parser that succeeds claims the word.
    /// </summary>
    private readonly List<IMessageParser> _messageParsers;
    /// <summary>
    /// Keyed by the text before a cheer's trailing digits, such as "Cheer" for "Cheer100"; matching
    /// follows whatever comparer the dictionary was built with.
    /// </summary>
    private readonly Dictionary<string, Cheermote> _cheermotes;
    /// <summary>
    /// Keyed by badge name as it appears before the '/' in the badges tag.
    /// </summary>
    private readonly Dictionary<string, TwitchApiBadge> _badgeImages;
    /// <summary>
    /// Gates the EMOTES region and the final cheer and third-party pass, but not the BADGES region.
    /// </summary>
    private readonly bool _enableBadges;

    public bool HasBadgeTags => !string.IsNullOrWhiteSpace(Prefix) && Prefix.Contains("!") && Prefix.Contains("@");
    /// <summary>
    /// The dot test only counts once the user-prefix form is ruled out, so a prefix such as
    /// "tmi.twitch.tv" qualifies.
    /// </summary>
    public bool HasEmoteTags => !string.IsNullOrWhiteSpace(Prefix) && !HasBadgeTags && Prefix.Contains(".");

    /// <summary>
    /// The lists and dictionaries are stored by reference, so changes the caller makes to them
    /// later are seen by the parse.
    /// </summary>
    public BadgeEmoteParser(bool enableBadges, List<IMessageParser> messageParsers, Dictionary<string, Cheermote> cheermotes, Dictionary<string, TwitchApiBadge> badgeImages) {
        _enableBadges = enableBadges;
        _messageParsers = messageParsers;
        _cheermotes = cheermotes;
        _badgeImages = badgeImages;
    }

    public override void NotSupported(string message) {
        DisplayName = message;
        // Fills Metadata, Prefix, Tag, ChannelName (the IRC command), Description (the channel)
        // and Tags (the parameters).
        ParseLine(message.AsSpan());

        // The last parameter is the trailing text, such as "hello world" in "PRIVMSG #chan :hello
        // world"; the ACTION, EMOTES and word regions all read it from ColorHex.
        if (Tags.Count > 0)
            ColorHex = Tags[Tags.Count - 1];

        #region SOURCE
        if (HasBadgeTags) {
            // Tag equals Prefix after ParseLine. Renaming ChannelName here makes the command check
            // near the end return early.
            if (string.Equals("jtv!jtv@jtv.tmi.twitch.tv", Tag, StringComparison.OrdinalIgnoreCase)) {
                ChannelName = "HOSTTARGET";
                // For parameters ["#chan", "othername 10"], Locale becomes "othername" and Bio
                // becomes "othername" in lower case.
                if (Tags.Count == 2 && Tags[1].IndexOf("hosting", StringComparison.OrdinalIgnoreCase) >= 0) {
                    Locale = Tags[1].Split(new[] { ' ' }).First();
                    Bio = Locale.ToLowerInvariant();
                }
            } else {
                // "nick!user@host" gives Locale "nick" and Bio "user".
                var source = Prefix.AsSpan();
                var separatorIndex = source.IndexOf('!');
                Locale = source.Slice(0, separatorIndex).ToString();
                source = source.Slice(separatorIndex + 1);
                separatorIndex = source.IndexOf('@');
                Bio = source.Slice(0, separatorIndex).ToString();
            }
        }
        #endregion

        #region TAGS
        // The value is milliseconds since the Unix epoch; a non-numeric value makes
        // Convert.ToInt64 throw.
        if (Metadata.TryGetValue("tmi-sent-ts", out var sentTimestamp))
            LastSeen = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(sentTimestamp)).DateTime;

        // The order matters here: login fills Bio only when the prefix left it empty, while
        // display-name below replaces Locale unconditionally.
        if (Metadata.ContainsKey("login") && string.IsNullOrEmpty(Bio))
            Bio = Metadata["login"];

        if (Metadata.ContainsKey("system-msg"))
            Title = Metadata["system-msg"];

        if (Metadata.ContainsKey("user-id"))
            UserId = Metadata["user-id"];

        if (Metadata.ContainsKey("display-name"))
            Locale = Metadata["display-name"];

        if (Metadata.ContainsKey("color"))
            UserColor = Metadata["color"];
        #endregion

        #region SUBSCRIBER
        // For "subscriber/14,founder/1", Points becomes 14.
        if (Metadata.ContainsKey("badge-info")) {
            var badgeInfo = Metadata["badge-info"].AsSpan();
            while (badgeInfo.Length > 0) {
                var commaIndex = badgeInfo.IndexOf(',');
                ReadOnlySpan<char> badgeInfoSegment;
                if (commaIndex == -1) {
                    badgeInfoSegment = badgeInfo;
                    badgeInfo = ReadOnlySpan<char>.Empty;
                } else {
                    badgeInfoSegment = badgeInfo.Slice(0, commaIndex);
                    badgeInfo = badgeInfo.Slice(commaIndex + 1);
                }

                var slashIndex = badgeInfoSegment.IndexOf('/');
                var badgeName = badgeInfoSegment.Slice(0, slashIndex).ToString();
                if (badgeName != "subscriber")
                    continue;

                Points = Convert.ToInt32(badgeInfoSegment.Slice(slashIndex + 1).ToString());
                // Emptying the span ends the loop after the first subscriber entry.
                badgeInfo = ReadOnlySpan<char>.Empty;
            }
        }
        #endregion

        #region ROLES
        if (Metadata.ContainsKey("badges")) {
            // These are substring tests on the whole raw tag value, not comparisons per badge.
            IsStaff = Metadata["badges"].Contains("staff");
            IsPartner = Metadata["badges"].Contains("partner");
            IsFounder = Metadata["badges"].Contains("founder");
            // True when the value contains "staff" or "admin".
            IsAffiliate = IsStaff | Metadata["badges"].Contains("admin");
            IsVip = Metadata["badges"].Contains("vip");
        }

        // The presence of the key is enough, whatever its value.
        if (Metadata.ContainsKey("vip"))
            IsVip = true;
        #endregion

        #region MESSAGE ID
        if (Metadata.ContainsKey("msg-id")) {
            // The substring test matches "sub", "resub", "subgift" and any other id containing
            // "sub".
            IsBanned = Metadata["msg-id"].Contains("sub");
            if (string.Equals(Metadata["msg-id"], "highlighted-message", StringComparison.OrdinalIgnoreCase))
                ChannelName = "HIGHLIGHT";
            else if (string.Equals(Metadata["msg-id"], "hype-train", StringComparison.OrdinalIgnoreCase))
                ChannelName = "HYPETRAIN";
        }

        // A missing flag or the value 0 leaves IsHidden unchanged; a non-numeric value throws.
        if (Metadata.ContainsKey("first-msg") && Convert.ToInt32(Metadata["first-msg"]) == 1)
            IsHidden = true;

        if (Metadata.ContainsKey("custom-reward-id"))
            IsMuted = true;

        // The presence of an id sets IsVerified, and the id is kept in Status.
        if (Metadata.TryGetValue("id", out var messageId)) {
            IsVerified = true;
            Status = messageId;
        }
        #endregion

        #region MESSAGE
        if (ColorHex != null && ColorHex.StartsWith("\u0001ACTION")) {
            IsLive = true;
            ColorHex = ColorHex.Substring(7).Trim();
            ColorHex = ColorHex.Trim(new[] { '\u0001' });
        }
        #endregion

        #region BITS
        // Bits feeds the cheer check in the word pass, which looks for cheermotes only when it is
        // above zero.
        if (Metadata.ContainsKey("bits"))
            Bits = Convert.ToInt32(Metadata["bits"]);

        // Only the presence of the key returned by this lookup counts; its value is ignored.
        if (Metadata.ContainsKey(Module.q<string>(-254675063)))
            IsPinned = true;
        #endregion

        #region BADGES
        // For "subscriber/12,premium/1", each name is looked up in _badgeImages and then matched
        // to a version Id.
        if (Metadata.ContainsKey("badges")) {
            var badges = Metadata["badges"].AsSpan();
            while (badges.Length > 0) {
                var commaIndex = badges.IndexOf(',');
                ReadOnlySpan<char> badgeSegment;
                if (commaIndex != -1) {
                    badgeSegment = badges.Slice(0, commaIndex);
                    badges = badges.Slice(commaIndex + 1);
                } else {
                    badgeSegment = badges;
                    badges = ReadOnlySpan<char>.Empty;
                }

                var slashIndex = badgeSegment.IndexOf('/');
                var badge = badgeSegment.Slice(0, slashIndex).ToString();
                var version = badgeSegment.Slice(slashIndex + 1).ToString();

                if (string.IsNullOrEmpty(badge) || string.IsNullOrEmpty(version))
                    continue;

                if (!_badgeImages.TryGetValue(badge, out var twitchBadge))
                    continue;

                // The version must equal the tag's version string exactly; unknown names or
                // versions add no Badge.
                var twitchBadgeVersion = twitchBadge.Versions.FirstOrDefault(_ => string.Equals(_.Id, version));
                if (twitchBadgeVersion != null)
                    Badges.Add(new Badge(twitchBadge.Id, version, twitchBadgeVersion.ImageLarge));
            }
        }
        #endregion

        #region EMOTES
        // Collected so the word pass below skips words already covered by a Twitch emote.
        var twitchEmoteNames = new HashSet<string>();
        if (_enableBadges && Metadata.ContainsKey("emotes")) {
            var emotes = Metadata["emotes"].AsSpan();
            while (emotes.Length > 0) {
                // The tag looks like "25:0-4,12-16/1902:6-10": emotes are split on '/', each has
                // id:ranges, and the ranges are split on ','.
                var slashIndex = emotes.IndexOf('/');
                ReadOnlySpan<char> emoteSegment;
                if (slashIndex == -1) {
                    emoteSegment = emotes;
                    emotes = ReadOnlySpan<char>.Empty;
                } else {
                    emoteSegment = emotes.Slice(0, slashIndex);
                    emotes = emotes.Slice(slashIndex + 1);
                }

                var colonIndex = emoteSegment.IndexOf(':');
                var emoteId = emoteSegment.Slice(0, colonIndex);
                var positions = emoteSegment.Slice(colonIndex + 1);

                while (positions.Length > 0) {
                    var commaIndex = positions.IndexOf(',');
                    ReadOnlySpan<char> position;
                    if (commaIndex == -1) {
                        position = positions;
                        positions = ReadOnlySpan<char>.Empty;
                    } else {
                        position = positions.Slice(0, commaIndex);
                        positions = positions.Slice(commaIndex + 1);
                    }

                    var hyphenIndex = position.IndexOf('-');
                    // Ranges with no hyphen or nothing after it are skipped.
                    if (hyphenIndex <= -1 || hyphenIndex == position.Length - 1)
                        continue;

                    if (!int.TryParse(position.Slice(0, hyphenIndex).ToString(), out var start))
                        continue;

                    if (!int.TryParse(position.Slice(hyphenIndex + 1).ToString(), out var end))
                        continue;

                    // Bounds are checked against the UTF-16 length before mapping; an out-of-range
                    // mapping below comes back as -1 and fails the next check.
                    if (ColorHex == null || start < 0 || end < start || end >= ColorHex.Length)
                        continue;
                    // The tag counts code points, so the positions are mapped to UTF-16 indexes.
                    start = CodePointToCharIndex(ColorHex, start);
                    // Mapping end+1 and stepping back one keeps a surrogate pair at the end whole.
                    // For "😀 Kappa" with range 2-6, start maps to 3 and end to 8-1=7, which gives
                    // "Kappa".
                    end = CodePointToCharIndex(ColorHex, end + 1) - 1;
                    if (start < 0 || end < start)
                        continue;

                    var emoteName = ColorHex.Substring(start, end - start + 1);
                    var twitchEmote = new TwitchEmote(emoteId.ToString(), emoteName, start, end);
                    twitchEmoteNames.Add(twitchEmote.Name);
                    Emotes.Add(twitchEmote);
                }
            }
        }
        #endregion

        // Other commands, and lines renamed above (HOSTTARGET, HIGHLIGHT, HYPETRAIN), get no cheer
        // or third-party emotes.
        if (ChannelName != "PRIVMSG" && ChannelName != "USERNOTICE" && ChannelName != "WHISPER")
            return;

        if (!_enableBadges)
            return;

        #region CHEER AND THIRD PARTY EMOTES
        // offset is the UTF-16 index where the current word starts in ColorHex.
        var words = ColorHex.AsSpan();
        var offset = 0;
        while (words.Length > 0) {
            var spaceIndex = words.IndexOf(' ');
            ReadOnlySpan<char> word;
            if (spaceIndex != -1) {
                word = words.Slice(0, spaceIndex);
                words = words.Slice(spaceIndex + 1);
            } else {
                word = words;
                words = ReadOnlySpan<char>.Empty;
            }

            var wordText = word.ToString();
            if (!twitchEmoteNames.Contains(wordText)) {
                // A word that parses as a cheer but matches no tier adds nothing and does not fall
                // through to the third-party parsers.
                if (Bits > 0 && TryParseCheermote(word, out var cheermote, out var minBits)) {
                    // This picks the highest tier whose MinBits does not exceed the amount: tiers
                    // 1, 100 and 1000 with "Cheer500" give tier 100.
                    var tier = cheermote.Tiers.OrderByDescending(_ => _.MinBits).FirstOrDefault(_ => minBits >= _.MinBits);
                    if (tier != null)
                        CheerEmotes.Add(new CheerEmote(cheermote.Prefix, minBits, tier.Color, tier.Images.Dark.Animated["1"], offset, offset + word.Length - 1));
                } else {
                    // Reached when Bits is zero or the word is not a known cheermote.
                    foreach (var messageParser in _messageParsers) {
                        if (!messageParser.TryParse(wordText, out var mediaItem))
                            continue;

                        Emotes.Add(new ThirdPartyEmote(mediaItem.Type, mediaItem.Name, mediaItem.ImageUrl, offset, offset + wordText.Length - 1));
                        break;
                    }
                }
            }

            // Advances past the word and its space. Consecutive spaces produce empty words that
            // still move offset by one.
            offset += spaceIndex + 1;
        }
        #endregion
    }

    /// <summary>
    /// Splits a word into a known prefix and a trailing amount; bits receives the parsed amount.
    /// </summary>
    private bool TryParseCheermote(ReadOnlySpan<char> word, out Cheermote cheermote, out int bits) {
        cheermote = null;
        bits = 0;

        // The word needs at least three characters, a leading letter and a trailing digit.
        if (word.Length <= 2 || !char.IsLetter(word[0]) || !char.IsDigit(word[word.Length - 1]))
            return false;

        var amountStart = -1;
        var index = word.Length - 1;
        // Scanning back from the end to the first non-digit: for "Cheer100", index 4 ('r') gives
        // amountStart 5, so the prefix is "Cheer" and the amount is 100.
        while (index > 0) {
            if (!char.IsDigit(word[index])) {
                amountStart = index + 1;
                break;
            }
            index--;
        }

        // Reached when every character after the first is a digit, such as "a12".
        if (amountStart <= -1)
            return false;

        if (!_cheermotes.TryGetValue(word.Slice(0, amountStart).ToString(), out cheermote))
            return false;

        // An amount too large for int fails here.
        if (!int.TryParse(word.Slice(amountStart).ToString(), out var amount))
            return false;

        bits = amount;
        return true;
    }

    private void ParseLine(ReadOnlySpan<char> line) {
        if (line.Length == 0)
            return;

        if (line.IndexOf('@') == 0) {
            var tagsEnd = line.IndexOf(' ');
            // Tags or a prefix with no space after them throw instead of being guessed at.
            if (tagsEnd == -1)
                throw new FormatException("The message tags are not followed by a space.");

            var tags = line.Slice(1, tagsEnd - 1);
            line = line.Slice(tagsEnd + 1);

            while (tags.Length > 0) {
                var separatorIndex = tags.IndexOf(';');
                ReadOnlySpan<char> tag;
                if (separatorIndex == -1) {
                    tag = tags;
                    tags = ReadOnlySpan<char>.Empty;
                } else {
                    tag = tags.Slice(0, separatorIndex);
                    tags = tags.Slice(separatorIndex + 1);
                }

                var equalsIndex = tag.IndexOf('=');
                // Tags without '=' or with an empty value are dropped; a repeated key keeps its
                // last value.
                if (equalsIndex > -1 && equalsIndex != tag.Length - 1)
                    Metadata[tag.Slice(0, equalsIndex).ToString()] = tag.Slice(equalsIndex + 1).ToString();
            }
        }

        if (line.IndexOf(':') == 0) {
            var prefixEnd = line.IndexOf(' ');
            if (prefixEnd == -1)
                throw new FormatException("The message prefix is not followed by a space.");

            // The prefix is stored without its leading ':' and is copied to Tag.
            Prefix = line.Slice(1, prefixEnd - 1).ToString();
            Tag = Prefix;
            line = line.Slice(prefixEnd + 1);
        }

        var commandEnd = line.IndexOf(' ');
        // A line made only of a command, such as "PING", ends here with no parameters.
        if (commandEnd == -1) {
            ChannelName = line.ToString();
            return;
        }

        ChannelName = line.Slice(0, commandEnd).ToString();
        line = line.Slice(commandEnd + 1);

        if (line.IndexOf('#') == 0) {
            var channelEnd = line.IndexOf(' ');
            if (channelEnd == -1) {
                Description = line.Slice(1, line.Length - 1).ToString();
                return;
            }

            Description = line.Slice(1, channelEnd - 1).ToString();
            line = line.Slice(channelEnd + 1);
        }

        // Parameters split on spaces until one starting with ':', which takes the rest of the
        // line, spaces included.
        while (line.Length > 0) {
            if (line.IndexOf(':') == 0) {
                Tags.Add(line.Slice(1, line.Length - 1).ToString());
                return;
            }

            var parameterEnd = line.IndexOf(' ');
            if (parameterEnd == -1) {
                Tags.Add(line.Slice(0).ToString());
                return;
            }

            Tags.Add(line.Slice(0, parameterEnd).ToString());
            line = line.Slice(parameterEnd + 1);
        }
    }

    /// <summary>
    /// Converts a code-point count to a UTF-16 index by stepping over surrogate pairs two chars at
    /// a time; it returns -1 if the string runs out first.
    /// </summary>
    private static int CodePointToCharIndex(string s, int codePoint) {
        var i = 0;
        for (var n = 0; n < codePoint; n++) {
            if (i >= s.Length) return -1;
            i += char.IsSurrogatePair(s, i) ? 2 : 1;
        }
        return i;
    }
}
