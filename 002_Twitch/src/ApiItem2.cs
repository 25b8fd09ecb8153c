/// <summary>A Helix follow record (users/follows, read by TwitchApiClient.15.2's GetFollowers); also the reply to a device-flow authorisation request (Twitch.ClientApi.2.6).</summary>
public class ApiItem2 : Twitch.Common.Models.TwitchUser
{
}
