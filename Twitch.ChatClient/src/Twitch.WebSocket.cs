/*
 * Recognizes emoji text for IRCClient: TryParseEmotes checks the text against a compiled regex,
 * converts it to a code-point string and embeds that string in a new MediaAsset's image URL.
 * GetEmojiCode decides whether _variationSelector is stripped, and ToCodePoints merges UTF-16
 * surrogate pairs into single code points.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WebSocketSharp;

public class EmoteClient2 : IRCClient
{
    private string _zeroWidthJoiner = Encoding.Unicode.GetString(new byte[] { 13, 32 });
    private string _variationSelector = Encoding.Unicode.GetString(new byte[] { 15, 254 });
    private Regex _regexFormat = new Regex(Module.q<string>(1182311964), System.Text.RegularExpressions.RegexOptions.Compiled);

    public EmoteClient2()
    {
    }

    ~EmoteClient2()
    {
    }

    public string GetDisplayName()
    {
        return Module.s<string>(317462861);
    }

    public void JoinChannel(string channel, string name)
    {
    }

    public Task QuitAsync()
    {
        return Task.CompletedTask;
    }

    public bool TryParseEmotes(string text, out MediaAsset asset)
    {
        string code;
        MediaAsset emote;

        // Cleared first so each false return leaves asset null.
        asset = null;

        if (!_regexFormat.IsMatch(text))
            return false;

        code = GetEmojiCode(text);

        if (string.IsNullOrEmpty(code))
            return false;

        emote = new MediaAsset();
        emote.Name = text;
        emote.ImageUrl = Module.s<string>(1250924500) + code + Module.r<string>(1192103679);
        emote.Message = Module.p<string>(-1239200);

        asset = emote;

        return true;
    }

    private string GetEmojiCode(string text)
    {
        // Without a joiner, variation-selector units are removed so they add no code point; with a
        // joiner, the text is converted whole.
        return ToCodePoints(text.IndexOf(_zeroWidthJoiner) < 0 ? text.Replace(_variationSelector, "") : text, null);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string ToCodePoints(string text, string separator = null)
    {
        List<string> sb = new List<string>();

        int c = 0;
        int highSurrogate = 0;

        var loaded = text.ToCharArray();

        for (int i = 0; i < loaded.Length;)
        {
            // Each char completes a pending high surrogate, is emitted alone if outside
            // 0xD800–0xDBFF, or is held; a high surrogate ending the text adds nothing.
            c = loaded[i++];
            if (highSurrogate > 0)
            {
                // Subtraction binds tighter than the shift. Example: 0xD83D then 0xDE00 gives
                // 65536 + (61 << 10) + 512 = 128512.
                int codePoint = 65536 + (highSurrogate - 55296 << 10) + (c - 56320);
                sb.Add(codePoint.ToString(Module.r<string>(-2015704775)));
                highSurrogate = 0;
            }
            else if (55296 > c || c > 56319)
            {
                sb.Add(c.ToString(Module.r<string>(-2015704775)));
            }
            else
            {
                highSurrogate = c;
            }
        }

        // GetEmojiCode passes null, so its codes are always joined with the Module.q string.
        return string.Join(string.IsNullOrEmpty(separator) ? Module.q<string>(2042203734) : separator, sb);
    }
}
