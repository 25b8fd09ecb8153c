/// <summary>A third-party (BTTV, FFZ, 7TV) emote found in a chat message, with its character range.</summary>
public class ThirdPartyEmote : Emote
{
    public ThirdPartyEmote(string type, string name, string imageUrl, int startIndex, int endIndex)
    {
        ImageType = type;
        Code = name;
        Type = type;
        Name = name;
        ImageUrl = imageUrl;
        StartIndex = startIndex;
        EndIndex = endIndex;
    }



    public string ImageUrl { get; }


}
