/*
 * Turns one raw IRC chat line into the inherited profile fields. ApplyLine first calls ParseLine,
 * which splits the line into tags, prefix, command, channel and parameters. It then reads the tags
 * to fill identity, role, badge, emote and word-level segment data. Emote ranges are cut from the
 * last parameter, the message text; the other words are tried as name-plus-number cheer tokens
 * against the commands table, or offered to each module. The modules, commands and badge sets come
 * from the constructor and are read but never changed here, and ApplyLine itself never clears
 * Aliases, Badges, Notices or Segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class ConfigDocument : ViewerProfile {

    /// <summary>
    /// Matches a PRIVMSG whose text starts with '!', capturing the sender nick, the word after '!'
    /// and the rest of the line.
    /// </summary>
    static readonly Regex m_CommandRegex = new Regex(@":(\w+)!\w+@\w+.tmi.twitch.tv PRIVMSG #\w+ :\!(\w+)(.*)", RegexOptions.Compiled | RegexOptions.Multiline);

    /// <summary>
    /// Searched in list order for words that are neither emotes nor cheers; the first module that
    /// matches wins.
    /// </summary>
    readonly List<ChatModule> modules;
    /// <summary>
    /// Keyed by cheer name, for example "cheer" in "cheer100"; TryParseCheer looks names up with
    /// the dictionary's own comparer.
    /// </summary>
    readonly Dictionary<string, ChatCommand> commands;
    /// <summary>
    /// Keyed by badge set name; each set's entries are matched ordinally against the version from
    /// the tags.
    /// </summary>
    readonly Dictionary<string, CommandInfo> badgeSets;
    /// <summary>
    /// When false, emote ranges and per-word segments are skipped, but tags, prefix and badges are
    /// still read.
    /// </summary>
    readonly bool parseContent;

    /// <summary>
    /// False when Prefix is null, empty or whitespace; otherwise decided only by substring tests on
    /// Prefix.
    /// </summary>
    public bool IsActive {
        get {
            if (string.IsNullOrWhiteSpace(Prefix)) {
                return false;
            }
            return Prefix.Contains("") && Prefix.Contains("");
        }
    }

    /// <summary>
    /// False whenever IsActive is true, so the two are never both true for one Prefix.
    /// </summary>
    public bool IsDefault {
        get {
            if (string.IsNullOrWhiteSpace(Prefix) || IsActive) {
                return false;
            }
            return Prefix.Contains("");
        }
    }

    /// <summary>
    /// Stores the caller's collections as given. modules, commands and badgeSets must be non-null
    /// once a line reaches the code that reads them.
    /// </summary>
    public ConfigDocument(bool parseContent, List<ChatModule> modules, Dictionary<string, ChatCommand> commands, Dictionary<string, CommandInfo> badgeSets) {
        this.parseContent = parseContent;
        this.modules = modules;
        this.commands = commands;
        this.badgeSets = badgeSets;
    }

    public override void ApplyLine(string line) {
        // Keeps the whole raw line before any parsing.
        DisplayName = line;
        // Must run first: every later step reads the Attributes, Prefix, Region, Aliases and
        // Channel that it fills.
        ParseLine(line.AsSpan());

        // The last parameter is the trailing text. For "PRIVMSG #chan :hi there", Aliases holds
        // ["hi there"], so MessageText becomes "hi there".
        if (Aliases.Count > 0) {
            MessageText = Aliases[Aliases.Count - 1];
        }

        //sender
        if (IsActive) {
            if (string.Equals("", Region, StringComparison.OrdinalIgnoreCase)) {
                Channel = "";
                // Takes the first space-separated word of the second parameter as Login and its
                // lower-case form as Note.
                if (Aliases.Count == 2 && Aliases[1].IndexOf("", StringComparison.OrdinalIgnoreCase) >= 0) {
                    Login = Aliases[1].Split(' ').First();
                    Note = Login.ToLowerInvariant();
                }
            } else {
                //prefix is in form nick!user@host
                ReadOnlySpan<char> prefix = Prefix.AsSpan();
                // Requires both '!' and '@' in the prefix; if either is missing, IndexOf returns
                // -1 and Slice throws. For "bob!bobu@host", Login is "bob" and Note is "bobu".
                int idx = prefix.IndexOf('!');
                Login = prefix.Slice(0, idx).ToString();
                prefix = prefix.Slice(idx + 1);
                idx = prefix.IndexOf('@');
                Note = prefix.Slice(0, idx).ToString();
            }
        }

        //message tags
        string timestamp;
        if (Attributes.TryGetValue("", out timestamp)) {
            // The tag holds milliseconds since the Unix epoch. Convert.ToInt64 throws
            // FormatException on non-digits, and .DateTime drops the zero offset.
            ExpiresAt = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(timestamp)).DateTime;
        }

        // room-id fills Note only when the prefix left it null or empty.
        if (Attributes.ContainsKey("room-id") && string.IsNullOrEmpty(Note)) {
            Note = Attributes["room-id"];
        }

        if (Attributes.ContainsKey("")) {
            Category = Attributes[""];
        }

        if (Attributes.ContainsKey("user-id")) {
            // Runs after the prefix step, so a user-id tag replaces any Login taken from the
            // prefix.
            Login = Attributes["user-id"];
        }

        if (Attributes.ContainsKey("")) {
            MessageId = Attributes[""];
        }

        //badges in form name/value,name/value,...
        if (Attributes.ContainsKey("badges")) {
            // For example, "subscriber/12,premium/1" yields the pairs (subscriber, 12) and
            // (premium, 1). An entry without '/' makes Slice(0, -1) throw.
            ReadOnlySpan<char> badges = Attributes["badges"].AsSpan();
            while (badges.Length > 0) {
                int comma = badges.IndexOf(',');
                ReadOnlySpan<char> badge;
                if (comma == -1) {
                    badge = badges;
                    badges = ReadOnlySpan<char>.Empty;
                } else {
                    badge = badges.Slice(0, comma);
                    badges = badges.Slice(comma + 1);
                }
                int slash = badge.IndexOf('/');
                ReadOnlySpan<char> name = badge.Slice(0, slash);
                ReadOnlySpan<char> value = badge.Slice(slash + 1);
                if (name.ToString() == "") {
                    // A later matching badge overwrites an earlier Level; a non-numeric version
                    // throws FormatException.
                    Level = Convert.ToInt32(value.ToString());
                }
            }
        }

        if (Attributes.ContainsKey("")) {
            IsRoleResolved = Attributes[""].Contains("");
            IsSubscriber = Attributes[""].Contains("");
            IsModerator = Attributes[""].Contains("");
            // The non-short-circuit '|' makes IsVip true whenever IsRoleResolved is.
            IsVip = IsRoleResolved | Attributes[""].Contains("");
            IsStaff = Attributes[""].Contains("");
        }

        if (Attributes.ContainsKey("")) {
            // Applied after the role block, so this tag forces IsStaff true even when the role
            // block set it false.
            IsStaff = true;
        }

        if (Attributes.ContainsKey("msg-id")) {
            IsVerified = Attributes["msg-id"].Contains("");
            if (string.Equals(Attributes["msg-id"], "", StringComparison.OrdinalIgnoreCase)) {
                Channel = "";
            } else if (string.Equals(Attributes["msg-id"], "", StringComparison.OrdinalIgnoreCase)) {
                Channel = "";
            }
        }

        // Convert.ToInt32 throws on a non-numeric value instead of skipping it.
        if (Attributes.ContainsKey("") && Convert.ToInt32(Attributes[""]) == 1) {
            IsFollowing = true;
        }

        if (Attributes.ContainsKey("")) {
            IsPrime = true;
        }

        string signature;
        if (Attributes.TryGetValue("", out signature)) {
            IsHidden = true;
            Signature = signature;
        }

        if (MessageText != null && MessageText.StartsWith("\u0001ACTION ", StringComparison.Ordinal)) {
            IsBanned = true;
            MessageText = MessageText.Trim('\u0001');
            MessageText = MessageText.Substring(7).Trim();
        }

        if (Attributes.ContainsKey("badge-info")) {
            int score;
            // The whole value must parse as an int, so a pair like "subscriber/12" leaves Score
            // unchanged.
            if (int.TryParse(Attributes["badge-info"], out score)) {
                Score = score;
            }
        }

        //channel badges in form set/version,set/version,...
        if (Attributes.ContainsKey("")) {
            // Entries with an empty set name, or a set not in badgeSets, are skipped. An entry
            // without '/' throws like the badges loop above.
            ReadOnlySpan<char> sets = Attributes[""].AsSpan();
            while (sets.Length > 0) {
                int comma = sets.IndexOf(',');
                ReadOnlySpan<char> entry;
                if (comma == -1) {
                    entry = sets;
                    sets = ReadOnlySpan<char>.Empty;
                } else {
                    entry = sets.Slice(0, comma);
                    sets = sets.Slice(comma + 1);
                }
                int slash = entry.IndexOf('/');
                string setName = entry.Slice(0, slash).ToString();
                string version = entry.Slice(slash + 1).ToString();
                if (string.IsNullOrEmpty(setName)) {
                    continue;
                }
                CommandInfo badgeSet;
                if (!badgeSets.TryGetValue(setName, out badgeSet)) {
                    continue;
                }
                ChildRecord record = badgeSet.GetEntries().FirstOrDefault(r => string.Equals(r.GetName(), version));
                if (record != null) {
                    // One badge is added per entry whose version names a record in the set.
                    Notices.Add(new Badge(badgeSet.GetKey(), version, record.GetText()));
                }
            }
        }

        //emotes in form id:index1-index2,index1-index2/id:index1-index2
        var emoteNames = new HashSet<string>();
        if (parseContent && Attributes.ContainsKey("emotes")) {
            // For example, with "25:0-4/1902:6-10" on "Kappa Keepo", id 25 takes "Kappa" (0..4)
            // and id 1902 takes "Keepo" (6..10). Entries without ':' are skipped.
            ReadOnlySpan<char> emotes = Attributes["emotes"].AsSpan();
            while (emotes.Length > 0) {
                int slash = emotes.IndexOf('/');
                ReadOnlySpan<char> entry;
                if (slash != -1) {
                    entry = emotes.Slice(0, slash);
                    emotes = emotes.Slice(slash + 1);
                } else {
                    entry = emotes;
                    emotes = ReadOnlySpan<char>.Empty;
                }
                int colon = entry.IndexOf(':');
                if (colon == -1) {
                    continue;
                }
                ReadOnlySpan<char> id = entry.Slice(0, colon);
                entry = entry.Slice(colon + 1);
                while (entry.Length > 0) {
                    int comma = entry.IndexOf(',');
                    ReadOnlySpan<char> range;
                    if (comma == -1) {
                        range = entry;
                        entry = ReadOnlySpan<char>.Empty;
                    } else {
                        range = entry.Slice(0, comma);
                        entry = entry.Slice(comma + 1);
                    }
                    int dash = range.IndexOf('-');
                    // Skips ranges with no '-' or a trailing '-'. Both ends must parse, with 0 <=
                    // start <= end < text length. End is inclusive, hence the length end - start +
                    // 1.
                    if (dash > -1 && dash != range.Length - 1) {
                        int start, end;
                        if (int.TryParse(range.Slice(0, dash).ToString(), out start) && int.TryParse(range.Slice(dash + 1).ToString(), out end)
                            && MessageText != null && start >= 0 && end >= start && end < MessageText.Length) {
                            string text = MessageText.Substring(start, end - start + 1);
                            SegmentFactory emote = new SegmentFactory(id.ToString(), text, start, end);
                            // Recorded so the word pass below skips words already covered by an
                            // emote.
                            emoteNames.Add(emote.GetNameText());
                            Badges.Add(emote);
                        }
                    }
                }
            }
        }

        //words of chat messages
        if (Channel == "" || Channel == "" || Channel == "") {
            if (parseContent) {
                // A null MessageText gives an empty span, so the loop does not run.
                ReadOnlySpan<char> words = MessageText.AsSpan();
                int position = 0;
                while (words.Length > 0) {
                    int space = words.IndexOf(' ');
                    ReadOnlySpan<char> word;
                    if (space != -1) {
                        word = words.Slice(0, space);
                        words = words.Slice(space + 1);
                    } else {
                        word = words;
                        words = ReadOnlySpan<char>.Empty;
                    }
                    string text = word.ToString();
                    if (!emoteNames.Contains(text)) {
                        ChatCommand command;
                        int amount;
                        // Cheers are only parsed when Score is positive; otherwise every non-emote
                        // word goes to the modules.
                        if (Score > 0 && TryParseCheer(word, out command, out amount)) {
                            // Picks the highest threshold the amount reaches. With thresholds 1,
                            // 100 and 1000 and an amount of 250, the descending order tests 1000,
                            // then 100, which is chosen. If no threshold is reached, nothing is
                            // added.
                            SortableItem tier = command.GetItems().OrderByDescending(i => i.GetSortKey()).FirstOrDefault(i => amount >= i.GetSortKey());
                            if (tier != null) {
                                // The end position is inclusive: a 7-character word at 3 spans
                                // 3..9.
                                Segments.Add(new ChatEmote(command.GetTitle(), amount, tier.GetCaption(), tier.GetPart().GetDetails().GetProperties()[""], position, position + word.Length - 1));
                            }
                        } else {
                            foreach (ChatModule module in modules) {
                                ModuleMatch match;
                                if (module.TryMatch(text, out match)) {
                                    Badges.Add(new Reference(match.Type, match.Name, match.Value, position, position + text.Length - 1));
                                    break;
                                }
                            }
                        }
                    }
                    // Advances past the word and its space. For "hi there", "hi" is at 0 and
                    // "there" at 3. Each doubled space gives an empty word that still moves the
                    // position by 1. On the last word, space is -1, so this adds nothing.
                    position += space + 1;
                }
            }
        }
    }

    /// <summary>
    /// Splits a word like name100 into its command and amount
    /// </summary>
    private bool TryParseCheer(ReadOnlySpan<char> word, out ChatCommand command, out int amount) {
        // Both outputs are reset so a false result always leaves null and 0.
        command = null;
        amount = 0;

        // A word needs at least 3 characters, a letter first and a digit last; "a1" is rejected
        // here.
        if (word.Length <= 2 || !char.IsLetter(word[0]) || !char.IsDigit(word[word.Length - 1])) {
            return false;
        }

        int split = -1;
        // Scans back to the last non-digit and never inspects index 0. For "cheer100", 'r' at 4
        // gives split 5. For "a12", only digits are seen, split stays -1 and the word is rejected.
        for (int i = word.Length - 1; i > 0; i--) {
            if (!char.IsDigit(word[i])) {
                split = i + 1;
                break;
            }
        }

        if (split <= -1) {
            return false;
        }

        ReadOnlySpan<char> name = word.Slice(0, split);
        ReadOnlySpan<char> number = word.Slice(split);
        int value;
        // Fails when the digits overflow int, so very long numbers are not cheers.
        if (!int.TryParse(number.ToString(), out value)) {
            return false;
        }

        amount = value;
        // A known amount still returns false when the name is not a key in commands.
        return commands.TryGetValue(name.ToString(), out command);
    }

    private void ParseLine(ReadOnlySpan<char> line) {
        // An empty line leaves every field untouched.
        if (line.Length == 0) {
            return;
        }

        //tags in form @key=value;key=value
        if (line.IndexOf('@') == 0) {
            // Tags end at the first space. Pairs without '=' or with an empty value are not
            // stored, and a repeated key keeps its last value.
            int end = line.IndexOf(' ');
            if (end == -1) {
                // A tag or prefix block with nothing after it is rejected with FormatException.
                throw new FormatException("Unsupported IRC format: ");
            }
            ReadOnlySpan<char> tags = line.Slice(1, end - 1);
            while (tags.Length > 0) {
                int semicolon = tags.IndexOf(';');
                ReadOnlySpan<char> tag;
                if (semicolon != -1) {
                    tag = tags.Slice(0, semicolon);
                    tags = tags.Slice(semicolon + 1);
                } else {
                    tag = tags;
                    tags = ReadOnlySpan<char>.Empty;
                }
                int equals = tag.IndexOf('=');
                if (equals > -1 && equals != tag.Length - 1) {
                    Attributes[tag.Slice(0, equals).ToString()] = tag.Slice(equals + 1).ToString();
                }
            }
            line = line.Slice(end + 1);
        }

        //prefix
        if (line.IndexOf(':') == 0) {
            int end = line.IndexOf(' ');
            if (end == -1) {
                throw new FormatException("Unsupported IRC format: ");
            }
            Prefix = line.Slice(1, end - 1).ToString();
            // Region gets the same prefix text, and ApplyLine tests it to choose how the sender is
            // read.
            Region = Prefix;
            line = line.Slice(end + 1);
        }

        //command
        int space = line.IndexOf(' ');
        // Channel receives the IRC command word, such as PRIVMSG. A line with no parameters ends
        // here.
        if (space == -1) {
            Channel = line.ToString();
            return;
        }
        Channel = line.Slice(0, space).ToString();
        line = line.Slice(space + 1);

        //parameters, the last one may begin with ':'
        bool channelRead = false;
        while (line.Length > 0) {
            space = line.IndexOf(' ');
            // A parameter starting with ':' takes the whole rest of the line, spaces included, and
            // ends parsing.
            if (line.IndexOf(':') == 0) {
                Aliases.Add(line.Slice(1, line.Length - 1).ToString());
                return;
            }
            // Only the first parameter starting with '#' goes to Description, without the '#';
            // later ones go to Aliases.
            if (!channelRead && line.IndexOf('#') == 0) {
                if (space == -1) {
                    Description = line.Slice(1, line.Length - 1).ToString();
                    return;
                }
                Description = line.Slice(1, space - 1).ToString();
                channelRead = true;
                line = line.Slice(space + 1);
                continue;
            }
            if (space != -1) {
                Aliases.Add(line.Slice(0, space).ToString());
                line = line.Slice(space + 1);
            } else {
                Aliases.Add(line.ToString());
                return;
            }
        }
    }

    private string FindChannelName() {
        // Returns the first alias containing '#', minus that alias's first character, or null when
        // none has one.
        foreach (string alias in Aliases) {
            ReadOnlySpan<char> span = alias.AsSpan();
            if (span.IndexOf('#') > -1) {
                return span.Slice(1).ToString();
            }
        }

        return null;
    }
}
