using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    public class MaxPerStreamSetting
    {
        [JsonProperty("is_enabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("max_per_stream")]
        public int MaxPerStream { get; set; }
    }
}
