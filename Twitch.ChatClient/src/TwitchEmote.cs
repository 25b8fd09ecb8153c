/// <summary>A Twitch emote found in a chat message by the emotes tag, with its character range.</summary>
public class TwitchEmote : Emote
{
    public TwitchEmote(string id, string name, int startIndex, int endIndex)
    {
        Id = id;
        Code = name;
        Name = name;
        StartIndex = startIndex;
        EndIndex = endIndex;
    }



}
