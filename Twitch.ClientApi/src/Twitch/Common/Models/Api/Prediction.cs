using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A Helix prediction record.</summary>
    public class Prediction
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("winning_outcome_id")]
        public string WinningOutcomeId { get; set; }
    }
}
