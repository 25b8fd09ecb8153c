namespace Twitch.Common.Models.Api
{
    /// <summary>How a poll ends (a parameter of TwitchApiClient.PredictionsAndClips's CreatePollAsync).</summary>
    public enum PollEndType
    {
        Terminated,
        Archived,
    }
}
