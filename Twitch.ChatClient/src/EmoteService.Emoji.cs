/// <summary>
/// Turns emoji text into a MediaItem that points at an image URL built from the emoji's code
/// points. TryParse tests the text against emojiRegex, gets a code string from GetEmoteCode, which
/// calls ToCodePoint, and then fills the item's name, URL and type. The type uses the same value
/// that GetDefaultName returns. The only state is three fields set at construction and read on
/// every call.
/// </summary>
public class EmoteService : IMessageParser
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Runtime.CompilerServices.SpecialName]
    public string GetDefaultName()
    {
        return Module.q<string>(1001707399);
    }
	
    private string zeroWidthJoiner =   System.Text.Encoding.Unicode.GetString(new byte[] {0x0D, 0x20} );
    private string variationSelector =   System.Text.Encoding.Unicode.GetString(new byte[] {0x0F, 0xFE} );
    private System.Text.RegularExpressions.Regex emojiRegex = new System.Text.RegularExpressions.Regex(Module.o<string>(-1307482656), System.Text.RegularExpressions.RegexOptions.Compiled);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public EmoteService()
    {
    }

    ~EmoteService()
    {
    }

    public void ProcessMessage(string channelId, string channelName)
    {
    }

    public async System.Threading.Tasks.Task RunAsync()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool TryParse(string text, out MediaItem emote)
    {
        emote = null;
        if (emojiRegex.IsMatch(text))
        {
            string code = GetEmoteCode(text);

			// If conversion yields an empty code, no item is made and emote stays null.
			if(string.IsNullOrEmpty(code))
			{
				return false;
			}

            MediaItem card = new MediaItem();
            card.Name = text;
            // The URL is a fixed prefix, then the joined code points, then a fixed suffix.
            card.ImageUrl = Module.q<string>(431293734) + code + Module.s<string>(404984916);
            card.Type = Module.q<string>(1001707399);
            emote = card;
			
            return true;
        }

        return false;
    }

    private string GetEmoteCode(string text)
    {
        // Text without zeroWidthJoiner has every variationSelector removed first; text that
        // contains it is converted unchanged.
        return ToCodePoint(text.IndexOf(zeroWidthJoiner, System.StringComparison.Ordinal) < 0 ? text.Replace(variationSelector, "") : text);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private string ToCodePoint(string text, string separator = null)
    {
		int current;
		int pending = 0;
		int index;
		char[] chars;
		System.Collections.Generic.List<string> codePoints = new System.Collections.Generic.List<string>();
		for (index = 0, chars = text.ToCharArray(); index < chars.Length; )
		{
			current = chars[index++];
			// A non-zero pending holds the high surrogate read on the previous step.
			if (pending > 0)
			{
				// Joins a surrogate pair into one code point; subtraction binds before the shift.
				// Example: pending 55357 and current 56832 give (61 << 10) + 512 + 65536 = 128512.
				current = ((pending - 55296 << 10) + (current - 56320)) + 65536;
				codePoints.Add(current.ToString(Module.q<string>(-1138525476)));
				pending = 0;
			}
			else if (55296 <= current && current <= 56319)
			{
				// A high surrogate (55296 to 56319) is held for the next char. If it is the last
				// char, it is never added to the list.
				pending = current;
			}
			else
			{
				codePoints.Add(current.ToString(Module.p<string>(-133059700)));
			}
		}
		
        // With no separator, a default joiner is used between the code points.
        return string.Join(string.IsNullOrEmpty(separator) ? Module.o<string>(-64017914) : separator, codePoints);
    }
}
