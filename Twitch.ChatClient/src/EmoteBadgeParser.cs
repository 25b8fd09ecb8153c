using System;
using System.Collections.Generic;
using System.Linq;
using Twitch.Common.Models;
using Twitch.Common.Models.Api;

/// <summary>
/// Fills the inherited ViewerProfile fields from one raw IRC line: Parse splits it first, and the
/// rest of ParseMessageTags reads the result from Attributes, Tags, Login and Nickname.
/// </summary>
public class EmoteBadgeParser : ViewerProfile
{
    public bool IsSubscriber2 => !string.IsNullOrWhiteSpace(Login)
                                 && Login.Contains(Module.ResolveKeyed<string>(284929119))
                                 && Login.Contains(Module.ResolveKeyed<string>(-526772171));

    public bool IsBroadcaster => !string.IsNullOrWhiteSpace(Login)
                                 && !IsSubscriber2
                                 && Login.Contains(Module.ResolveOffset<string>(2051663648));

    private readonly List<IEmoteService> _thirdPartyEmoteProviders;
    private readonly Dictionary<string, Cheermote> _cheerEmotes;
    private readonly Dictionary<string, TwitchApiBadge> _badgeImages;
    private readonly bool _useBadgeImages;

    public EmoteBadgeParser(bool useBadgeImages, List<IEmoteService> thirdPartyEmoteProviders, Dictionary<string, Cheermote> cheerEmotes, Dictionary<string, TwitchApiBadge> badgeImages)
    {
        _useBadgeImages = useBadgeImages;
        _thirdPartyEmoteProviders = thirdPartyEmoteProviders;
        _cheerEmotes = cheerEmotes;
        _badgeImages = badgeImages;
    }

