using Newtonsoft.Json;

namespace Twitch.Common.Models
{
    /// <summary>A Helix game (category) record.</summary>
    public class GameInfo
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("box_art_url")]
        public string BoxArtUrl { get; set; }

        [JsonProperty("igdb_id")]
        public string IgdbId { get; set; }

        public GameInfo() { }

        /// <summary>The game of a channel as TwitchApiClient.PredictionsAndClips's GetGameInfoAsync builds it from its streams reply and live flag.</summary>
        public GameInfo(Newtonsoft.Json.Linq.JToken streams, bool live) { }
    }
}
