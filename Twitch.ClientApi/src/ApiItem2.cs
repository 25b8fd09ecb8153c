/// <summary>A Helix follow record (users/follows, read by TwitchApiClient.Emotes's GetFollowers); also the reply to a device-flow authorisation request (TwitchApiClient.GamesAndAuth).</summary>
public class ApiItem2 : Twitch.Common.Models.TwitchUser
{
}
