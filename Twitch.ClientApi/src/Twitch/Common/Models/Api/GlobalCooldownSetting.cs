using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    public class GlobalCooldownSetting
    {
        [JsonProperty("is_enabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("global_cooldown_seconds")]
        public int GlobalCooldownSeconds { get; set; }
    }
}
