/*
 * Parses one raw Twitch IRC line into fields of the base class. ParseIrcMessage splits it into
 * tags, prefix, command and parameters, then ParseLine derives the timestamp, ids, user names,
 * badge flags, subscriber value and badge entries from the tag dictionary. HOSTED, HIGHLIGHTED and
 * RAID then replace the command, and any command other than PRIVMSG, USERNOTICE or WHISPER stops
 * there. For those three, the last parameter becomes the message text and a leading ACTION wrapper
 * is removed. When content parsing is on, the text is also scanned for tag emotes, cheers and
 * provider emotes, whose records are appended to collections this method never clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EmoteProvider = _Uk3z6ewdi1MpisIDKARaESBwgVoA;

public class ConfigParser : CacheOptions
{
    /// <summary>
    /// Consulted in list order for words that are neither tag emotes nor cheers; the first provider
    /// that recognises a word wins and the rest are not asked.
    /// </summary>
    private readonly List<EmoteProvider> _emoteProviders;
    /// <summary>
    /// Keyed by the cheer prefix, the part of a word like "Cheer100" before its trailing digits.
    /// </summary>
    private readonly Dictionary<string, ChannelInfo> _cheermotes;
    /// <summary>
    /// Keyed by badge set name from the badges tag; badges whose set is not a key here produce no
    /// entry.
    /// </summary>
    private readonly Dictionary<string, ChannelInfo2> _badgeSets;
    /// <summary>
    /// When false, ParseLine stops once the message text is extracted, so no emote or cheer records
    /// are produced.
    /// </summary>
    private readonly bool _parseContent;

    /// <summary>
    /// True when the prefix contains CHAT_NOTIFICATION, which already contains the separate CHAT
    /// test. ParseLine uses it to relabel the command as HOSTED.
    /// </summary>
    public bool HasMarker
    {
        get
        {
            if (string.IsNullOrWhiteSpace(_qDyFVrz81SaZuE3IV9JBUtMZzgq))
            {
                return false;
            }

            return _qDyFVrz81SaZuE3IV9JBUtMZzgq.Contains("CHAT")
                   && _qDyFVrz81SaZuE3IV9JBUtMZzgq.Contains("CHAT_NOTIFICATION");
        }
    }

    /// <summary>
    /// Never true together with HasMarker: it needs CHAT_NOTIFY in the prefix without
    /// CHAT_NOTIFICATION. Both properties return false for a null or blank prefix.
    /// </summary>
    public bool HasTerminator
    {
        get
        {
            if (string.IsNullOrWhiteSpace(_qDyFVrz81SaZuE3IV9JBUtMZzgq))
            {
                return false;
            }

            return !HasMarker && _qDyFVrz81SaZuE3IV9JBUtMZzgq.Contains("CHAT_NOTIFY");
        }
    }

    /// <summary>
    /// Keeps the caller's collections by reference, so changes the caller later makes to them are
    /// seen by ParseLine.
    /// </summary>
    public ConfigParser(bool parseContent, List<EmoteProvider> emoteProviders, Dictionary<string, ChannelInfo> cheermotes, Dictionary<string, ChannelInfo2> badgeSets)
    {
        _parseContent = parseContent;
        _emoteProviders = emoteProviders;
        _cheermotes = cheermotes;
        _badgeSets = badgeSets;
    }

    /// <summary>
    /// Order matters: the raw line is stored and split first, because every later step reads the
    /// tag dictionary, prefix, command and parameter list that ParseIrcMessage fills.
    /// </summary>
    public override void ParseLine(string line)
    {
        _S5NAC4qLFYX13yDpj0ymfF7seJG = line;
        ParseIrcMessage(line.AsSpan());

        // tmi-sent-ts is milliseconds since the Unix epoch, e.g. 1500 is one and a half seconds
        // after it; the result is UTC time with its offset dropped. A non-numeric value makes
        // Convert.ToInt64 throw.
        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.TryGetValue("tmi-sent-ts", out var sentTimestamp))
        {
            _8gwM16wLsj663Rgd7GFCbXb1sxb = true;
            _sBQsFEcn78byWu8A6mHCfsb1DzD = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(sentTimestamp)).DateTime;
        }

        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.TryGetValue("id", out var messageId))
        {
            _1jEKVbY3CrxEmXg8RvEggjtXwCW = messageId;
        }

        // Convert.ToInt32 throws if bits is not an integer. This value later gates cheer
        // detection, which only runs when it is above zero.
        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("bits"))
        {
            _HUaZBrv9z00tcUwh94fO7kqJFqN = Convert.ToInt32(_RkTuDmfFG9p31EzCs66aNK6ud2DA["bits"]);
        }

        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("room-id"))
        {
            _zAn7Vb9OsdrkZWHjL9vDxVKcUKc = _RkTuDmfFG9p31EzCs66aNK6ud2DA["room-id"];
        }

        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("user-id"))
        {
            _tnNoi1zU8fGeVrd5fmHo0MjClsE = _RkTuDmfFG9p31EzCs66aNK6ud2DA["user-id"];
        }

        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("display-name"))
        {
            _x4OE4HPY6AkW3CZmAq7LJnAVNzO = _RkTuDmfFG9p31EzCs66aNK6ud2DA["display-name"];
        }

        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("login"))
        {
            _lz87ZGyKm454CXq7UFIPpbgIaQc = _RkTuDmfFG9p31EzCs66aNK6ud2DA["login"];
        }

        // Without a login tag, names come from a "nick!user@host" prefix: display name nick, login
        // user. Any display-name tag is overwritten, and a prefix without '!' leaves both fields
        // as they were.
        if (string.IsNullOrEmpty(_lz87ZGyKm454CXq7UFIPpbgIaQc))
        {
            var prefix = _qDyFVrz81SaZuE3IV9JBUtMZzgq.AsSpan();
            var separator = prefix.IndexOf('!');
            if (separator > -1)
            {
                _x4OE4HPY6AkW3CZmAq7LJnAVNzO = prefix.Slice(0, separator).ToString();
                prefix = prefix.Slice(separator + 1);
                separator = prefix.IndexOf('@');
                if (separator > -1)
                {
                    _lz87ZGyKm454CXq7UFIPpbgIaQc = prefix.Slice(0, separator).ToString();
                }
            }
        }

        // These are substring tests on the whole tag, so "subscriber/12,vip/1" sets both the
        // subscriber and VIP flags. A broadcaster is also marked as a moderator.
        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("badges"))
        {
            _gbF6M8LLq268olaFezIa6hYWPTk = _RkTuDmfFG9p31EzCs66aNK6ud2DA["badges"].Contains("broadcaster");

            _Q1wikf65yeZamge7v3xHjEqE9bN = _RkTuDmfFG9p31EzCs66aNK6ud2DA["badges"].Contains("vip");
            _bAQMVZ7eDiKIyksPauOcz7GzY6A = _RkTuDmfFG9p31EzCs66aNK6ud2DA["badges"].Contains("turbo");
            _xDlB6Bp1lJsvNkGQLeDIVFrGjCp = _gbF6M8LLq268olaFezIa6hYWPTk || _RkTuDmfFG9p31EzCs66aNK6ud2DA["badges"].Contains("moderator");
            _jZVPWkNDR17mmGedqTqkyqcw7IR = _RkTuDmfFG9p31EzCs66aNK6ud2DA["badges"].Contains("subscriber");
        }

        // The subscriber tag can only switch the flag on; it never clears a flag that was set from
        // badges.
        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("subscriber") && Convert.ToInt32(_RkTuDmfFG9p31EzCs66aNK6ud2DA["subscriber"]) == 1)
        {
            _jZVPWkNDR17mmGedqTqkyqcw7IR = true;
        }

        // badge-info is a comma list of name/value pairs. Only the subscriber entry is used, and
        // its value is parsed as an integer, e.g. "subscriber/14" gives 14. A non-numeric value
        // throws.
        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("badge-info"))
        {
            var badgeInfo = _RkTuDmfFG9p31EzCs66aNK6ud2DA["badge-info"].AsSpan();
            while (badgeInfo.Length > 0)
            {
                var commaIndex = badgeInfo.IndexOf(',');
                var entry = ReadOnlySpan<char>.Empty;

                if (commaIndex != -1)
                {
                    entry = badgeInfo.Slice(0, commaIndex);
                    badgeInfo = badgeInfo.Slice(commaIndex + 1);
                }
                else
                {
                    entry = badgeInfo;
                    badgeInfo = ReadOnlySpan<char>.Empty;
                }

                var slashIndex = entry.IndexOf('/');
                var name = entry.Slice(0, slashIndex);
                var value = entry.Slice(slashIndex + 1);

                if (name.ToString() == "subscriber")
                {
                    _sRa0kkQSc8W6baQ2ZckRAuLxvpB = true;
                    _sgU3TvBcgIpGPZthad9ce3IRvJI = Convert.ToInt32(value.ToString());
                }
            }
        }

        // A second pass over badges adds one LineInfo per badge whose set and version are both
        // known. For example, "moderator/1" needs a moderator set that holds version 1; any other
        // badge is skipped without error.
        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("badges"))
        {
            var badges = _RkTuDmfFG9p31EzCs66aNK6ud2DA["badges"].AsSpan();
            while (badges.Length > 0)
            {
                var commaIndex = badges.IndexOf(',');
                var badge = ReadOnlySpan<char>.Empty;

                if (commaIndex != -1)
                {
                    badge = badges.Slice(0, commaIndex);
                    badges = badges.Slice(commaIndex + 1);
                }
                else
                {
                    badge = badges;
                    badges = ReadOnlySpan<char>.Empty;
                }

                var slashIndex = badge.IndexOf('/');
                var setName = badge.Slice(0, slashIndex).ToString();
                badge = badge.Slice(slashIndex + 1);
                var version = badge.ToString();

                if (string.IsNullOrEmpty(setName) || string.IsNullOrEmpty(version))
                {
                    continue;
                }

                if (!_badgeSets.TryGetValue(setName, out var badgeSet))
                {
                    continue;
                }

                // Versions must match as exact ordinal strings, and the first match wins.
                var versionItem = badgeSet._bgLKArqIrDf55BdeOy38B3BKo3u().FirstOrDefault(x => x._P0s6eLjjNkLVe0LVCNcf0QGWhLJ() == version);
                if (versionItem == null)
                {
                    continue;
                }

                _QJ0SPV0ztR9rmgoDIHBTje8tef.Add(new LineInfo(badgeSet._eNtCPhSvYTbl0Ar7tSp6vRn45LN(), version, versionItem._r9oAFEnaH3hyevLeAjBUvxrtDJ9()));
            }
        }

        // HOSTED replaces the command. If a two-parameter line's second parameter contains "is now
        // hosting you" in any case, its first space-separated word becomes the display name, and
        // that word lowercased becomes the login.
        if (HasMarker)
        {
            _3nXEObIobeagucoAIu5iLdcVo6f = "HOSTED";
            if (_1dzwXF7cM7dTchHsAADpCgdIPeh.Count == 2 && _1dzwXF7cM7dTchHsAADpCgdIPeh[1].IndexOf("is now hosting you", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                _x4OE4HPY6AkW3CZmAq7LJnAVNzO = _1dzwXF7cM7dTchHsAADpCgdIPeh[1].Split(' ').First();
                _lz87ZGyKm454CXq7UFIPpbgIaQc = _x4OE4HPY6AkW3CZmAq7LJnAVNzO.ToLowerInvariant();
            }
        }

        // Marks lines whose prefix equals the server name, ignoring case.
        if (string.Equals("tmi.twitch.tv", _b5kgv0YriKbLXSToJoC2ceyZmWc, StringComparison.OrdinalIgnoreCase))
        {
            _9srGYJTSLos8KGuYhHTv83IeizG = true;
        }

        // HIGHLIGHTED and RAID also replace the command, which makes the command check further
        // down return early for them. RAID is tested later, so it wins if both apply.
        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("msg-id")
            && string.Equals(_RkTuDmfFG9p31EzCs66aNK6ud2DA["msg-id"], "highlighted-message", StringComparison.OrdinalIgnoreCase))
        {
            _3nXEObIobeagucoAIu5iLdcVo6f = "HIGHLIGHTED";
        }

        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("msg-id"))
        {
            // Substring test, so any msg-id that contains "sub" sets this flag.
            _7CpNRLddRPAu3TvYVnqzS1e2q5b = _RkTuDmfFG9p31EzCs66aNK6ud2DA["msg-id"].Contains("sub");
            if (string.Equals(_RkTuDmfFG9p31EzCs66aNK6ud2DA["msg-id"], "raid", StringComparison.OrdinalIgnoreCase))
            {
                _3nXEObIobeagucoAIu5iLdcVo6f = "RAID";
            }
        }

        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("reply-parent-msg-id"))
        {
            _UaQcyMt0xe2IlFhZb2xzfjafr8g = true;
        }

        // Only these three commands go on to text extraction; commands renamed above, such as
        // HOSTED, end here.
        if (_3nXEObIobeagucoAIu5iLdcVo6f != "PRIVMSG"
            && _3nXEObIobeagucoAIu5iLdcVo6f != "USERNOTICE"
            && _3nXEObIobeagucoAIu5iLdcVo6f != "WHISPER")
        {
            return;
        }

        // The last parameter is the message body. A line with no parameters leaves the text field
        // as it was.
        if (_1dzwXF7cM7dTchHsAADpCgdIPeh.Count > 0)
        {
            _JNZa7xPy6OG7dzqs27iTimAm3jI = _1dzwXF7cM7dTchHsAADpCgdIPeh[_1dzwXF7cM7dTchHsAADpCgdIPeh.Count - 1];
        }

        if (_JNZa7xPy6OG7dzqs27iTimAm3jI != null && _JNZa7xPy6OG7dzqs27iTimAm3jI.StartsWith("\u0001ACTION"))
        {
            _Kv9RCYcBdKZRrCozcxd1PTfQHmH = true;
            _JNZa7xPy6OG7dzqs27iTimAm3jI = _JNZa7xPy6OG7dzqs27iTimAm3jI.Trim('\u0001');
            _JNZa7xPy6OG7dzqs27iTimAm3jI = _JNZa7xPy6OG7dzqs27iTimAm3jI.Substring(7).Trim();
        }

        // Everything below indexes into the final text, so emote positions refer to the text after
        // the ACTION wrapper was removed.
        if (!_parseContent)
        {
            return;
        }

        // Holds the exact text of each tag emote, so the word scan below doesn't also report that
        // word as a cheer or provider emote.
        var emoteTexts = new HashSet<string>();

        // The emotes tag is a slash-separated list of id:ranges, where ranges is a comma list of
        // inclusive start-end character indexes, e.g. "25:0-4,12-16/1902:6-10".
        if (_RkTuDmfFG9p31EzCs66aNK6ud2DA.ContainsKey("emotes"))
        {
            var emotes = _RkTuDmfFG9p31EzCs66aNK6ud2DA["emotes"].AsSpan();
            while (emotes.Length > 0)
            {
                var slashIndex = emotes.IndexOf('/');
                var emote = ReadOnlySpan<char>.Empty;

                if (slashIndex != -1)
                {
                    emote = emotes.Slice(0, slashIndex);
                    emotes = emotes.Slice(slashIndex + 1);
                }
                else
                {
                    emote = emotes;
                    emotes = ReadOnlySpan<char>.Empty;
                }

                var colonIndex = emote.IndexOf(':');
                if (colonIndex == -1)
                {
                    continue;
                }

                var emoteId = emote.Slice(0, colonIndex);
                emote = emote.Slice(colonIndex + 1);

                while (emote.Length > 0)
                {
                    var commaIndex = emote.IndexOf(',');
                    var range = ReadOnlySpan<char>.Empty;

                    if (commaIndex != -1)
                    {
                        range = emote.Slice(0, commaIndex);
                        emote = emote.Slice(commaIndex + 1);
                    }
                    else
                    {
                        range = emote;
                        emote = ReadOnlySpan<char>.Empty;
                    }

                    var dashIndex = range.IndexOf('-');
                    // A range with no dash, a trailing dash, non-numeric ends, reversed ends or an
                    // end past the text is skipped rather than failing the line.
                    if (dashIndex <= -1 || dashIndex == range.Length - 1)
                    {
                        continue;
                    }

                    if (!int.TryParse(range.Slice(0, dashIndex).ToString(), out var startIndex))
                    {
                        continue;
                    }

                    if (!int.TryParse(range.Slice(dashIndex + 1).ToString(), out var endIndex))
                    {
                        continue;
                    }

                    if (_JNZa7xPy6OG7dzqs27iTimAm3jI == null
                        || startIndex < 0
                        || endIndex < startIndex
                        || endIndex >= _JNZa7xPy6OG7dzqs27iTimAm3jI.Length)
                    {
                        continue;
                    }

                    // Both ends are inclusive, so the range 0-4 yields five characters.
                    var emoteText = _JNZa7xPy6OG7dzqs27iTimAm3jI.Substring(startIndex, endIndex - startIndex + 1);
                    var emoteData = new ParsedEntry(emoteId.ToString(), emoteText, startIndex, endIndex);
                    emoteTexts.Add(emoteData._HnzdyxPSmVS0AMIhBfBXiK2pznV());
                    _ruRD0w6b4se20tAOJk7GFlLpym9.Add(emoteData);
                }
            }
        }

        // Words are split on single spaces. wordStart tracks each word's character index, so
        // records carry inclusive positions; in "hi Kappa" the second word spans 3 to 7.
        var words = _JNZa7xPy6OG7dzqs27iTimAm3jI.AsSpan();
        var wordStart = 0;

        while (words.Length > 0)
        {
            var spaceIndex = words.IndexOf(' ');
            var word = ReadOnlySpan<char>.Empty;

            if (spaceIndex != -1)
            {
                word = words.Slice(0, spaceIndex);
                words = words.Slice(spaceIndex + 1);
            }
            else
            {
                word = words;
                words = ReadOnlySpan<char>.Empty;
            }

            var wordText = word.ToString();

            // Cheers are only tried when the line carries bits. A word that fails as a cheer falls
            // through to the emote providers.
            if (!emoteTexts.Contains(wordText))
            {
                if (_HUaZBrv9z00tcUwh94fO7kqJFqN > 0 && TryParseCheer(word, out var cheermote, out var amount))
                {
                    // Picks the highest tier whose threshold the amount reaches; with tiers 1, 100
                    // and 1000, an amount of 250 picks 100. If no tier matches, nothing is added
                    // and the providers are not asked.
                    var tier = cheermote._wYxXeW1iJIYrMs5S6GzbSUAqI9G()
                        .OrderByDescending(x => x._mCQD7IXrllFiAruMqmZe4FanQ9XA())
                        .FirstOrDefault(x => amount >= x._mCQD7IXrllFiAruMqmZe4FanQ9XA());

                    if (tier != null)
                    {
                        // The image dictionary must hold the key "1", or the indexer throws.
                        var imageUrl = tier._AgdTJu9R222qbJS5ZA3OInvEgpD()._CCgIOKKyuAnahnrwu3lbGAapgrJ()._uCgOtFJbjkR132rEmezn36MZYlB()["1"];
                        _ZyxXJoihqJU7jPgeXPyb626EdNJ.Add(new SectionRecord(cheermote._uMhFUNmLmxiiSJfqCMZe431nlEP(), amount, tier._CXVw1IcK3EzdzN1JYGo65QfHMXk(), imageUrl, wordStart, wordStart + word.Length - 1));
                    }
                }
                else
                {
                    foreach (var provider in _emoteProviders)
                    {
                        if (provider.TryParseEmotes(wordText, out var asset))
                        {
                            var entry = new EntryRecord(asset._kmKaR0xfte1IsP4VOnDtiLdnOSWA, asset.Name, asset.ImageUrl, wordStart, wordStart + wordText.Length - 1);
                            _ruRD0w6b4se20tAOJk7GFlLpym9.Add(entry);
                            break;
                        }
                    }
                }
            }

            // Moves past the word and its space. On the last word spaceIndex is -1, so this adds
            // zero, and the loop then ends.
            wordStart += spaceIndex + 1;
        }
    }

    /// <summary>
    /// Splits a word like "Cheer100" into the prefix "Cheer" and the amount 100. The word needs at
    /// least three characters, a leading letter and a trailing digit, and its prefix must be a
    /// cheermote key.
    /// </summary>
    private bool TryParseCheer(ReadOnlySpan<char> word, out ChannelInfo cheermote, out int amount)
    {
        cheermote = null;
        amount = 0;

        if (word.Length <= 2 || !char.IsLetter(word[0]) || !char.IsDigit(word[word.Length - 1]))
        {
            return false;
        }

        // Walks back over the trailing digits; the leading-letter check ensures the loop stops at
        // index 0 at the latest.
        var index = word.Length - 1;
        while (char.IsDigit(word[index]))
        {
            index--;
        }

        // index ends at 0 only when the prefix is a single letter, and that case is rejected:
        // "a100" fails while "ab100" is tried.
        var splitIndex = index > 0 ? index + 1 : -1;
        if (splitIndex <= -1)
        {
            return false;
        }

        if (!_cheermotes.TryGetValue(word.Slice(0, splitIndex).ToString(), out cheermote))
        {
            return false;
        }

        // Fails when the digits overflow int, e.g. eleven nines.
        if (!int.TryParse(word.Slice(splitIndex).ToString(), out var parsedAmount))
        {
            return false;
        }

        amount = parsedAmount;
        return true;
    }

    private void ParseIrcMessage(ReadOnlySpan<char> message)
    {
        if (message.Length == 0)
        {
            return;
        }

        if (message.IndexOf('@') == 0)
        {
            var tagsEnd = message.IndexOf(' ');
            if (tagsEnd == -1)
            {
                throw new FormatException("Message tags are not terminated");
            }

            var tags = message.Slice(1, tagsEnd - 1);
            message = message.Slice(tagsEnd + 1);

            while (tags.Length > 0)
            {
                var separator = tags.IndexOf(';');
                var tag = ReadOnlySpan<char>.Empty;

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

                var equalsIndex = tag.IndexOf('=');
                // A tag with no '=' or an empty value is not stored, so later lookups treat it as
                // absent. A repeated key keeps its last value, and escaped values are stored as
                // written.
                if (equalsIndex <= -1 || equalsIndex == tag.Length - 1)
                {
                    continue;
                }

                _RkTuDmfFG9p31EzCs66aNK6ud2DA[tag.Slice(0, equalsIndex).ToString()] = tag.Slice(equalsIndex + 1).ToString();
            }
        }

        if (message.IndexOf(':') == 0)
        {
            var prefixEnd = message.IndexOf(' ');
            if (prefixEnd == -1)
            {
                throw new FormatException("Message prefix is not terminated");
            }

            _qDyFVrz81SaZuE3IV9JBUtMZzgq = message.Slice(1, prefixEnd - 1).ToString();
            // The prefix goes into two fields; ParseLine compares the second one against the
            // server name.
            _b5kgv0YriKbLXSToJoC2ceyZmWc = _qDyFVrz81SaZuE3IV9JBUtMZzgq;
            message = message.Slice(prefixEnd + 1);
        }

        // A line that ends after the command, such as "PING", stores only the command.
        var commandEnd = message.IndexOf(' ');
        if (commandEnd == -1)
        {
            _3nXEObIobeagucoAIu5iLdcVo6f = message.ToString();
            return;
        }

        _3nXEObIobeagucoAIu5iLdcVo6f = message.Slice(0, commandEnd).ToString();
        message = message.Slice(commandEnd + 1);

        var channelFound = false;
        while (message.Length > 0)
        {
            // A parameter that starts with ':' is the trailing one and takes the rest of the line,
            // spaces included.
            if (message.IndexOf(':') == 0)
            {
                _1dzwXF7cM7dTchHsAADpCgdIPeh.Add(message.Slice(1, message.Length - 1).ToString());
                return;
            }

            var parameterEnd = message.IndexOf(' ');

            // The first parameter starting with '#' also sets the channel name without its '#', so
            // "#somechannel" gives "somechannel". That parameter stays in the list as well.
            if (!channelFound && message.IndexOf('#') == 0)
            {
                _zAkGhoOsCGUH0Kl6OmSrHy5bnND = parameterEnd != -1
                    ? message.Slice(1, parameterEnd - 1).ToString()
                    : message.Slice(1, message.Length - 1).ToString();
                channelFound = true;
            }

            if (parameterEnd == -1)
            {
                _1dzwXF7cM7dTchHsAADpCgdIPeh.Add(message.Slice(0).ToString());
                return;
            }

            _1dzwXF7cM7dTchHsAADpCgdIPeh.Add(message.Slice(0, parameterEnd).ToString());
            message = message.Slice(parameterEnd + 1);
        }
    }

    /// <summary>
    /// Returns the first parameter that contains '#' anywhere, minus its first character, or null
    /// when none does.
    /// </summary>
    private string GetChannelParameter()
    {
        foreach (var parameter in _1dzwXF7cM7dTchHsAADpCgdIPeh)
        {
            var span = parameter.AsSpan();
            if (span.IndexOf('#') <= -1)
            {
                continue;
            }

            return span.Slice(1).ToString();
        }

        return null;
    }

    private static readonly Regex WordPattern = new Regex(@"[\w`~!$%^&'-.?_=,:;+/w\d]+", RegexOptions.Compiled | RegexOptions.Multiline);
}
