using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A charity campaign (Helix charity/campaigns).</summary>
    public class CharityData
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("charity_name")]
        public string CharityName { get; set; }
    }
}
