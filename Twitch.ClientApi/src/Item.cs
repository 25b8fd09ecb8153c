/// <summary>A Helix user record (users?), read by ComposeQueryAsync.</summary>
public class Item : Twitch.Common.Models.TwitchUser
{
}
