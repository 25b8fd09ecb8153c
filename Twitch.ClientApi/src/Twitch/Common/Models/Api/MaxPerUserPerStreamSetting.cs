using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    public class MaxPerUserPerStreamSetting
    {
        [JsonProperty("is_enabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("max_per_user_per_stream")]
        public int MaxPerUserPerStream { get; set; }
    }
}
