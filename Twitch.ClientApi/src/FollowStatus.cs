/// <summary>Whether a user follows the client's own user (TwitchApiClient.Follows names it ChannelEntry, a name the built subscription record holds).</summary>
public enum FollowStatus
{
    NotFound,
    Follows,
}
