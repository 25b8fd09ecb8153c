/// <summary>A cheer word (prefix and bits) found in a chat message, with its tier color, image and range.</summary>
public class CheerEmote : Emote
{
    public CheerEmote(string prefix, int bits, string color, string imageUrl, int startIndex, int endIndex)
    {
        Prefix = prefix;
        Bits = bits;
        Color = color;
        ImageUrl = imageUrl;
        StartIndex = startIndex;
        EndIndex = endIndex;
    }

    public string Prefix { get; }

    public int Bits { get; }

    public string Color { get; }

    public string ImageUrl { get; }


}
