/*
 * Parses one raw text line into the fields of a ViewerRecord. ApplyPatch stores the whole line as
 * DisplayName, then ParseRecords reads it in two passes. The first pass uses MessagePattern and
 * only its first match. The second uses TagPattern and copies every tag match into Attributes as
 * key/value pairs. Later steps then derive Login, names, flags and Score from those groups and
 * attributes, so the order of steps decides which value wins.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Serilog;
using Twitch.ClientApi;

public class ConfigFileLoader : ViewerRecord {
    /// <summary>
    /// DisplayName is set before parsing, so it holds the raw line even when ParseRecords returns
    /// early.
    /// </summary>
    public override void ApplyPatch(string message) { DisplayName = message; ParseRecords(message); }

        /// <summary>
        /// Compiled once per process and shared by all instances; Multiline lets ^ and $ match at
        /// each line break.
        /// </summary>
        private static readonly Regex MessagePattern =
            new Regex(Module.r<string>(1984117521), 
                      RegexOptions.Multiline | RegexOptions.Compiled);
        private static readonly Regex TagPattern =
            new Regex(Module.p<string>(1743271920), 
                      RegexOptions.Multiline | RegexOptions.Compiled);
        

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ParseRecords(string message)
        {
            // An empty line leaves every field untouched; a null line throws here.
            if (message.Length == 0) return;

            var matches = MessagePattern.Matches(message);
            if (matches.Count == 0) return;

            // Without this group the line is dropped before any attributes are read.
            if (!matches[0].Groups[Module.q<string>(-352837141)].Success) return;
            Login = matches[0].Groups[Module.p<string>(1646816423)].Value;

            var tags = TagPattern.Matches(message);

            // Tags are scanned over the whole message, separately from the first MessagePattern
            // match.
            foreach (Match tag in tags) {
                Attributes.Add(tag.Groups[Module.o<string>(-1373514841)].Value, tag.Groups[Module.s<string>(-891002317)].Value);
            }

            if (matches[0].Groups[Module.s<string>(850623946)].Success) {
                MessageText = matches[0].Groups[Module.p<string>(-363314682)].Value;
            }

            if (matches[0].Groups[Module.q<string>(-994828001)].Success) {
                Bio = matches[0].Groups[Module.o<string>(-838384497)].Value;
            }

            if (matches[0].Groups[Module.q<string>(837187126)].Success) {
                // Trim removes '#' only from both ends, so "#abc#" becomes "abc" but "a#b" stays
                // as it is.
                Timezone = matches[0].Groups[Module.q<string>(837187126)].Value.Trim(new char[] { '#' });
            }

            if (!string.IsNullOrEmpty(Bio) && string.Equals(Module.o<string>(-387516676), Bio, StringComparison.OrdinalIgnoreCase)) {
                Login = Module.p<string>(-1822492787);
            }

            if (!string.IsNullOrEmpty(Bio) && Bio.Contains(Module.s<string>(1418384164))) {
                // The part between the first '!' and the next '@' becomes the lowercased UserName;
                // for "Ab!Cd@x" that gives "cd", and the part before '!' ("Ab") becomes Nickname.
                UserName = Bio.Split(new char[] { '!' })[1].Split(new char[] { '@' })[0].ToLower();
                Nickname = Bio.Split(new char[] { '!' })[0];
            }

            // A Bio-derived UserName takes precedence; the attribute only fills a UserName that is
            // still empty.
            if (Attributes.ContainsKey(Module.r<string>(660957589)) && string.IsNullOrEmpty(UserName)) {
                UserName = Attributes[Module.r<string>(660957589)];
            }

            if (Attributes.ContainsKey(Module.r<string>(-388122204))) {
                Locale = Attributes[Module.p<string>(766371300)];
            }

            if (Attributes.ContainsKey(Module.q<string>(1473651077))) {
                // This runs after the Bio step, so an attribute value replaces the Nickname taken
                // from Bio.
                Nickname = Attributes[Module.q<string>(1473651077)];
            }

            if (Attributes.ContainsKey(Module.o<string>(-13096047))) {
                IsModerator = Attributes[Module.p<string>(-1945955339)].Contains(Module.p<string>(389809306));
                IsVip = Attributes[Module.s<string>(2011528095)].Contains(Module.p<string>(-343251866));
                // HasPrivileges is true whenever IsModerator is, whatever the second attribute
                // holds.
                HasPrivileges = IsModerator | Attributes[Module.r<string>(1791469455)].Contains(Module.o<string>(163244330));
                IsSubscriber = Attributes[Module.s<string>(2011528095)].Contains(Module.q<string>(-413633140));
            }

            if (Attributes.ContainsKey(Module.r<string>(-1505171108))) {
                // Runs after the block above, so a false IsSubscriber set there becomes true when
                // this key exists.
                IsSubscriber = true;
            }

            if (Attributes.ContainsKey(Module.r<string>(83013391))) {
                IsMuted = Attributes[Module.q<string>(-1293281087)].Contains(Module.p<string>(837362570));
                if (string.Equals(Attributes[Module.s<string>(-435497953)], Module.q<string>(-1620238134), StringComparison.OrdinalIgnoreCase)) {
                    Login = Module.s<string>(838202129);
                } else if (string.Equals(Attributes[Module.r<string>(83013391)], Module.o<string>(1064979972), StringComparison.OrdinalIgnoreCase)) {
                    Login = Module.p<string>(-1951356750);
                }
            }

            if (Attributes.ContainsKey(Module.o<string>(-1724489477))) {
                IsHidden = true;
            }

            if (Attributes.ContainsKey(Module.q<string>(-1011408728))) {
                // This is the last assignment to Login, so it overrides every earlier one.
                // Convert.ToInt32 throws on non-numeric text.
                Login = Module.q<string>(792971854);
                Score = Convert.ToInt32(Attributes[Module.s<string>(-541812938)]);
            }

            if (MessageText != null && MessageText.StartsWith(Module.s<string>(-1586140601))) {
                IsAction = true;
                MessageText = MessageText.Trim(new char[] { (char)1 });
                // After both ends lose their char 1, the first seven characters are dropped and
                // whitespace is trimmed, so "1234567 hi" becomes "hi". Text shorter than seven
                // characters throws.
                MessageText = MessageText.Substring(7).Trim();
            }
        }
    }
