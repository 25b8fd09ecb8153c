/*
 * Turns chat text into an image descriptor. TryResolveChannel first checks the text against a
 * tagged chat-line pattern. ToImageCode then normalizes the text, and ToCodePoints turns it into
 * uppercase hex Unicode code points that become part of the ImageInfo.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public class ChatSession : IChatClient
{
    private readonly string _zeroWidthJoiner = "\u200D";
    private readonly string _variationSelector = "\uFE0F";
    /// <summary>
    /// Needs a leading "@", a display-name tag, a sender prefix, an uppercase command word and a
    /// trailing ":"-prefixed message.
    /// </summary>
    private readonly Regex _messageRegex = new Regex(@"^@.+;display-name=(.*?);.*\s:(.*?)!.*?@.*?\s([A-Z]+)\s.*?\s:(.*)$", RegexOptions.Compiled);

    ~ChatSession()
    {
    }

    public string GetLabel()
    {
        return "";
    }

    public void Notify(string name, string value)
    {
    }

    public Task ConnectAsync()
    {
        return Task.CompletedTask;
    }

    public bool TryResolveChannel(string text, out ImageInfo image)
    {
        image = null;
        if (!_messageRegex.IsMatch(text))
            return false;

        // Unmatched text returns false with image left null.
        var code = ToImageCode(text);
        if (string.IsNullOrEmpty(code))
            return false;

        image = new ImageInfo
        {
            Name = text,
            ImageUrl = "" + code + "",
            Kind = ""
        };
        return true;
    }

    private string ToImageCode(string text)
    {
        // Without a U+200D joiner, every U+FE0F is stripped first; joined sequences keep it.
        return ToCodePoints(text.IndexOf(_zeroWidthJoiner) < 0 ? text.Replace(_variationSelector, "") : text, null);
    }

    private string ToCodePoints(string text, string separator = null)
    {
        var utf16 = new List<string>();
        int num = 0;
        foreach (char utf1 in text.ToCharArray())
        {
            if (num > 0)
            {
                // Combines a surrogate pair, e.g. D83D,DE00: 65536 + (61 << 10) + 512 = 128512 =
                // 1F600.
                int utf32 = 65536 + (num - 55296 << 10) + (utf1 - 56320);
                utf16.Add(utf32.ToString("X"));
                num = 0;
            }
            else if (utf1 >= 55296 && utf1 <= 56319)
                num = utf1;
            else
                utf16.Add(((int) utf1).ToString("X"));
        }

        var message = !string.IsNullOrEmpty(separator) ? separator : "";
        // With no separator the codes run together, e.g. "1F600" and "263A" give "1F600263A".
        return string.Join(message, utf16);
    }
}
