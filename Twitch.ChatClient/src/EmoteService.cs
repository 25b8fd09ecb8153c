using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using WebSocketSharp;

/// <summary>
/// Looks up emoji cards for chat messages
/// </summary>
public class EmoteService : IEmoteService
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public System.String GetBaseUrl() {
        return Module.ResolveOffset<string>(1945001405);
    }

    private string _zeroWidthJoiner = Encoding.Unicode.GetString(new byte[] {
        13,
        32});

    private string _variationSelector = Encoding.Unicode.GetString(new byte[] {
        15,
        254});

    private Regex _emoteOnlyRegexIs = new Regex(Module.Resolve<string>(-317879951), RegexOptions
        .Compiled);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public EmoteService() {
    }

    /// <summary>
    /// Finalizer
    /// </summary>
    ~EmoteService() {
    }

    public void SetChannel(System.String channelId, System.String channelName) {
    }

    public async System.Threading.Tasks.Task LoadEmotesAsync() {
    }

    /// <summary>
    /// Builds an emoji card for a message that consists of emoji only
    /// </summary>
    /// <param name="message">The chat message</param>
    /// <param name="parsedMessage">The card for the emoji, or null</param>
    /// <returns>True if a card was built</returns>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool TryGetEmote(System.String message, out CardInfo parsedMessage) {
        parsedMessage = null;

        // Regex.IsMatch throws on a null message, so callers must pass a string; anything that
        // fails the pattern is rejected before any conversion work.
        if (!this._emoteOnlyRegexIs.IsMatch(message)) {
            return false;
        }

        var codePoints = SanitiseMessage(message);
        // An empty result means there were no code points to put in the link, so no card is built.
        if (string.IsNullOrEmpty(codePoints)) {
            return false;
        }

        var emoji = new CardInfo();
        emoji.Name = message;
        // The code point list sits between a fixed prefix and suffix, so the separator chosen in
        // StringFromCodePoints shapes the final link.
        emoji.ImageUrl = Module.Resolve<string>(1567705595) + codePoints + Module.ResolveShifted<string>(1389492695);
        emoji.Type = Module.ResolveOffset<string>(1945001405);
        parsedMessage = emoji;
        return true;
    }

    /// <summary>
    /// Drops the emoji variation selector unless the message contains a zero width joiner
    /// and converts the message into its code points.
    /// </summary>
    /// <param name="message">The chat message</param>
    /// <returns>The code points of the message</returns>
    private System.String SanitiseMessage(System.String message) {
        // Joined sequences keep their variation selectors; all other messages drop them before
        // conversion.
        return this.StringFromCodePoints((message.IndexOf(this._zeroWidthJoiner, StringComparison.Ordinal) < 0) ? message.Replace(this._variationSelector, "")
            : message, null);
    }

    /// <summary>
    /// Returns the code points of a string, joined by a separator.
    /// Surrogate pairs are combined into a single code point.
    /// </summary>
    /// <param name="text">The text to convert</param>
    /// <param name="separator">The separator between the code points, a default is used if empty</param>
    /// <returns></returns>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private System.String StringFromCodePoints(System.String text, System.String separator = null) {
        var highSurrogate = 0;
        var index = 0;
        var chars = text.ToCharArray();
        var parts = new List<System.String>();
        var current = 0;

        // Each pass reads one UTF-16 unit, and a pair is emitted only when its second half
        // arrives.
        while (index < chars.Length) {
            current = chars[index++];
            if (highSurrogate > 0) {
                // For example, 55357 and 56832 give 65536 + (61 << 10) + 512 = 128512. The second
                // unit is taken as a low surrogate without being checked.
                parts.Add(((65536 + ((highSurrogate - 55296) << 10)) + (current - 56320))
                    .ToString(Module.ResolveKeyed<string>(-2063973739)));
                highSurrogate = 0;
            }
            else if (55296 <= current && current <= 56319) {
                // Held until the next unit arrives. A high surrogate at the very end of the text
                // adds nothing to the result.
                highSurrogate = current;
            }
            else {
                // Units outside the high surrogate range, including a low surrogate with no high
                // half before it, are emitted on their own.
                parts.Add(current.ToString(Module.ResolveKeyed<string>(-2063973739)));
            }
        }

        // A null or empty separator falls back to the default.
        return String.Join(string.IsNullOrEmpty(separator) ? Module.ResolveKeyed<string>(-1252272449) : separator, parts);
    }
}
