/// <summary>A Helix game record (games?name=), read by BuildQueryAsync.</summary>
public class Entry : Twitch.Common.Models.GameInfo
{
}
