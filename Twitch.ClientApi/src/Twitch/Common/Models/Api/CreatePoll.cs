using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>The body of a poll create or change (TwitchApiClient.PredictionsAndClips's SetModifyPoll).</summary>
    public class CreatePoll
    {
        [JsonProperty("broadcaster_id")]
        public string BroadcasterID { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
