/*
 * Turns a text token into a MediaItem whose image URL embeds the token's Unicode code points.
 * TryParse tests the token against a regex, GetCodePoints optionally strips variation selectors,
 * and ToCodePoints merges UTF-16 surrogate pairs into single code points before joining them.
 * ProcessMessage and RunAsync do no work.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

/// <summary>Parses text tokens into media items.</summary>
public class MessageParser : IMessageParser
{
    public string GetTokenPrefix()
    {
        return "";
    }

    private string _zeroWidthJoiner = "\u200D";
    private string _variationSelector = "\uFE0F";
    private Regex _pattern = new Regex("", RegexOptions.Compiled);

    public MessageParser()
    {
    }

    ~MessageParser()
    {
    }

    public void ProcessMessage(string message, string sender)
    {
    }

    public Task RunAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns false with item left null when the regex fails or no code points result; otherwise
    /// Name keeps the original text.
    /// </summary>
    public bool TryParse(string text, out MediaItem item)
    {
        item = null;
        if (!_pattern.IsMatch(text))
        {
            return false;
        }

        string codePoints = GetCodePoints(text);
        if (string.IsNullOrEmpty(codePoints))
        {
            return false;
        }

        MediaItem result = new MediaItem();
        result.Name = text;
        result.ImageUrl = "" + codePoints + "";
        result.Type = "";
        item = result;
        return true;
    }

    private string GetCodePoints(string text)
    {
        // Variation selectors are removed only when no zero-width joiner is present, so joined
        // sequences keep theirs.
        return ToCodePoints(text.IndexOf(_zeroWidthJoiner, StringComparison.Ordinal) < 0 ? text.Replace(_variationSelector, "") : text, null);
    }

    private string ToCodePoints(string text, string separator = null)
    {
        List<string> codePoints = new List<string>();
        int current = 0;
        int pending = 0;
        char[] chars = text.ToCharArray();
        int index = 0;
        while (index < chars.Length)
        {
            current = chars[index++];
            // A high surrogate is pending, so this char is its low half; 0xD83D then 0xDE00 gives
            // 0x10000 + (0x3D << 10) + 0x200 = 0x1F600.
            if (pending > 0)
            {
                int combined = 0x10000 + (pending - 0xD800 << 10) + (current - 0xDC00);
                codePoints.Add(combined.ToString(""));
                pending = 0;
            }
            else if (0xD800 <= current && current <= 0xDBFF)
            {
                // The high surrogate is held until the next char; nothing is added yet.
                pending = current;
            }
            else
            {
                codePoints.Add(current.ToString(""));
            }
        }

        return string.Join(string.IsNullOrEmpty(separator) ? "" : separator, codePoints);
    }
}
