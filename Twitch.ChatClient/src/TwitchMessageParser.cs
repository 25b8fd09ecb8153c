/*
 * Turns one raw Twitch IRC line into the message fields inherited from IrcMessage, then derives
 * the sender, role flags, badges, emotes and cheermotes from them. DataReceived is the entry point
 * and calls ParseTags first, which fills tagValues, rawTags, previousLogin, messageType,
 * channelName and _Message; every later step reads those fields. The last parsed parameter becomes
 * remainder, the message text that emote ranges and cheer offsets index into. Badge and cheermote
 * lookups go through the dictionaries passed to the constructor. DataReceived appends to
 * badgeList, _emotes and cheerEmotes without clearing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

public class TwitchMessageParser : IrcMessage
{
    private static readonly Regex _linePattern = new Regex(Module.s<string>(1384813981), RegexOptions.Compiled | RegexOptions.Multiline);

    /// <summary>
    /// Cheermote definitions keyed by prefix text; MinBit looks up the letters in front of a word's
    /// trailing digits here, using whatever comparer the caller's dictionary has.
    /// </summary>
    private readonly Dictionary<string, Cheermote> _Cheermotes;
    /// <summary>
    /// API badges keyed by badge name; a badge from the tags is kept only if its name is found here
    /// and one of its versions has a matching Id.
    /// </summary>
    private readonly Dictionary<string, TwitchApiBadge> _TwitchBadges;
    /// <summary>
    /// When false, both the emote-tag parse and the whole cheermote step are skipped.
    /// </summary>
    private readonly bool _OCheermoteList;

    /// <summary>
    /// Despite its name, this tests rawTags, which ParseTags fills from the ':' prefix rather than
    /// from the '@' tag section; it is true only when that prefix is non-blank and contains both
    /// marker strings.
    /// </summary>
    public bool HasTags
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if (string.IsNullOrWhiteSpace(rawTags)) return false;
            if (!rawTags.Contains(Module.q<string>(-316112695))) return false;
            return rawTags.Contains(Module.r<string>(929433542));
        }
    }

    /// <summary>
    /// Returns false whenever HasTags is true, so it can only be true for a prefix that lacks at
    /// least one of HasTags' markers but contains this third string.
    /// </summary>
    public bool HasEmoteTag
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            if (string.IsNullOrWhiteSpace(rawTags)) return false;
            if (HasTags) return false;
            return rawTags.Contains(Module.q<string>(1973297676));
        }
    }

    /// <summary>
    /// Stores references to the caller's dictionaries, so later changes made by the caller are seen
    /// here; neither is checked for null, and a null one only throws once the badge or cheer step
    /// reaches it.
    /// </summary>
    public TwitchMessageParser(bool o_CheermoteList, Dictionary<string, Cheermote> Cheermotes, Dictionary<string, TwitchApiBadge> Badges)
    {
        _OCheermoteList = o_CheermoteList;
        _Cheermotes = Cheermotes;
        _TwitchBadges = Badges;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void DataReceived(string data)
    {
        // Only the stored copy has this substring removed; parsing below works on the untouched
        // data.
        _RawIrcMessage = data.Replace(Module.r<string>(-804631779), "");
        // Must run first: every section below reads the fields it fills. If it parses no
        // parameters, remainder keeps its previous value.
        ParseTags(data.AsSpan());
        if (_Message.Count > 0)
            remainder = _Message[_Message.Count - 1];

        #region Sender
        if (HasTags)
        {
            // previousLogin always equals rawTags here, so this compares the prefix with a fixed
            // string; on a match the type is overridden and the login is taken from the first word
            // of the second parameter, but only when there are exactly two parameters.
            if (string.Equals(Module.q<string>(-140765130), previousLogin, StringComparison.OrdinalIgnoreCase))
            {
                messageType = Module.q<string>(1739860485);
                if (_Message.Count == 2 && _Message[1].IndexOf(Module.q<string>(-265696440), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    emoteSpec = _Message[1].Split(' ').First();
                    userLogin = emoteSpec.ToLowerInvariant();
                }
            }
            else
            {
                // Reads the prefix as nick!user@host: "a!b@c" gives emoteSpec "a" and userLogin
                // "b". A prefix without '!' or '@' makes IndexOf return -1 and Slice throw
                // ArgumentOutOfRangeException.
                var prefix = rawTags.AsSpan();
                var index_1 = prefix.IndexOf('!');
                emoteSpec = prefix.Slice(0, index_1).ToString();
                prefix = prefix.Slice(index_1 + 1);
                index_1 = prefix.IndexOf('@');
                userLogin = prefix.Slice(0, index_1).ToString();
            }
        }
        #endregion

        #region Tags
        // The value is Unix milliseconds, so 1500 becomes one and a half seconds after the epoch;
        // Convert.ToInt64 throws FormatException on non-numeric text.
        if (tagValues.TryGetValue(Module.r<string>(1903656949), out var sentTimestamp))
            sentAt = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(sentTimestamp)).DateTime;
        // Fills userLogin from a tag only when the sender section left it empty.
        if (tagValues.ContainsKey(Module.r<string>(-1782312925)) && string.IsNullOrEmpty(userLogin))
            userLogin = tagValues[Module.p<string>(-48014038)];
        if (tagValues.ContainsKey(Module.o<string>(-1033484637)))
            userId = tagValues[Module.q<string>(-1968564610)];
        if (tagValues.ContainsKey(Module.s<string>(-1460497154)))
            emoteSpec = tagValues[Module.q<string>(-1454571315)];
        if (tagValues.ContainsKey(Module.r<string>(-192176618)))
            roomId = tagValues[Module.p<string>(376939277)];

        if (tagValues.ContainsKey(Module.r<string>(549512585)))
        {
            // Comma-separated name/value pairs such as "x/12,y/3"; each pair whose name matches
            // either string sets sentBits, so a later match overwrites an earlier one. An item
            // without '/' makes Slice(0, -1) throw.
            var badgeInfo = tagValues[Module.p<string>(1157754884)].AsSpan();
            while (badgeInfo.Length > 0)
            {
                var commaIndex = badgeInfo.IndexOf(',');
                ReadOnlySpan<char> item;
                if (commaIndex == -1)
                {
                    item = badgeInfo;
                    badgeInfo = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    item = badgeInfo.Slice(0, commaIndex);
                    badgeInfo = badgeInfo.Slice(commaIndex + 1);
                }
                var slashIndex = item.IndexOf('/');
                var infoName = item.Slice(0, slashIndex).ToString();
                var infoValue = item.Slice(slashIndex + 1);
                if (infoName == Module.s<string>(787062793) || infoName == Module.p<string>(1914369980))
                    sentBits = Convert.ToInt32(infoValue.ToString());
            }
        }

        if (tagValues.ContainsKey(Module.r<string>(-1101999008)))
        {
            // Role flags come from substring tests on tag values; isModerator is also true
            // whenever isSubscriber is. Some reads use keys other than the one checked above, and
            // the indexer throws KeyNotFoundException if such a key is absent.
            isSubscriber = tagValues[Module.r<string>(-1101999008)].Contains(Module.q<string>(1298416096));
            isTurbo = tagValues[Module.o<string>(-1836430602)].Contains(Module.q<string>(1709610732));
            isBroadcaster = tagValues[Module.p<string>(1124902451)].Contains(Module.s<string>(-93969358));
            isModerator = isSubscriber | tagValues[Module.o<string>(-1836430602)].Contains(Module.s<string>(-1397603109));
            IsVip = tagValues[Module.r<string>(-1101999008)].Contains(Module.p<string>(121265186));
        }
        // The mere presence of this tag sets IsVip, regardless of the result above.
        if (tagValues.ContainsKey(Module.s<string>(-2042653711)))
            IsVip = true;

        if (tagValues.ContainsKey(Module.p<string>(-1200784160)))
        {
            isPartner = tagValues[Module.q<string>(496193326)].Contains(Module.s<string>(663336787));
            // Both comparisons ignore case, and the first match decides messageType.
            if (string.Equals(tagValues[Module.q<string>(496193326)], Module.r<string>(-640388339), StringComparison.OrdinalIgnoreCase))
                messageType = Module.s<string>(2094820712);
            else if (string.Equals(tagValues[Module.r<string>(-1050564931)], Module.p<string>(-1837608322), StringComparison.OrdinalIgnoreCase))
                messageType = Module.q<string>(1115395160);
        }

        // Only a value that converts to exactly 1 sets the flag; a non-numeric value makes
        // Convert.ToInt32 throw.
        if (tagValues.ContainsKey(Module.s<string>(-565932456)) && Convert.ToInt32(tagValues[Module.r<string>(163108158)]) == 1)
            isHighlighted = true;
        if (tagValues.ContainsKey(Module.o<string>(-1425300944)))
            isFlagged = true;
        if (tagValues.TryGetValue(Module.o<string>(1007151572), out var badgeUpdate))
        {
            hasBadgeUpdate = true;
            badgeKey = badgeUpdate;
        }
        #endregion

        #region Action
        if (remainder != null && remainder.StartsWith(Module.o<string>(1562464990)))
        {
            isAction = true;
            remainder = remainder.Trim('\u0001');
            remainder = remainder.Substring(7).Trim();
        }
        #endregion

        if (tagValues.ContainsKey(Module.q<string>(293005888)))
            bitsAmount = Convert.ToInt32(tagValues[Module.s<string>(490249283)]);
        if (tagValues.ContainsKey(Module.p<string>(-1047597159)))
            isFirstMessage = true;

        #region Badges
        if (tagValues.ContainsKey(Module.s<string>(-516570958)))
        {
            // Reads the same key used for the isBroadcaster test. Each "name/version" item is
            // skipped if either side is empty, the name is unknown or no version Id matches with
            // ordinal equality; "a/1,b/2" yields up to two badges.
            var badges = tagValues[Module.p<string>(1124902451)].AsSpan();
            while (badges.Length > 0)
            {
                var commaIndex = badges.IndexOf(',');
                ReadOnlySpan<char> badge;
                if (commaIndex == -1)
                {
                    badge = badges;
                    badges = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    badge = badges.Slice(0, commaIndex);
                    badges = badges.Slice(commaIndex + 1);
                }
                var slashIndex = badge.IndexOf('/');
                var badgeName = badge.Slice(0, slashIndex).ToString();
                var versionId = badge.Slice(slashIndex + 1).ToString();
                if (string.IsNullOrEmpty(badgeName) || string.IsNullOrEmpty(versionId)) continue;
                if (!_TwitchBadges.TryGetValue(badgeName, out var apiBadge)) continue;
                var version = apiBadge.Versions.FirstOrDefault(v => string.Equals(v.Id, versionId));
                if (version == null) continue;
                badgeList.Add(new Badge(apiBadge.Id, versionId, version.ImageLarge));
            }
        }
        #endregion

        #region Emotes
        // Holds the names of parsed emotes so the cheer step can skip words that are emotes.
        var Hats = new HashSet<string>();
        if (_OCheermoteList && tagValues.ContainsKey(Module.p<string>(-1672926876)))
        {
            // (ID):(BeginPosition-EndPosition),(BeginPosition-EndPosition)/(ID):...
            var emotes = tagValues[Module.s<string>(-503038411)].AsSpan();
            while (emotes.Length > 0)
            {
                // Groups are split on '/', and a group without ':' is skipped. In "25:0-4,6-10" on
                // "Kappa Kappa", ID 25 yields two emotes, both with the text "Kappa".
                var slashIndex = emotes.IndexOf('/');
                ReadOnlySpan<char> emote;
                if (slashIndex == -1)
                {
                    emote = emotes;
                    emotes = ReadOnlySpan<char>.Empty;
                }
                else
                {
                    emote = emotes.Slice(0, slashIndex);
                    emotes = emotes.Slice(slashIndex + 1);
                }
                var colonIndex = emote.IndexOf(':');
                if (colonIndex == -1) continue;
                var _EmoteID = emote.Slice(0, colonIndex).ToString();
                emote = emote.Slice(colonIndex + 1);
                while (emote.Length > 0)
                {
                    var rangeEnd = emote.IndexOf(',');
                    ReadOnlySpan<char> range;
                    if (rangeEnd == -1)
                    {
                        range = emote;
                        emote = ReadOnlySpan<char>.Empty;
                    }
                    else
                    {
                        range = emote.Slice(0, rangeEnd);
                        emote = emote.Slice(rangeEnd + 1);
                    }
                    var dashIndex = range.IndexOf('-');
                    // A range with no dash or with nothing after it is skipped, as is one that
                    // does not parse or that is reversed, negative or past the end of remainder;
                    // positions are char indexes into remainder.
                    if (dashIndex <= -1 || dashIndex == range.Length - 1) continue;
                    if (!int.TryParse(range.Slice(0, dashIndex).ToString(), out var _EmotePosition)) continue;
                    if (!int.TryParse(range.Slice(dashIndex + 1).ToString(), out var _EmoteLengthEnd)) continue;
                    if (remainder == null || _EmotePosition < 0 || _EmoteLengthEnd < _EmotePosition || _EmoteLengthEnd >= remainder.Length) continue;
                    var _EmoteText = remainder.Substring(_EmotePosition, _EmoteLengthEnd - _EmotePosition + 1); //end is inclusive here
                    var _Emote_ = new TwitchEmote(_EmoteID, _EmoteText, _EmotePosition, _EmoteLengthEnd);
                    Hats.Add(_Emote_.Name);
                    _emotes.Add(_Emote_);
                }
            }
        }
        #endregion

        #region Cheermotes
        // Cheermotes are only parsed for three message types; any other type returns here with the
        // emotes already collected.
        if (messageType != Module.s<string>(914912967) && messageType != Module.o<string>(-411628626) && messageType != Module.r<string>(1510769052))
            return;
        if (!_OCheermoteList) return;
        // A null remainder gives an empty span, so the loop does not run.
        var words = remainder.AsSpan();
        // Start offset of the current word in remainder. For "Cheer100 hi" the first word spans
        // 0..7 and x then becomes 9; repeated spaces produce empty words that only move x forward.
        var x = 0;
        while (words.Length > 0)
        {
            var spaceIndex = words.IndexOf(' ');
            ReadOnlySpan<char> hat;
            if (spaceIndex != -1)
            {
                hat = words.Slice(0, spaceIndex);
                words = words.Slice(spaceIndex + 1);
            }
            else
            {
                hat = words;
                words = ReadOnlySpan<char>.Empty;
            }
            if (!Hats.Contains(hat.ToString()) && bitsAmount > 0 && MinBit(hat, out var cheer, out var minBits))
            {
                // Picks the highest tier the amount reaches: with tier minimums 1, 100 and 1000
                // and an amount of 150, tier 100 is chosen; an amount below every tier gives null,
                // and the word is skipped.
                var cheerOutfit = cheer.Tiers.OrderByDescending(tier => tier.MinBits)
                    .FirstOrDefault(tier => minBits >= tier.MinBits);
                if (cheerOutfit != null)
                {
                    // The end offset is inclusive, matching the emote ranges.
                    var customCheermote = new CheerEmote(cheer.Prefix, minBits, cheerOutfit.Color, cheerOutfit.Images.Dark.Animated[Module.r<string>(1978863191)], x, x + hat.Length - 1);
                    cheerEmotes.Add(customCheermote);
                }
            }
            // On the last word spaceIndex is -1, so x is left as it is and the loop ends.
            x += spaceIndex + 1;
        }
        #endregion
    }

    /// <summary>
    /// Splits a word such as "Cheer100" into prefix "Cheer" and amount 100. It needs more than two
    /// characters, a leading letter and a trailing digit. The backward scan stops at index 1, so a
    /// word whose only non-digit is its first letter, like "a12", leaves index_inde at -1 and is
    /// rejected. An amount too large for int fails TryParse; cheer may already be set when false is
    /// returned.
    /// </summary>
    private bool MinBit(ReadOnlySpan<char> value, out Cheermote cheer, out int bit)
    {
        cheer = null;
        bit = 0;
        if (value.Length <= 2) return false;
        // Value should start with a letter
        if (!char.IsLetter(value[0])) return false;
        // Value should end with a digit
        if (!char.IsDigit(value[value.Length - 1])) return false;
        var index_inde = -1;
        var end = value.Length - 1;
        while (end > 0)
        {
            if (!char.IsDigit(value[end]))
            {
                index_inde = end + 1;
                break;
            }
            end--;
        }
        // No proper prefix
        if (index_inde <= -1) return false;
        var prefix = value.Slice(0, index_inde);
        var bit_raw = value.Slice(index_inde);
        if (!_Cheermotes.TryGetValue(prefix.ToString(), out cheer))
            return false;
        if (!int.TryParse(bit_raw.ToString(), out bit))
            return false;

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ParseTags(ReadOnlySpan<char> s)
    {
        if (s.Length == 0) return;
        if (s.IndexOf('@') == 0)
        {
            var nameStart = s.IndexOf(' ');
            if (nameStart == -1)
                throw new FormatException(Module.o<string>(1773191343));
            var values = s.Slice(1, nameStart - 1);
            // We are populating the dictionary of Tags and their Values here
            while (values.Length > 0)
            {
                var tagEndIndex = values.IndexOf(';');
                ReadOnlySpan<char> tag;
                if (tagEndIndex != -1)
                {
                    tag = values.Slice(0, tagEndIndex);
                    values = values.Slice(tagEndIndex + 1);
                }
                else
                {
                    tag = values;
                    values = ReadOnlySpan<char>.Empty;
                }
                var tagSplit = tag.IndexOf('=');
                // Entries without '=' or with an empty value are dropped; a repeated key keeps its
                // last value.
                if (tagSplit > -1 && tagSplit != tag.Length - 1)
                    tagValues[tag.Slice(0, tagSplit).ToString()] = tag.Slice(tagSplit + 1).ToString();
            }
            s = s.Slice(nameStart + 1);
        }
        if (s.IndexOf(':') == 0)
        {
            var prefixEnd = s.IndexOf(' ');
            if (prefixEnd == -1)
                throw new FormatException(Module.s<string>(676869334));
            rawTags = s.Slice(1, prefixEnd - 1).ToString();
            previousLogin = rawTags;
            s = s.Slice(prefixEnd + 1);
        }
        // A line with nothing after the command sets only messageType.
        var commandEnd = s.IndexOf(' ');
        if (commandEnd == -1)
        {
            messageType = s.ToString();
            return;
        }
        messageType = s.Slice(0, commandEnd).ToString();
        s = s.Slice(commandEnd + 1);
        var channelFound = false;
        while (s.Length > 0)
        {
            var index = s.IndexOf(' ');
            // A parameter starting with ':' is the trailing one and is taken whole, spaces
            // included, ending the parse; this check comes before the channel check. For "PRIVMSG
            // #chan :hi there", channelName is "chan" and _Message holds "hi there".
            if (s.IndexOf(':') == 0)
            {
                _Message.Add(s.Slice(1, s.Length - 1).ToString());
                return;
            }
            // The first '#' token becomes channelName without the '#' and is not added to
            // _Message; a channel that is the last token ends the parse.
            if (!channelFound && s.IndexOf('#') == 0)
            {
                if (index == -1)
                {
                    channelName = s.Slice(1, s.Length - 1).ToString();
                    return;
                }
                channelName = s.Slice(1, index - 1).ToString();
                channelFound = true;
                s = s.Slice(index + 1);
                continue;
            }
            if (index == -1)
            {
                _Message.Add(s.ToString());
                return;
            }
            _Message.Add(s.Slice(0, index).ToString());
            s = s.Slice(index + 1);
        }
    }

    /// <summary>
    /// Returns the first parameter containing '#' anywhere, minus its first character, or null if
    /// none does.
    /// </summary>
    private string FindChannel()
    {
        foreach (var part in _Message)
        {
            var span = part.AsSpan();
            if (span.IndexOf('#') <= -1) continue;
            return span.Slice(1).ToString();
        }
        return null;
    }
}
