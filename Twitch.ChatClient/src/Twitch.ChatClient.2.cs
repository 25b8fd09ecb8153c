/*
 * Parses one raw IRC-style chat line into the message fields inherited from CommandContext, then
 * adds sender identity, roles, badges, emote ranges and cheer spans. Load is the entry point: it
 * stores RawLine, calls ParseLine to fill Tags, Prefix, Origin, Command, Channel and Parameters,
 * and then reads those values tag by tag. Badges are matched against the badge dictionary and
 * cheers against the cheer dictionary; both are supplied to the constructor and only read here.
 * Emote and cheer resolution run only when the constructor flag is set, and cheer scanning also
 * needs one of three Command values and a positive Bits count. The static helpers are thin
 * wrappers over string, span and model-type calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Each Load call writes into the inherited collections (Tags, Parameters, Badges, Emotes, Cheers)
/// and never clears them, so one instance holds the result of the lines loaded into it.
/// </summary>
public class PageConfigLoader : CommandContext
{
    #region Private vars
    /// <summary>
    /// Keyed by the letters of a cheer word before its trailing digits; TryGetCheerRecord looks
    /// words up here.
    /// </summary>
    private readonly Dictionary<string, ChannelRecord> _cheerRecords;
    /// <summary>
    /// Keyed by badge set name; each entry's version list is searched for the version string found
    /// in the tag.
    /// </summary>
    private readonly Dictionary<string, ChannelInfo> _badgeChannels;
    /// <summary>
    /// When false, Load skips both the emote tag and the cheer scan.
    /// </summary>
    private readonly bool _resolveEmotes;
    private static readonly Regex LinePattern = CreateRegex(Module.r<string>(-760683844), RegexOptions.Compiled | RegexOptions.Multiline);
    #endregion

    #region Public Properties api
    /// <summary>
    /// True only when Prefix is not blank and contains both marker strings; string.Contains is an
    /// ordinal, case-sensitive match.
    /// </summary>
    public bool HasSecureTag
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            // Checked first because ContainsText calls Contains on Prefix itself, which throws
            // when Prefix is null.
            if (IsBlankText(Prefix))
                return false;

            if (!ContainsText(Prefix, Module.q<string>(1979031851)))
                return false;

            return ContainsText(Prefix, Module.s<string>(219661898));
        }
    }

    /// <summary>
    /// Needs a non-blank Prefix that holds its own marker and fails the HasSecureTag test.
    /// </summary>
    public bool HasLegacyTag
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            if (IsBlankText(Prefix))
                return false;

            // Makes this flag and HasSecureTag mutually exclusive.
            if (HasSecureTag)
                return false;

            return ContainsText(Prefix, Module.q<string>(-1336290496));
        }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// The dictionaries are kept as passed, so entries the caller adds later are seen by later Load
    /// calls.
    /// </summary>
    public PageConfigLoader(bool resolveEmotes, Dictionary<string, ChannelRecord> cheerRecords, Dictionary<string, ChannelInfo> badgeChannels)
    {
        _resolveEmotes = resolveEmotes;
        _cheerRecords = cheerRecords;
        _badgeChannels = badgeChannels;
    }
    #endregion

    #region Public methods
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Load(string line)
    {
        // RawLine has every match of the marker removed, but ParseLine below still receives the
        // unmodified line.
        RawLine = ReplaceText(line, Module.r<string>(-1355000003), "");
        ParseLine(ToSpan(line));

        // Text is the last parameter, which is the trailing part after a colon when there is one:
        // "MSG #room :hi all" gives Parameters "#room" and "hi all", so Text is "hi all".
        if (Parameters.Count > 0)
            Text = Parameters[Parameters.Count - 1];

        // sender
        if (HasSecureTag)
        {
            // The sender comes either from the second parameter, when Origin equals a fixed value
            // (case-insensitive), or from a nick!user@host Prefix.
            if (EqualsIgnoreCase(Module.s<string>(1513400799), Origin, StringComparison.OrdinalIgnoreCase))
            {
                Command = Module.s<string>(1819067480);

                // With exactly two parameters and the marker found in the second
                // (case-insensitive), its first space-separated word becomes DisplayName and its
                // lowercase form becomes Login.
                if (Parameters.Count == 2 && IndexOfIgnoreCase(Parameters[1], Module.r<string>(-1565063293), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    DisplayName = SplitOn(Parameters[1], new char[] { ' ' }).First();
                    Login = ToLowerText(DisplayName);
                }
            }
            else
            {
                // For Prefix "Ann!ann@host", DisplayName is "Ann" and Login is "ann"; without '!'
                // neither is set, and without '@' only DisplayName is.
                var sOrigin = ToSpan(Prefix);
                var indexExcl = System.MemoryExtensions.IndexOf<char>(sOrigin, '!');
                if (indexExcl != -1)
                {
                    var span = sOrigin.Slice(0, indexExcl);
                    DisplayName = span.ToString();

                    sOrigin = sOrigin.Slice(indexExcl + 1);
                    var indexAt = System.MemoryExtensions.IndexOf<char>(sOrigin, '@');
                    if (indexAt != -1)
                    {
                        span = sOrigin.Slice(0, indexAt);
                        Login = span.ToString();
                    }
                }
            }
        }

        string sentAt;
        // The tag holds Unix milliseconds; Convert.ToInt64 throws FormatException on non-numeric
        // text, which ends Load.
        if (Tags.TryGetValue(Module.q<string>(-668874874), out sentAt))
            SentAt = DateTimeOffset.FromUnixTimeMilliseconds(ToUnixMillis(sentAt)).UtcDateTime;

        // Login is taken from a tag only when the prefix parsing above left it null or empty.
        if (Tags.ContainsKey(Module.q<string>(2117769632)) && IsEmptyText(Login))
            Login = Tags[Module.r<string>(-1051941441)];

        if (Tags.ContainsKey(Module.q<string>(431992334)))
            UserColor = Tags[Module.r<string>(-2102022483)];

        // A display-name tag overrides any DisplayName taken from Prefix or a parameter.
        if (Tags.ContainsKey(Module.p<string>(-1555395433)))
            DisplayName = Tags[Module.o<string>(-15551280)];

        if (Tags.ContainsKey(Module.o<string>(277351220)))
            SenderId = Tags[Module.r<string>(827298020)];

        // badge infos
        if (Tags.ContainsKey(Module.s<string>(2060557531)))
        {
            // The value is comma-separated name/value entries; for "a/5,b/12" the names are a and
            // b with values 5 and 12.
            var infos = ToSpan(Tags[Module.q<string>(-1899722102)]);
            while (infos.Length > 0)
            {
                var info = System.ReadOnlySpan<char>.Empty;
                var indexComa = System.MemoryExtensions.IndexOf<char>(infos, ',');
                if (indexComa != -1)
                {
                    info = infos.Slice(0, indexComa);
                    infos = infos.Slice(indexComa + 1);
                }
                else
                {
                    info = infos;
                    infos = System.ReadOnlySpan<char>.Empty;
                }

                var indexSlash = System.MemoryExtensions.IndexOf<char>(info, '/');
                // The continue is reached after infos has already been advanced, so skipping an
                // entry with no '/' cannot loop forever.
                if (indexSlash == -1)
                    continue;

                var infoName = info.Slice(0, indexSlash).ToString();
                var infoValue = info.Slice(indexSlash + 1);

                // SubscriberMonths takes the value of either of two entry names; a non-numeric
                // value makes ParseInt throw.
                if (IsSameText(infoName, Module.o<string>(-1483496019)) || IsSameText(infoName, Module.q<string>(-66449262)))
                    SubscriberMonths = ParseInt(infoValue.ToString());
            }
        }

        // roles
        if (Tags.ContainsKey(Module.s<string>(-519707974)))
        {
            // Each role is a substring match in one tag value, and IsModerator is also set for the
            // broadcaster.
            IsBroadcaster = ContainsText(Tags[Module.r<string>(-1973624316)], Module.o<string>(-1629947269));
            IsSubscriber = ContainsText(Tags[Module.r<string>(-1973624316)], Module.r<string>(1749451711));
            IsTurbo = ContainsText(Tags[Module.s<string>(-519707974)], Module.q<string>(-989584683));
            IsModerator = IsBroadcaster | ContainsText(Tags[Module.p<string>(1856300851)], Module.o<string>(1947400387));
            IsVip = ContainsText(Tags[Module.r<string>(-1973624316)], Module.p<string>(2129423320));
        }

        // The mere presence of this tag sets IsVip, even when the roles check above left it false.
        if (Tags.ContainsKey(Module.p<string>(423575178)))
            IsVip = true;

        if (Tags.ContainsKey(Module.s<string>(-581883561)))
        {
            IsHighlighted = ContainsText(Tags[Module.o<string>(941757117)], Module.s<string>(-86004783));

            // The Command set by ParseLine can be replaced here, which changes the outcome of the
            // command check before the cheer scan.
            if (EqualsIgnoreCase(Tags[Module.r<string>(1445922333)], Module.s<string>(1330400999), StringComparison.OrdinalIgnoreCase))
                Command = Module.o<string>(1055502908);
            else if (EqualsIgnoreCase(Tags[Module.s<string>(-581883561)], Module.o<string>(-1195472389), StringComparison.OrdinalIgnoreCase))
                Command = Module.r<string>(-631344045);
        }

        // IsFirstMessage needs the tag value to parse as exactly 1; a non-numeric value makes
        // ParseInt throw.
        if (Tags.ContainsKey(Module.s<string>(-18301192)) && ParseInt(Tags[Module.q<string>(228264543)]) == 1)
            IsFirstMessage = true;

        if (Tags.ContainsKey(Module.p<string>(2038382497)))
            HasReward = true;

        // reply
        if (Tags.ContainsKey(Module.r<string>(-37027886)))
        {
            IsReply = true;

            // Each reply-parent field is null when its tag is absent; GetValueOrNull never throws
            // on a missing key.
            var Message = new ChatMessage();
            Message.MessageId = GetValueOrNull(Tags, Module.q<string>(-1418518749));
            Message.UserId = GetValueOrNull(Tags, Module.r<string>(639895028));
            Message.UserLogin = GetValueOrNull(Tags, Module.r<string>(-270457698));
            Message.UserName = GetValueOrNull(Tags, Module.s<string>(1877557731));
            Message.MessageBody = GetValueOrNull(Tags, Module.r<string>(1211786297));
            Message.ThreadMessageId = GetValueOrNull(Tags, Module.o<string>(842647936));
            Message.ThreadUserLogin = GetValueOrNull(Tags, Module.r<string>(-247091176));
            ReplyParent = Message;
        }

        if (Text != null && StartsWithText(Text, Module.p<string>(-1434007669)))
        {
            IsAction = true;
            Text = TrimChars(Text, new char[] { '\u0001' });
            Text = TrimText(SubstringFrom(Text, 7));
        }

        // Bits must end up above zero for any word to be read as a cheer further down.
        if (Tags.ContainsKey(Module.q<string>(1675837564)))
            Bits = ParseInt(Tags[Module.r<string>(2076347611)]);

        if (Tags.ContainsKey(Module.p<string>(1776639486)))
            IsEmoteOnly = true;

        // get badges
        if (Tags.ContainsKey(Module.o<string>(-1773959084)))
        {
            // Same comma and slash walk as the badge-info loop; a badge is added only when its set
            // name is in the badge dictionary and a version with an equal id (ordinal) exists,
            // otherwise it is skipped silently.
            var badges = ToSpan(Tags[Module.r<string>(-1973624316)]);
            while (badges.Length > 0)
            {
                var badge = System.ReadOnlySpan<char>.Empty;
                var indexComa = System.MemoryExtensions.IndexOf<char>(badges, ',');
                if (indexComa != -1)
                {
                    badge = badges.Slice(0, indexComa);
                    badges = badges.Slice(indexComa + 1);
                }
                else
                {
                    badge = badges;
                    badges = System.ReadOnlySpan<char>.Empty;
                }

                var indexSlash = System.MemoryExtensions.IndexOf<char>(badge, '/');
                if (indexSlash == -1)
                    continue;

                var badgeName = badge.Slice(0, indexSlash);
                badge = badge.Slice(indexSlash + 1);
                var version = badge.ToString();
                var setName = badgeName.ToString();

                if (IsEmptyText(setName) || IsEmptyText(version))
                    continue;

                ChannelInfo channel;
                if (!_badgeChannels.TryGetValue(setName, out channel))
                    continue;

                var badgeInfo = GetPageList(channel).FirstOrDefault(item => string.Equals(item.GetId(), version));
                if (badgeInfo == null)
                    continue;

                // The Badge takes its set name from the dictionary entry rather than from the tag
                // text.
                Badges.Add(NewPageLink(GetGroupName(channel), version, GetPageName(badgeInfo)));
            }
        }

        // get emotes
        var emoteNames = new HashSet<string>();
        // The value is '/'-separated blocks of "id:from-to,from-to"; "7:0-4,6-10" on Text "Hello
        // Hello" gives two ranges of id 7, both with text "Hello".
        if (_resolveEmotes && Tags.ContainsKey(Module.q<string>(-1405520747)))
        {
            var emotes = ToSpan(Tags[Module.s<string>(-1983706374)]);
            while (emotes.Length > 0)
            {
                var emoteBlock = System.ReadOnlySpan<char>.Empty;
                var indexSlash = System.MemoryExtensions.IndexOf<char>(emotes, '/');
                if (indexSlash != -1)
                {
                    emoteBlock = emotes.Slice(0, indexSlash);
                    emotes = emotes.Slice(indexSlash + 1);
                }
                else
                {
                    emoteBlock = emotes;
                    emotes = System.ReadOnlySpan<char>.Empty;
                }

                var indexColon = System.MemoryExtensions.IndexOf<char>(emoteBlock, ':');
                if (indexColon == -1)
                    continue;

                var emoteId = emoteBlock.Slice(0, indexColon);
                emoteBlock = emoteBlock.Slice(indexColon + 1);

                while (emoteBlock.Length > 0)
                {
                    var position = System.ReadOnlySpan<char>.Empty;
                    var indexComa = System.MemoryExtensions.IndexOf<char>(emoteBlock, ',');
                    if (indexComa != -1)
                    {
                        position = emoteBlock.Slice(0, indexComa);
                        emoteBlock = emoteBlock.Slice(indexComa + 1);
                    }
                    else
                    {
                        position = emoteBlock;
                        emoteBlock = System.ReadOnlySpan<char>.Empty;
                    }

                    var indexDash = System.MemoryExtensions.IndexOf<char>(position, '-');
                    // Positions with no '-' or with '-' as the last character are skipped.
                    if (indexDash <= -1 || indexDash == position.Length - 1)
                        continue;

                    int from;
                    if (!int.TryParse(position.Slice(0, indexDash).ToString(), out from))
                        continue;

                    int to;
                    if (!int.TryParse(position.Slice(indexDash + 1).ToString(), out to))
                        continue;

                    // The end index is inclusive, so "0-4" gives 5 characters; a reversed pair
                    // such as "4-0" gives length -3 and is skipped.
                    var length = to - from + 1;
                    if (length <= 0)
                        continue;

                    // A start outside Text is skipped, and an end past Text is clipped: "6-20" on
                    // the 11-character "Hello Hello" gives length 15, cut to 5.
                    if (Text == null || from < 0 || from >= LengthOf(Text))
                        continue;

                    if (from + length > LengthOf(Text))
                        length = LengthOf(Text) - from;

                    string text = Substring(Text, from, length);
                    var emote = NewTextRange(emoteId.ToString(), text, from, to);
                    // Names are collected so the cheer scan does not treat an emote word as a
                    // cheer.
                    emoteNames.Add(GetTagName(emote));
                    Emotes.Add(emote);
                }
            }
        }

        // block checks
        if (!IsSameText(Command, Module.q<string>(1055896430)) && !IsSameText(Command, Module.o<string>(784555323)) && !IsSameText(Command, Module.o<string>(1171688134)))
            return;

        if (!_resolveEmotes)
            return;

        // get cheers
        var words = ToSpan(Text);
        var offset = 0;
        while (words.Length > 0)
        {
            var indexSpace = System.MemoryExtensions.IndexOf<char>(words, ' ');
            var word = System.ReadOnlySpan<char>.Empty;
            if (indexSpace != -1)
            {
                word = words.Slice(0, indexSpace);
                words = words.Slice(indexSpace + 1);
            }
            else
            {
                word = words;
                words = System.ReadOnlySpan<char>.Empty;
            }

            var wordText = word.ToString();
            if (!emoteNames.Contains(wordText) && Bits > 0)
            {
                ChannelRecord record;
                int amount;
                // For "abc100" the record is looked up under "abc" and amount is 100.
                if (TryGetCheerRecord(word, out record, out amount))
                {
                    // Chooses the highest-ranked tier whose rank does not exceed the amount: ranks
                    // 1, 100 and 1000 with amount 150 choose 100; an amount below every rank gives
                    // no cheer.
                    var tier = GetEntryList(record)
                        .OrderByDescending(rule => rule.GetRank())
                        .FirstOrDefault(rule => amount >= rule.GetRank());

                    if (tier != null)
                    {
                        // The image is read from the tier's attribute map under a fixed key, and
                        // the dictionary indexer throws KeyNotFoundException if that key is
                        // missing; the span covers offset to offset + length - 1.
                        var cheer = NewReferenceSpan(GetGroupKey(record), amount, GetEntryKey(tier), AsDictionary(GetAttributes(GetRuleBlock(tier)))[Module.q<string>(-187671521)], offset, offset + word.Length - 1);
                        Cheers.Add(cheer);
                    }
                }
            }

            // Moves past the word and its space: in "hi abc100", "hi" has indexSpace 2, so offset
            // becomes 3 and "abc100" spans 3 to 8.
            offset += indexSpace + 1;
        }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Splits a word into a known cheer prefix and a trailing number; record and amount are null
    /// and 0 whenever it returns false.
    /// </summary>
    private bool TryGetCheerRecord(System.ReadOnlySpan<char> word, out ChannelRecord record, out int amount)
    {
        record = null;
        amount = 0;

        if (word.Length <= 2)
            return false;

        // A word must start with a letter and end with a digit, so "100" and "abc" are both
        // rejected.
        if (!char.IsLetter(word[0]) || !char.IsDigit(word[word.Length - 1]))
            return false;

        var indexOf = -1;
        // Walks back over the trailing digits; indexOf becomes the position just after the last
        // non-digit. Index 0 is never tested, so "a12" leaves indexOf at -1 and returns false.
        for (var i = word.Length - 1; i > 0; i--)
        {
            if (char.IsDigit(word[i]))
                continue;

            indexOf = i + 1;
            break;
        }

        if (indexOf > -1)
        {
            var blockIdAndName = word.Slice(0, indexOf);
            if (_cheerRecords.TryGetValue(blockIdAndName.ToString(), out record))
            {
                var blockVers = word.Slice(indexOf);
                int value;
                // int.TryParse fails on overflow, so a digit run above int.MaxValue returns false
                // even when the prefix is known.
                if (int.TryParse(blockVers.ToString(), out value))
                {
                    amount = value;
                    return true;
                }
            }
        }
        return false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ParseLine(System.ReadOnlySpan<char> line)
    {
        if (line.Length == 0)
            return;

        int index;
        if (System.MemoryExtensions.IndexOf<char>(line, '@') == 0)
        {
            index = System.MemoryExtensions.IndexOf<char>(line, ' ');
            if (index == -1)
                throw NewFormatError(Module.s<string>(940605090));

            // xyz=reg;fr=op
            var tags = line.Slice(1, index - 1);
            // The '@' is dropped from the tag text, and line now starts at the prefix or command.
            line = line.Slice(index + 1);

            while (tags.Length > 0)
            {
                var span = System.ReadOnlySpan<char>.Empty;
                var positionSemicolon = System.MemoryExtensions.IndexOf<char>(tags, ';');
                if (positionSemicolon != -1)
                {
                    span = tags.Slice(0, positionSemicolon);
                    tags = tags.Slice(positionSemicolon + 1);
                }
                else
                {
                    span = tags;
                    tags = System.ReadOnlySpan<char>.Empty;
                }

                var positionEquals = System.MemoryExtensions.IndexOf<char>(span, '=');
                // Entries with no '=' or with an empty value are skipped, so Tags holds only
                // non-empty values; a repeated key keeps its last value.
                if (positionEquals <= -1 || positionEquals == span.Length - 1)
                    continue;

                var spanLeft = span.Slice(0, positionEquals);
                var spanRight = span.Slice(positionEquals + 1);

                Tags[spanLeft.ToString()] = spanRight.ToString();
            }
        }

        if (System.MemoryExtensions.IndexOf<char>(line, ':') == 0)
        {
            index = System.MemoryExtensions.IndexOf<char>(line, ' ');
            if (index == -1)
                throw NewFormatError(Module.o<string>(1734545415));

            var s = line.Slice(1, index - 1);
            Prefix = s.ToString();
            // Origin starts equal to Prefix; the sender logic in Load compares against Origin.
            Origin = Prefix;
            line = line.Slice(index + 1);
        }

        // A line that is only a command leaves Parameters empty.
        index = System.MemoryExtensions.IndexOf<char>(line, ' ');
        if (index == -1)
        {
            Command = line.ToString();
            return;
        }

        Command = line.Slice(0, index).ToString();
        line = line.Slice(index + 1);

        // Only the first parameter starting with '#' sets Channel, which is stored without the
        // '#', while the parameter itself keeps it.
        var spanBoolean = false;
        while (line.Length > 0)
        {
            var position = System.MemoryExtensions.IndexOf<char>(line, ' ');

            // A parameter starting with ':' takes the rest of the line, spaces included, minus the
            // colon, and ends parsing; it is checked before '#', so ":#x" never sets Channel.
            if (System.MemoryExtensions.IndexOf<char>(line, ':') == 0)
            {
                var spanStrings = line.Slice(1, line.Length - 1);
                Parameters.Add(spanStrings.ToString());
                return;
            }

            if (!spanBoolean && System.MemoryExtensions.IndexOf<char>(line, '#') == 0)
            {
                if (position != -1)
                {
                    var spanTopic = line.Slice(1, position - 1);
                    Channel = spanTopic.ToString();
                }
                else
                {
                    var spanTopic = line.Slice(1, line.Length - 1);
                    Channel = spanTopic.ToString();
                }

                spanBoolean = true;
            }

            if (position == -1)
            {
                Parameters.Add(line.Slice(0).ToString());
                return;
            }

            // Each single space ends a parameter, so two spaces in a row add an empty one.
            Parameters.Add(line.Slice(0, position).ToString());
            line = line.Slice(position + 1);
        }
    }

    private string FindChannelParameter()
    {
        foreach (var p in Parameters)
        {
            var strSpan = System.MemoryExtensions.AsSpan(p);
            if (System.MemoryExtensions.IndexOf<char>(strSpan, '#') > -1)
                return strSpan.Slice(1).ToString();
        }

        return null;
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Returns null when the key is absent instead of throwing.
    /// </summary>
    internal static string GetValueOrNull(Dictionary<string, string> values, string key)
    {
        string value;
        values.TryGetValue(key, out value);
        return value;
    }

    internal static bool IsBlankText(string text)
    {
        return string.IsNullOrWhiteSpace(text);
    }

    internal static bool ContainsText(string text, string value)
    {
        return text.Contains(value);
    }

    internal static string ReplaceText(string text, string oldValue, string newValue)
    {
        return text.Replace(oldValue, newValue);
    }

    internal static ReadOnlySpan<char> ToSpan(string text)
    {
        return System.MemoryExtensions.AsSpan(text);
    }

    internal static bool EqualsIgnoreCase(string left, string right, StringComparison comparison)
    {
        return string.Equals(left, right, comparison);
    }

    internal static int IndexOfIgnoreCase(string text, string value, StringComparison comparison)
    {
        return text.IndexOf(value, comparison);
    }

    internal static string[] SplitOn(string text, char[] separators)
    {
        return text.Split(separators);
    }

    internal static string ToLowerText(string text)
    {
        return text.ToLowerInvariant();
    }

    internal static long ToUnixMillis(string text)
    {
        return Convert.ToInt64(text);
    }

    internal static bool IsEmptyText(string text)
    {
        return string.IsNullOrEmpty(text);
    }

    /// <summary>
    /// Ordinal, case-sensitive and null-safe, because it uses the string == operator.
    /// </summary>
    internal static bool IsSameText(string left, string right)
    {
        return left == right;
    }

    /// <summary>
    /// Convert.ToInt32 returns 0 for null, throws FormatException for non-numeric text and
    /// OverflowException for out-of-range values.
    /// </summary>
    internal static int ParseInt(string text)
    {
        return Convert.ToInt32(text);
    }

    internal static bool StartsWithText(string text, string value)
    {
        // string.StartsWith(string) uses the current culture.
        return text.StartsWith(value);
    }

    internal static string TrimChars(string text, char[] chars)
    {
        return text.Trim(chars);
    }

    internal static string SubstringFrom(string text, int startIndex)
    {
        // Throws ArgumentOutOfRangeException when startIndex is greater than the text length.
        return text.Substring(startIndex);
    }

    internal static string TrimText(string text)
    {
        return text.Trim();
    }

    internal static List<BadgeInfo> GetPageList(ChannelInfo channel)
    {
        return channel.GetVersions();
    }

    internal static string GetGroupName(ChannelInfo channel)
    {
        return channel.GetSetName();
    }

    internal static string GetPageName(BadgeInfo info)
    {
        return info.GetTitle();
    }

    internal static Badge NewPageLink(string setName, string version, string title)
    {
        return new Badge(setName, version, title);
    }

    internal static int LengthOf(string text)
    {
        return text.Length;
    }

    internal static string Substring(string text, int startIndex, int length)
    {
        // Load clips the length before calling, so startIndex plus length stays within the text.
        return text.Substring(startIndex, length);
    }

    internal static TextRange NewTextRange(string id, string text, int from, int to)
    {
        return new TextRange(id, text, from, to);
    }

    internal static string GetTagName(Emote emote)
    {
        return emote.GetName();
    }

    internal static List<PriorityRule> GetEntryList(ChannelRecord record)
    {
        return record.GetTiers();
    }

    internal static string GetGroupKey(ChannelRecord record)
    {
        return record.GetPrefix();
    }

    internal static string GetEntryKey(PriorityRule rule)
    {
        return rule.GetTierId();
    }

    internal static RuleBlock GetRuleBlock(PriorityRule rule)
    {
        return rule.GetImages();
    }

    internal static AttributeMap GetAttributes(RuleBlock block)
    {
        return block.GetAttributes();
    }

    internal static Dictionary<string, string> AsDictionary(AttributeMap map)
    {
        return map.GetValues();
    }

    internal static CheerEmote NewReferenceSpan(string prefix, int amount, string tierId, string image, int from, int to)
    {
        return new CheerEmote(prefix, amount, tierId, image, from, to);
    }

    /// <summary>
    /// Returns the exception instead of throwing it, so callers write "throw NewFormatError(...)".
    /// </summary>
    internal static FormatException NewFormatError(string message)
    {
        return new FormatException(message);
    }

    internal static Regex CreateRegex(string pattern, RegexOptions options)
    {
        return new Regex(pattern, options);
    }
    #endregion
}
