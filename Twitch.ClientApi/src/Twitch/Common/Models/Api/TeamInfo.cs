using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A team of a user (TwitchApiClient.PredictionsAndClips's GetTeamsAsync), as the GraphQL team query names its fields.</summary>
    public class TeamInfo
    {
        [JsonProperty("logoURL")]
        public string LogoUrl { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
