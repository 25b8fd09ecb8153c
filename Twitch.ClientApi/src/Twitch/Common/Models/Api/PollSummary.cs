using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A team entry of the older (kraken) API's team list.</summary>
    public class PollSummary
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
