namespace Twitch.Common.Models.Api
{
    /// <summary>How a poll ends (a parameter of TwitchApiClient.4.5's CreatePollAsync).</summary>
    public enum PollEndType
    {
        Terminated,
        Archived,
    }
}
