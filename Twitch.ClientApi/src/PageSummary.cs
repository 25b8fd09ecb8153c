/// <summary>A record of the Helix users reply (users?login=), read by GetChannelIdAsync.</summary>
public class PageSummary : Twitch.Common.Models.TwitchUser
{
}
