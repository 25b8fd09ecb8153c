/*
 * Parses one raw chat line into the inherited message fields and then builds lists of badges,
 * emotes and cheers from them. ParseTags first calls ParseRawMessage, which splits the line into a
 * tag dictionary, a prefix, a command, an optional channel and a parameter list. ParseTags then
 * reads values from that dictionary and prefix, and resolves badges against the cached badge
 * dictionary. It cuts Twitch emotes out of the last parameter using the tag's positions. For some
 * commands, it scans that parameter word by word for cheers and third-party emotes. The
 * constructor only stores the caches and services; nothing is parsed until ParseTags runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;
using Badge = Twitch.Common.Models.Badge;

/// <summary>
/// Holds no parsing state of its own besides the injected caches; every parsed value lands in
/// fields inherited from IrcMessage.
/// </summary>
public class BadgeEmoteParser : IrcMessage
{
    /// <summary>
    /// Searched in list order for each plain word, and the first service that knows the word wins.
    /// </summary>
    private readonly List<IEmoteService> _emoteServices;
    /// <summary>
    /// Keyed by the letter prefix that TryParseCheer cuts off a word, such as "Cheer" from
    /// "Cheer100".
    /// </summary>
    private readonly Dictionary<string, Cheermote> _cachedCheermotes;
    /// <summary>
    /// Keyed by badge name from the badge tag; each entry's Versions are matched against the
    /// version after the slash.
    /// </summary>
    private readonly Dictionary<string, TwitchApiBadge> _cachedGlobalEmotes;
    /// <summary>
    /// When false, ParseTags skips Twitch emote extraction and returns before the cheer and
    /// third-party scan.
    /// </summary>
    private readonly bool _downloadGlobalEmotes;

    public bool IsSubscriber
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // Empty or whitespace prefix text yields false before any substring test.
            if (string.IsNullOrWhiteSpace(_MhOpRpdYXWmwTAqyw4QIlWqVMTB)) return false;
            // True only when the prefix text holds both fixed substrings.
            return _MhOpRpdYXWmwTAqyw4QIlWqVMTB.Contains(Module.q<string>(-852619421))
                   && _MhOpRpdYXWmwTAqyw4QIlWqVMTB.Contains(Module.o<string>(359253367));
        }
    }

    public bool IsModerator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if (string.IsNullOrWhiteSpace(_MhOpRpdYXWmwTAqyw4QIlWqVMTB)) return false;
            // Never true together with IsSubscriber, since a subscriber match short-circuits to
            // false.
            return !IsSubscriber && _MhOpRpdYXWmwTAqyw4QIlWqVMTB.Contains(Module.s<string>(1658088212));
        }
    }

    public BadgeEmoteParser(bool downloadTwitchEmotes, List<IEmoteService> emoteServices, Dictionary<string, Cheermote> cachedCheermotes, Dictionary<string, TwitchApiBadge> cachedGlobalEmotes)
    {
        _downloadGlobalEmotes = downloadTwitchEmotes;
        _emoteServices = emoteServices;
        _cachedCheermotes = cachedCheermotes;
        _cachedGlobalEmotes = cachedGlobalEmotes;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void ParseTags(string msg)
    {
        // The raw line is kept before parsing, so it is stored even if ParseRawMessage throws.
        _uztj43yAjZUefgk4NJ8IhEa4Zg3A = msg;
        ParseRawMessage(msg.AsSpan());

        // The last parameter becomes the message text; a ':' parameter ends parsing, so when
        // present it is always last.
        if (_hiYcC43u5X2vckxNVrPczmWRlBt.Count > 0)
            _0yjzXDRBMShHmLDQpqgdkssgIZ = _hiYcC43u5X2vckxNVrPczmWRlBt[_hiYcC43u5X2vckxNVrPczmWRlBt.Count - 1];

        #region Source
        if (IsSubscriber)
        {
            if (string.Equals(Module.p<string>(1483434116), _FzWECEREEi6qsV49Ny9EpgNlzoX, StringComparison.OrdinalIgnoreCase))
            {
                _fBwctc1BJ24TA65RwOSZxrVZyDS = Module.p<string>(241946046);
                // Only a line with exactly two parameters is examined; the first space-separated
                // word of the second one becomes the name, with a lower-case copy beside it.
                if (_hiYcC43u5X2vckxNVrPczmWRlBt.Count == 2
                    && _hiYcC43u5X2vckxNVrPczmWRlBt[1].IndexOf(Module.r<string>(-1601001269), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    _P7a0ctLmv7pplAsQs9B3bszyY1E = _hiYcC43u5X2vckxNVrPczmWRlBt[1].Split(' ').First();
                    _ZAIgfngkv6DfGEA1jo3UFuKPspx = _P7a0ctLmv7pplAsQs9B3bszyY1E.ToLowerInvariant();
                }
            }
            else
            {
                // Splits prefix text such as "nick!user@host" into "nick" before '!' and "user"
                // between '!' and '@'.
                var source = _MhOpRpdYXWmwTAqyw4QIlWqVMTB.AsSpan();
                var idx = source.IndexOf('!');
                _P7a0ctLmv7pplAsQs9B3bszyY1E = source.Slice(0, idx).ToString();
                source = source.Slice(idx + 1);
                idx = source.IndexOf('@');
                _ZAIgfngkv6DfGEA1jo3UFuKPspx = source.Slice(0, idx).ToString();
            }
        }
        #endregion

        #region Tags
        // The tag value is read as milliseconds since the Unix epoch with a zero UTC offset; a
        // non-numeric value makes Convert.ToInt64 throw.
        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.TryGetValue(Module.q<string>(-1360551878), out var sentTimestamp))
            _3Ula7l6QINwDYFVUjDZG9kOFfX4 = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(sentTimestamp)).DateTime;

        // Only fills the field when the prefix gave nothing, so a prefix-derived value takes
        // precedence.
        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.p<string>(-1755322483)) && string.IsNullOrEmpty(_ZAIgfngkv6DfGEA1jo3UFuKPspx))
            _ZAIgfngkv6DfGEA1jo3UFuKPspx = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.p<string>(-1755322483)];

        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.p<string>(-1687120964)))
            _NBnOftnpNb9OXtChc3DHgTQ0eBO = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.r<string>(336876507)];

        // Unlike the tag above, this one overwrites whatever the prefix produced.
        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.q<string>(-1982287379)))
            _P7a0ctLmv7pplAsQs9B3bszyY1E = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.q<string>(-1982287379)];

        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.p<string>(101394519)))
            _VuFzQXBbttw7NXeYNgckNAam14I = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.r<string>(889573574)];

        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.s<string>(1294388152)))
        {
            // A comma-separated list of name/value pairs, such as "x/12,y/3"; each pair is split
            // at its first slash.
            var badgeInfo = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.o<string>(-1162748850)].AsSpan();
            while (badgeInfo.Length > 0)
            {
                var comma = badgeInfo.IndexOf(',');
                var entry = ReadOnlySpan<char>.Empty;
                if (comma != -1)
                {
                    entry = badgeInfo.Slice(0, comma);
                    badgeInfo = badgeInfo.Slice(comma + 1);
                }
                else
                {
                    entry = badgeInfo;
                    badgeInfo = ReadOnlySpan<char>.Empty;
                }

                var slash = entry.IndexOf('/');
                var name = entry.Slice(0, slash);
                var value = entry.Slice(slash + 1);
                // Only the entry with the fixed name is kept; if it appears twice, the later value
                // wins.
                if (name.ToString() == Module.s<string>(1727521636))
                    _Rlg0cH9BWC6oATKgWUN4fKmHExr = Convert.ToInt32(value.ToString());
            }
        }
        #endregion

        #region Flags
        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.s<string>(-155453437)))
        {
            // These flags are substring tests on the raw tag text, not exact badge matches.
            _ZmoOyLKa1c2BWzCs4MQnfbxcnrP = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.p<string>(-422157221)].Contains(Module.r<string>(-477163439));
            _nPM9NDrp6DEOKlDJPi0dvVLcXSD = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.q<string>(1229872865)].Contains(Module.q<string>(986366786));
            _QVnAag3pXVPso0SEpIMraraNYkO = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.p<string>(-422157221)].Contains(Module.s<string>(2091221696));
            // Set when either the flag just computed or the extra substring test is true.
            _OOcGyzRPGu3bnlij1bGMK9EIqUA = _ZmoOyLKa1c2BWzCs4MQnfbxcnrP | _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.s<string>(-155453437)].Contains(Module.o<string>(466884070));
            IsVip = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.s<string>(-155453437)].Contains(Module.p<string>(1405012630));
        }

        // Runs after the badge check, so this tag forces IsVip to true even when the badge test
        // gave false.
        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.q<string>(463093716)))
            IsVip = true;

        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.s<string>(-1565613508)))
        {
            _oJUDy6wNGCYq5AUWs0kQ0JY6HCw = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.o<string>(58573802)].Contains(Module.s<string>(-1337478632));
            // Replaces the command field with a fixed value, which changes the outcome of the
            // command check further down.
            if (string.Equals(_nN8SFokeDOimQR5XAEqFVSPU6GF[Module.q<string>(1121369818)], Module.s<string>(524004850), StringComparison.OrdinalIgnoreCase))
                _fBwctc1BJ24TA65RwOSZxrVZyDS = Module.r<string>(1296593547);
            else if (string.Equals(_nN8SFokeDOimQR5XAEqFVSPU6GF[Module.s<string>(-1565613508)], Module.r<string>(733788684), StringComparison.OrdinalIgnoreCase))
                _fBwctc1BJ24TA65RwOSZxrVZyDS = Module.r<string>(-2115351127);
        }

        // Convert.ToInt32 throws on a non-numeric value; only exactly 1 sets the flag.
        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.r<string>(-562193757))
            && Convert.ToInt32(_nN8SFokeDOimQR5XAEqFVSPU6GF[Module.p<string>(-1373435020)]) == 1)
            _B7uBKZntky8sU6yFFdtF1YnuSBI = true;

        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.r<string>(-744446164)))
            _eVpbNQ2ZC0iIruS4mEwpxlE1OKV = true;

        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.TryGetValue(Module.o<string>(-305240924), out var clientNonce))
        {
            _wA1aT4JgHolWTATaxiXGjGnX3Ri = true;
            _uKtySXInnekZa1BxrGZpIhAIGhH = clientNonce;
        }
        #endregion

        #region Action
        if (_0yjzXDRBMShHmLDQpqgdkssgIZ != null && _0yjzXDRBMShHmLDQpqgdkssgIZ.StartsWith(Module.r<string>(-1558486110)))
        {
            _PnNclrfZ8fj45JOmG6VbS0WGmHcA = true;
            _0yjzXDRBMShHmLDQpqgdkssgIZ = _0yjzXDRBMShHmLDQpqgdkssgIZ.Trim('\u0001');
            _0yjzXDRBMShHmLDQpqgdkssgIZ = _0yjzXDRBMShHmLDQpqgdkssgIZ.Substring(7).Trim();
        }
        #endregion

        #region Cheers
        // A count above zero is what later allows words to be read as cheers.
        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.s<string>(-21545240)))
            _oRI6EWvdZotE9ULhDXmY1tKfLEg = Convert.ToInt32(_nN8SFokeDOimQR5XAEqFVSPU6GF[Module.r<string>(-337426191)]);

        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.r<string>(-412348713)))
            _rdrlatyddHQUvQ93K5ztHO1XoEk = true;
        #endregion

        #region Badges
        if (_nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.s<string>(-155453437)))
        {
            // Entries like "name/version"; an entry is skipped when its name is empty, not cached,
            // has an empty version, or has no version with an exactly equal Id.
            var badges = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.q<string>(1229872865)].AsSpan();
            while (badges.Length > 0)
            {
                var comma = badges.IndexOf(',');
                var badge = ReadOnlySpan<char>.Empty;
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

                var slash = badge.IndexOf('/');
                var badgeName = badge.Slice(0, slash).ToString();
                badge = badge.Slice(slash + 1);
                var versionId = badge.ToString();

                if (string.IsNullOrEmpty(badgeName)) continue;
                if (!_cachedGlobalEmotes.TryGetValue(badgeName, out var apiBadge)) continue;

                var version = apiBadge.Versions.FirstOrDefault(v => string.Equals(v.Id, versionId));
                if (version == null || string.IsNullOrEmpty(versionId)) continue;

                _8jtaE23BTkLpkvU3A6UWJfPx3Bv.Add(new Badge(apiBadge.Id, versionId, version.ImageLarge));
            }
        }
        #endregion

        #region Twitch emotes
        // Collects the text of every Twitch emote, so the word scan below does not match the same
        // text again as a cheer or a third-party emote.
        var twitchEmoteNames = new HashSet<string>();
        if (_downloadGlobalEmotes && _nN8SFokeDOimQR5XAEqFVSPU6GF.ContainsKey(Module.q<string>(976046481)))
        {
            // The tag has the form "id:start-end,start-end/id:start-end", e.g.
            // "25:0-4,12-16/1902:6-10", with inclusive positions into the message text.
            var emoteTag = _nN8SFokeDOimQR5XAEqFVSPU6GF[Module.r<string>(1697673674)].AsSpan();
            while (emoteTag.Length > 0)
            {
                var slash = emoteTag.IndexOf('/');
                var emoteData = ReadOnlySpan<char>.Empty;
                if (slash == -1)
                {
                    emoteData = emoteTag;
                    emoteTag = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    emoteData = emoteTag.Slice(0, slash);
                    emoteTag = emoteTag.Slice(slash + 1);
                }

                var colon = emoteData.IndexOf(':');
                var emoteId = emoteData.Slice(0, colon);
                emoteData = emoteData.Slice(colon + 1);

                while (emoteData.Length > 0)
                {
                    var comma = emoteData.IndexOf(',');
                    var emoteLocation = ReadOnlySpan<char>.Empty;
                    if (comma == -1)
                    {
                        emoteLocation = emoteData;
                        emoteData = ReadOnlySpan<char>.Empty;
                    }
                    else
                    {
                        emoteLocation = emoteData.Slice(0, comma);
                        emoteData = emoteData.Slice(comma + 1);
                    }

                    var dash = emoteLocation.IndexOf('-');
                    // A range with no dash, or with nothing after the dash, is skipped rather than
                    // rejected as a whole.
                    if (dash <= -1 || dash == emoteLocation.Length - 1) continue;

                    if (!int.TryParse(emoteLocation.Slice(0, dash).ToString(), out var startIdx)) continue;
                    if (!int.TryParse(emoteLocation.Slice(dash + 1).ToString(), out var endIdx)) continue;
                    if (_0yjzXDRBMShHmLDQpqgdkssgIZ == null || startIdx < 0 || endIdx < startIdx
                        || endIdx >= _0yjzXDRBMShHmLDQpqgdkssgIZ.Length) continue;
                    // The tag counts code points, so the positions are mapped to UTF-16 indexes.
                    startIdx = CodePointToCharIndex(_0yjzXDRBMShHmLDQpqgdkssgIZ, startIdx);
                    // For "a😀b" with range 1-1, startIdx maps to 1 and the end maps to index 3 of
                    // code point 2, minus one, giving 2, so Substring(1, 2) is the whole emoji.
                    endIdx = CodePointToCharIndex(_0yjzXDRBMShHmLDQpqgdkssgIZ, endIdx + 1) - 1;
                    if (startIdx < 0 || endIdx < startIdx) continue;

                    var emoteText = _0yjzXDRBMShHmLDQpqgdkssgIZ.Substring(startIdx, endIdx - startIdx + 1);
                    var constructed = new TwitchEmote(emoteId.ToString(), emoteText, startIdx, endIdx);

                    twitchEmoteNames.Add(constructed.Name);
                    _Gbq31jfGgqjTdgvrLGT5Lp4OEId.Add(constructed);
                }
            }
        }
        #endregion

        // Only the three fixed command values go on to cheer and third-party matching; this
        // compares the command as it stands after the tag handling above.
        if (_fBwctc1BJ24TA65RwOSZxrVZyDS != Module.s<string>(1734137274)
            && _fBwctc1BJ24TA65RwOSZxrVZyDS != Module.o<string>(84535406)
            && _fBwctc1BJ24TA65RwOSZxrVZyDS != Module.p<string>(1085255208))
            return;

        if (!_downloadGlobalEmotes) return;

        #region Cheermotes and third party emotes
        var words = _0yjzXDRBMShHmLDQpqgdkssgIZ.AsSpan();
        var offset = 0;
        // Splits on single spaces, so consecutive spaces yield empty words that still advance the
        // offset.
        while (words.Length > 0)
        {
            var space = words.IndexOf(' ');
            var word = ReadOnlySpan<char>.Empty;
            if (space == -1)
            {
                word = words;
                words = ReadOnlySpan<char>.Empty;
            }
            else
            {
                word = words.Slice(0, space);
                words = words.Slice(space + 1);
            }

            var text = word.ToString();
            if (!twitchEmoteNames.Contains(text))
            {
                // A word is tried as a cheer only when the message carries a positive count; if
                // that parse fails, the word falls through to the third-party services.
                if (_oRI6EWvdZotE9ULhDXmY1tKfLEg > 0 && TryParseCheer(word, out var cheermote, out var requiredBits))
                {
                    // Picks the highest tier whose MinBits does not exceed the amount: with tiers
                    // 1, 100 and 1000, "Cheer250" gets tier 100; below every tier nothing is
                    // added.
                    var tier = cheermote.Tiers
                        .OrderByDescending(x => x.MinBits)
                        .FirstOrDefault(x => requiredBits >= x.MinBits);

                    if (tier != null)
                        _d3MszX8Vw5Ee3R1THqsh2vNdn8D.Add(new CheerEmote(cheermote.Prefix, requiredBits, tier.Color,
                            tier.Images.Dark.Animated[Module.q<string>(-1744081297)], offset, offset + word.Length - 1));
                }
                else
                {
                    foreach (var service in _emoteServices)
                    {
                        if (!service.TryGetEmote(text, out var card)) continue;

                        // Positions are UTF-16 offsets within the message text, and the end
                        // position is inclusive.
                        _Gbq31jfGgqjTdgvrLGT5Lp4OEId.Add(new ThirdPartyEmote(card.Type, card.Name, card.ImageUrl, offset, offset + text.Length - 1));
                        break;
                    }
                }
            }

            // The word is its distance to the space, so this advances past the word and one
            // separator; on the last word space is -1 and the loop ends anyway.
            offset += space + 1;
        }
        #endregion
    }

    /// <summary>
    /// Splits a word into a letter prefix and a trailing number, e.g. "Cheer100" gives "Cheer" and
    /// 100, and succeeds only when the prefix is cached and the number fits an int.
    /// </summary>
    private bool TryParseCheer(ReadOnlySpan<char> span, out Cheermote m, out int haveCheers)
    {
        m = null;
        haveCheers = 0;
        if (span.Length <= 2) return false;
        if (!char.IsLetter(span[0])) return false;
        // Words of three or more characters that start with a letter and end with a digit pass;
        // "a12" passes here but fails below, because the backward scan never reaches index 0.
        if (!char.IsDigit(span[span.Length - 1])) return false;

        var idxOf = -1;
        var wordIterator = span.Length - 1;

        while (wordIterator > 0)
        {
            if (!char.IsDigit(span[wordIterator]))
            {
                // The split lands just after the last non-digit, so letters mixed with digits, as
                // in "ab1c100", stay in the prefix "ab1c".
                idxOf = wordIterator + 1;
                break;
            }
            wordIterator--;
        }

        if (idxOf <= -1) return false;

        var prefix = span.Slice(0, idxOf);
        var value = span.Slice(idxOf);

        if (!_cachedCheermotes.TryGetValue(prefix.ToString(), out m)) return false;
        if (!int.TryParse(value.ToString(), out var parsed)) return false;

        haveCheers = parsed;
        return true;
    }

    /// <summary>
    /// Walks code points from the start and returns the UTF-16 index where the given code point
    /// begins. For "a😀b", 2 gives 3 and 3 gives 4, the string length; 4 gives -1.
    /// </summary>
    private static int CodePointToCharIndex(string s, int codePoint)
    {
        var i = 0;
        for (var n = 0; n < codePoint; n++)
        {
            if (i >= s.Length) return -1;
            // A surrogate pair takes two chars but counts as one code point.
            i += char.IsSurrogatePair(s, i) ? 2 : 1;
        }
        return i;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ParseRawMessage(ReadOnlySpan<char> msg)
    {
        if (msg.Length == 0) return;

        if (msg.IndexOf('@') == 0)
        {
            var tagsEnd = msg.IndexOf(' ');
            // A tag block must be followed by a space; otherwise a FormatException is thrown.
            if (tagsEnd == -1) throw new FormatException(Module.o<string>(-899137161));

            var identity = msg.Slice(1, tagsEnd - 1);
            while (identity.Length > 0)
            {
                var semicolon = identity.IndexOf(';');
                var tag = ReadOnlySpan<char>.Empty;
                if (semicolon != -1)
                {
                    tag = identity.Slice(0, semicolon);
                    identity = identity.Slice(semicolon + 1);
                }
                else
                {
                    tag = identity;
                    identity = ReadOnlySpan<char>.Empty;
                }

                var equals = tag.IndexOf('=');
                if (equals <= -1 || equals == tag.Length - 1) continue;

                var key = tag.Slice(0, equals);
                var val = tag.Slice(equals + 1);
                _nN8SFokeDOimQR5XAEqFVSPU6GF[key.ToString()] = val.ToString();
            }

            msg = msg.Slice(tagsEnd + 1);
        }

        if (msg.IndexOf(':') == 0)
        {
            var prefixEnd = msg.IndexOf(' ');
            if (prefixEnd == -1) throw new FormatException(Module.s<string>(170222092));

            _MhOpRpdYXWmwTAqyw4QIlWqVMTB = msg.Slice(1, prefixEnd - 1).ToString();
            // The same prefix text is stored in two fields; the second one is compared
            // case-insensitively in ParseTags.
            _FzWECEREEi6qsV49Ny9EpgNlzoX = _MhOpRpdYXWmwTAqyw4QIlWqVMTB;
            msg = msg.Slice(prefixEnd + 1);
        }

        var commandEnd = msg.IndexOf(' ');
        // A line with only a command has no channel or parameters.
        if (commandEnd == -1)
        {
            _fBwctc1BJ24TA65RwOSZxrVZyDS = msg.ToString();
            return;
        }

        _fBwctc1BJ24TA65RwOSZxrVZyDS = msg.Slice(0, commandEnd).ToString();
        msg = msg.Slice(commandEnd + 1);
        var channelFound = false;

        while (msg.Length > 0)
        {
            var next = msg.IndexOf(' ');

            // A parameter starting with ':' takes the rest of the line, spaces included, and ends
            // parsing.
            if (msg.IndexOf(':') == 0)
            {
                _hiYcC43u5X2vckxNVrPczmWRlBt.Add(msg.Slice(1, msg.Length - 1).ToString());
                return;
            }

            // Only the first '#' parameter becomes the channel; later ones are added as ordinary
            // parameters.
            if (!channelFound && msg.IndexOf('#') == 0)
            {
                if (next == -1)
                {
                    _Jw5cbGDHYTYvuPNpLUVikuDf9yXA = msg.Slice(1, msg.Length - 1).ToString();
                    return;
                }

                _Jw5cbGDHYTYvuPNpLUVikuDf9yXA = msg.Slice(1, next - 1).ToString();
                channelFound = true;
                msg = msg.Slice(next + 1);
                continue;
            }

            if (next == -1)
            {
                _hiYcC43u5X2vckxNVrPczmWRlBt.Add(msg.Slice(0).ToString());
                return;
            }

            _hiYcC43u5X2vckxNVrPczmWRlBt.Add(msg.Slice(0, next).ToString());
            msg = msg.Slice(next + 1);
        }
    }
}