    public override void ParseMessageTags(string message)
    {
        DisplayName = message;
        Parse(message.AsSpan());

        if (Tags.Count > 0)
        {
            // The last parameter is normally the trailing text, so Color holds the message body.
            // The emote offsets below index into this string.
            Color = Tags[Tags.Count - 1];
        }

        if (IsSubscriber2)
        {
            if (string.Equals(Module.ResolveOffset<string>(-1764564990), ProfileImageUrl, StringComparison.OrdinalIgnoreCase))
            {
                Nickname = Module.ResolveOffset<string>(-1552190324);

                if (Tags.Count == 2 && Tags[1].IndexOf(Module.Resolve<string>(-693126647), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    UserName = Tags[1].Split(new[] { ' ' }).First();
                    Bio = UserName.ToLowerInvariant();
                }
            }
            else
            {
                // Splits a prefix of the form "a!b@c": the part before "!" becomes UserName and
                // the part between "!" and "@" becomes Bio.
                var login = Login.AsSpan();
                var index = login.IndexOf('!');
                UserName = login.Slice(0, index).ToString();
                login = login.Slice(index + 1);
                index = login.IndexOf('@');
                Bio = login.Slice(0, index).ToString();
            }
        }

        if (Attributes.TryGetValue(Module.ResolveOffset<string>(1038514008), out var timestamp))
        {
            UpdatedAt = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(timestamp)).DateTime;
        }

        // Fills Bio from the tag only when the prefix did not already set it.
        if (Attributes.ContainsKey(Module.ResolveOffset<string>(1837972573)) && string.IsNullOrEmpty(Bio))
        {
            Bio = Attributes[Module.s<string>(151547258)];
        }

        if (Attributes.ContainsKey(Module.s<string>(1193808753)))
        {
            Motto = Attributes[Module.s<string>(1193808753)];
        }

        if (Attributes.ContainsKey(Module.ResolveOffset<string>(-1040458189)))
        {
            // Overrides any UserName taken from the prefix or the trailing text.
            UserName = Attributes[Module.Resolve<string>(-1365605414)];
        }

        if (Attributes.ContainsKey(Module.s<string>(343682557)))
        {
            Website = Attributes[Module.Resolve<string>(1634766717)];
        }

        if (Attributes.ContainsKey(Module.ResolveKeyed<string>(-251639257)))
        {
            var badgeInfo = Attributes[Module.o<string>(1440278339)].AsSpan();

            // Entries are "name/value" pairs separated by commas. Only the one matching name sets
            // Points.
            while (badgeInfo.Length > 0)
            {
                var commaIndex = badgeInfo.IndexOf(',');
                ReadOnlySpan<char> entry;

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
                var name = entry.Slice(0, slashIndex);
                var value = entry.Slice(slashIndex + 1);

                if (name.ToString() == Module.ResolveOffset<string>(25364368))
                {
                    Points = Convert.ToInt32(value.ToString());
                }
            }
        }

        if (Attributes.ContainsKey(Module.ResolveKeyed<string>(1426347062)))
        {
            // IsStaff uses a non-short-circuit "|", so both operands are always evaluated.
            HasElevatedType = Attributes[Module.ResolveOffset<string>(600450639)].Contains(Module.o<string>(1140864179));
            IsSubscriber = Attributes[Module.s<string>(-253414908)].Contains(Module.ResolveKeyed<string>(-1977360589));
            HasExtraBadge = Attributes[Module.s<string>(-253414908)].Contains(Module.o<string>(1768448443));
            IsStaff = HasElevatedType | Attributes[Module.o<string>(2009499688)].Contains(Module.ResolveKeyed<string>(694204127));
            IsVip = Attributes[Module.s<string>(-253414908)].Contains(Module.Resolve<string>(-783030937));
        }

        if (Attributes.ContainsKey(Module.ResolveKeyed<string>(-1165659299)))
        {
            // This runs after the check above, so this key forces IsVip true whatever that check
            // decided.
            IsVip = true;
        }

        if (Attributes.ContainsKey(Module.o<string>(1525695144)))
        {
            IsMuted = Attributes[Module.s<string>(2091819908)].Contains(Module.ResolveOffset<string>(1952316628));

            if (string.Equals(Attributes[Module.Resolve<string>(-108147626)], Module.ResolveOffset<string>(1759621402), StringComparison.OrdinalIgnoreCase))
            {
                Nickname = Module.Resolve<string>(-154903179);
            }
            else if (string.Equals(Attributes[Module.s<string>(2091819908)], Module.ResolveKeyed<string>(205370764), StringComparison.OrdinalIgnoreCase))
            {
                Nickname = Module.o<string>(455768027);
            }
        }

        if (Attributes.ContainsKey(Module.o<string>(31177425)) && Convert.ToInt32(Attributes[Module.o<string>(31177425)]) == 1)
        {
            IsHidden = true;
        }

        if (Attributes.ContainsKey(Module.o<string>(-412867482)))
        {
            IsFollower = true;
        }

        if (Attributes.TryGetValue(Module.s<string>(-776024659), out var title))
        {
            IsVerified = true;
            Title = title;
        }

        if (Color != null && Color.StartsWith(Module.o<string>(-644617088)))
        {
            IsBanned = true;
            Color = Color.Trim('\u0001');
            Color = Color.Substring(7).Trim();
        }

        if (Attributes.ContainsKey(Module.o<string>(783938131)))
        {
            ReputationScore = Convert.ToInt32(Attributes[Module.o<string>(783938131)]);
        }

        if (Attributes.ContainsKey(Module.Resolve<string>(2005204325)))
        {
            IsPinned = true;
        }

        if (Attributes.ContainsKey(Module.s<string>(-253414908)))
        {
            var badges = Attributes[Module.ResolveKeyed<string>(1426347062)].AsSpan();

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
                var key = badge.Slice(0, slashIndex).ToString();
                var versionId = badge.Slice(slashIndex + 1).ToString();

                // Badges whose key or version is empty, or whose key has no entry in _badgeImages,
                // are dropped. So are versions with no exact Id match below.
                if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(versionId) || !_badgeImages.TryGetValue(key, out var twitchApiBadge))
                {
                    continue;
                }

                var latestBadge = twitchApiBadge.Versions.FirstOrDefault(x => string.Equals(x.Id, versionId));

                if (latestBadge != null)
                {
                    Badges.Add(new Badge(twitchApiBadge.Id, versionId, latestBadge.ImageLarge));
                }
            }
        }

        var twitchEmoteNames = new HashSet<string>();

        if (_useBadgeImages && Attributes.ContainsKey(Module.Resolve<string>(618300326)))
        {
            var emotes = Attributes[Module.s<string>(-1580037804)].AsSpan();

            // Format is "id:start-end,start-end/id:...". Ranges are inclusive character indexes:
            // "25:0-4" on "Kappa hi" yields "Kappa".
            while (emotes.Length > 0)
            {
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
                var emoteId = emote.Slice(0, colonIndex);
                var ranges = emote.Slice(colonIndex + 1);

                while (ranges.Length > 0)
                {
                    var commaIndex = ranges.IndexOf(',');
                    ReadOnlySpan<char> range;

                    if (commaIndex == -1)
                    {
                        range = ranges;
                        ranges = ReadOnlySpan<char>.Empty;
                    }
                    else
                    {
                        range = ranges.Slice(0, commaIndex);
                        ranges = ranges.Slice(commaIndex + 1);
                    }

                    var dashIndex = range.IndexOf('-');
                    if (dashIndex <= -1 || dashIndex == range.Length - 1)
                    {
                        continue;
                    }

                    if (!int.TryParse(range.Slice(0, dashIndex).ToString(), out var start))
                    {
                        continue;
                    }

                    if (!int.TryParse(range.Slice(dashIndex + 1).ToString(), out var end))
                    {
                        continue;
                    }

                    // Ranges that are negative, reversed, or extend past the text are ignored
                    // rather than thrown on.
                    if (Color == null || start < 0 || end < start || end >= Color.Length)
                    {
                        continue;
                    }

                    var name = Color.Substring(start, end - start + 1);
                    var twitchEmote = new TwitchEmote(emoteId.ToString(), name, start, end);
                    // Words already claimed by a native emote are skipped in the word pass below,
                    // so they are not matched a second time as cheers or third-party emotes.
                    twitchEmoteNames.Add(twitchEmote.Name);
                    Emotes.Add(twitchEmote);
                }
            }
        }

        // Only these three command values go on to the word pass. Every other command stops here.
        if (Nickname != Module.o<string>(994531378)
            && Nickname != Module.ResolveOffset<string>(295094356)
            && Nickname != Module.Resolve<string>(-1676062477))
        {
            return;
        }

        if (!_useBadgeImages)
        {
            return;
        }

        var words = Color.AsSpan();
        var textOffset = 0;

        while (words.Length > 0)
        {
            var spaceIndex = words.IndexOf(' ');
            ReadOnlySpan<char> word;

            if (spaceIndex == -1)
            {
                word = words;
                words = ReadOnlySpan<char>.Empty;
            }
            else
            {
                word = words.Slice(0, spaceIndex);
                words = words.Slice(spaceIndex + 1);
            }

            var wordText = word.ToString();

            if (!twitchEmoteNames.Contains(wordText))
            {
                // Cheer parsing is tried only when ReputationScore is positive. Otherwise the word
                // goes straight to the third-party providers.
                if (ReputationScore > 0 && TryBuildCheerEmote(word, out var cheermote, out var bits))
                {
                    // Picks the highest tier whose MinBits does not exceed bits. With tiers 1, 100
                    // and 1000, 150 bits picks 100. Below every tier, no cheer is added.
                    var tier = cheermote.Tiers.OrderByDescending(cheerEmoteTier => cheerEmoteTier.MinBits)
                                        .FirstOrDefault(cheerEmoteTier => bits >= cheerEmoteTier.MinBits);

                    if (tier != null)
                    {
                        var data = tier.Images.Dark.Animated[Module.s<string>(1957620034)];
                        CheerEmotes.Add(new CheerEmote(cheermote.Prefix, bits, tier.Color, data, textOffset, textOffset + word.Length - 1));
                    }
                }
                else
                {
                    // Providers are queried in list order and the first match wins, so list order
                    // sets priority.
                    foreach (var provider in _thirdPartyEmoteProviders)
                    {
                        if (provider.TryGetEmote(wordText, out var card))
                        {
                            Emotes.Add(new ThirdPartyEmote(card.Type, card.Name, card.ImageUrl, textOffset, textOffset + wordText.Length - 1));
                            break;
                        }
                    }
                }
            }

            // Adds the word length plus one for the space. For "hi Kappa", "Kappa" starts at 3.
            // Repeated spaces yield empty words, but the offsets stay aligned. On the last word
            // spaceIndex is -1 and the loop ends anyway.
            textOffset += spaceIndex + 1;
        }
    }

    /// <summary>
    /// Splits a word like "cheer100" into the prefix "cheer" and the number 100, which is returned
    /// through numberLength.
    /// </summary>
    private bool TryBuildCheerEmote(ReadOnlySpan<char> localArg, out Cheermote cheermote, out int numberLength)
    {
        cheermote = null;
        numberLength = 0;

        // Requires at least three characters, a leading letter and a trailing digit.
        if (localArg.Length <= 2 || !char.IsLetter(localArg[0]) || !char.IsDigit(localArg[localArg.Length - 1]))
        {
            return false;
        }

        var lastLetterIndex = -1;
        var index = localArg.Length - 1;

        // The scan stops before index 0. A word whose only letter is its first character, such as
        // "a12", leaves lastLetterIndex at -1 and is rejected.
        while (index > 0)
        {
            if (!char.IsDigit(localArg[index]))
            {
                lastLetterIndex = index + 1;
                break;
            }

            index--;
        }

        if (lastLetterIndex <= -1)
        {
            return false;
        }

        var beginningSpan = localArg.Slice(0, lastLetterIndex);
        var numberSpan = localArg.Slice(lastLetterIndex);

        if (!_cheerEmotes.TryGetValue(beginningSpan.ToString(), out cheermote))
        {
            return false;
        }

        // A number too large for int fails TryParse and rejects the word.
        if (!int.TryParse(numberSpan.ToString(), out var number))
        {
            return false;
        }

        numberLength = number;
        return true;
    }

    private void Parse(ReadOnlySpan<char> rawIrc)
    {
        if (rawIrc.Length == 0)
        {
            return;
        }

        if (rawIrc.IndexOf('@') == 0)
        {
            var end = rawIrc.IndexOf(' ');
            if (end == -1)
            {
                // The tag block must be followed by a space. A line made only of tags is rejected
                // here.
                throw new FormatException(Module.ResolveKeyed<string>(-1720559634));
            }

            var rawTags = rawIrc.Slice(1, end - 1);

            while (rawTags.Length > 0)
            {
                var separatorIndex = rawTags.IndexOf(';');
                ReadOnlySpan<char> tag;

                if (separatorIndex != -1)
                {
                    tag = rawTags.Slice(0, separatorIndex);
                    rawTags = rawTags.Slice(separatorIndex + 1);
                }
                else
                {
                    tag = rawTags;
                    rawTags = ReadOnlySpan<char>.Empty;
                }

                var equalsIndex = tag.IndexOf('=');
                // A tag with no "=" or with an empty value is skipped. A repeated key overwrites
                // the earlier one, so the last occurrence wins.
                if (equalsIndex > -1 && equalsIndex != tag.Length - 1)
                {
                    var key = tag.Slice(0, equalsIndex);
                    var value = tag.Slice(equalsIndex + 1);
                    Attributes[key.ToString()] = value.ToString();
                }
            }

            rawIrc = rawIrc.Slice(end + 1);
        }

        //:<prefix> <command> <params> :<args>
        if (rawIrc.IndexOf(':') == 0)
        {
            var end = rawIrc.IndexOf(' ');
            if (end == -1)
            {
                throw new FormatException(Module.ResolveKeyed<string>(-215387477));
            }

            Login = rawIrc.Slice(1, end - 1).ToString();
            ProfileImageUrl = Login;
            rawIrc = rawIrc.Slice(end + 1);
        }

        var commandEnd = rawIrc.IndexOf(' ');
        if (commandEnd == -1)
        {
            Nickname = rawIrc.ToString();
            return;
        }

        Nickname = rawIrc.Slice(0, commandEnd).ToString();
        rawIrc = rawIrc.Slice(commandEnd + 1);

        var channelFound = false;

        while (rawIrc.Length > 0)
        {
            var end = rawIrc.IndexOf(' ');

            // A parameter starting with ":" takes the rest of the line, spaces included, and ends
            // parsing. So it is always the last entry in Tags.
            if (rawIrc.IndexOf(':') == 0)
            {
                Tags.Add(rawIrc.Slice(1, rawIrc.Length - 1).ToString());
                return;
            }

            // Only a "#" parameter that comes before any other "#" parameter becomes Language,
            // without its "#". Once channelFound is set, later "#" parameters go to Tags.
            if (channelFound || rawIrc.IndexOf('#') != 0)
            {
                if (end == -1)
                {
                    Tags.Add(rawIrc.ToString());
                    return;
                }

                Tags.Add(rawIrc.Slice(0, end).ToString());
                rawIrc = rawIrc.Slice(end + 1);
            }
            else
            {
                if (end == -1)
                {
                    Language = rawIrc.Slice(1, rawIrc.Length - 1).ToString();
                    return;
                }

                Language = rawIrc.Slice(1, end - 1).ToString();
                channelFound = true;
                rawIrc = rawIrc.Slice(end + 1);
            }
        }
    }
}
