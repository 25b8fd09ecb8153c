namespace Twitch.Common.Models.Api
{
    /// <summary>A team of a user (TwitchApiClient.4.5's GetTeamsAsync); no field of it is read.</summary>
    public class TeamInfo
    {
    }
}
