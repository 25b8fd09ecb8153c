/*
 * Turns chat text into an EmoteItem by splitting it into Unicode code points. TryGetSet checks the
 * text against a pattern. GetCodePoints then drops the variation selector when no zero-width
 * joiner is present. ToCodePoints decodes UTF-16 surrogate pairs and joins the resulting values
 * into the image address. SetContext and LoadEmoteSetsAsync do no work.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

/// <summary>
/// Turns emoji in chat text into image items.
/// </summary>
public class EmoteResolver : IEmoteResolver
{
    private string _zeroWidthJoiner = "\u200D";
    private string _variationSelector = "\uFE0F";
    private Regex _emojiPattern = new Regex("", RegexOptions.Compiled);

    public string GetLabel()
    {
        return "";
    }

    #region Destructor

    ~EmoteResolver()
    {
    }
    #endregion

    public void SetContext(string nonce, string data)
    {
    }

    public Task LoadEmoteSetsAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds an emoji item for the given text.
    /// </summary>
    public bool TryGetSet(string json, out EmoteItem message)
    {
        // The out value stays null whenever false is returned.
        message = null;

        if (!_emojiPattern.IsMatch(json))
            return false;

        string codePoints = GetCodePoints(json);

        // Text that yields no code points, such as empty text, returns false.
        if (string.IsNullOrEmpty(codePoints))
            return false;

        EmoteItem item = new EmoteItem();
        item.Name = json;
        item.ImageUrl = "" + codePoints + "";
        item.ItemType = "";

        message = item;

        return true;
    }

    /// <summary>
    /// Drops the variation selector unless the text joins several emoji.
    /// </summary>
    private string GetCodePoints(string text)
    {
        // For example, unjoined text 0x2764 0xFE0F reduces to 0x2764, while a joined sequence
        // keeps every selector.
        return ToCodePoints(text.IndexOf(_zeroWidthJoiner) < 0 ? text.Replace(_variationSelector, "") : text, null);
    }

    private string ToCodePoints(string text, string separator = null)
    {
        List<string> codePoints = new List<string>();
        int current = 0;
        // Holds a high surrogate (0xD800–0xDBFF) until its low half is read; a high surrogate at
        // the end of the text adds nothing.
        int pending = 0;
        int index = 0;
        char[] chars = text.ToCharArray();

        while (index < chars.Length)
        {
            current = chars[index++];

            if (pending > 0)
            {
                // For example, U+1F600 arrives as 0xD83D, 0xDE00, which gives 0x10000 + (0x3D <<
                // 10) + 0x200 = 0x1F600.
                int codePoint = 0x10000 + (pending - 0xD800 << 10) + (current - 0xDC00);
                codePoints.Add(codePoint.ToString(""));
                pending = 0;
            }
            else if (0xD800 <= current && current <= 0xDBFF)
            {
                pending = current;
            }
            else
            {
                codePoints.Add(current.ToString(""));
            }
        }

        string joiner = string.IsNullOrEmpty(separator) ? "" : separator;

        return string.Join(joiner, codePoints);
    }
}
