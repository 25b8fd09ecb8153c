using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>ApiResponse3 without a type argument: a Helix channel-points custom reward (TwitchApiClient.RewardsAndMarkers).</summary>
    public class ApiResponse3
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("prompt")]
        public string Prompt { get; set; }

        [JsonProperty("cost")]
        public int Cost { get; set; }

        [JsonProperty("background_color")]
        public string BackgroundColor { get; set; }

        [JsonProperty("is_enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("is_user_input_required")]
        public bool IsUserInputRequired { get; set; }

        [JsonProperty("should_redemptions_skip_request_queue")]
        public bool ShouldSkipRequestQueue { get; set; }

        [JsonProperty("is_paused")]
        public bool IsPaused { get; set; }

        [JsonProperty("max_per_stream_setting")]
        public MaxPerStreamSetting MaxPerStreamSetting { get; set; }

        [JsonProperty("max_per_user_per_stream_setting")]
        public MaxPerUserPerStreamSetting MaxPerUserPerStreamSetting { get; set; }

        [JsonProperty("global_cooldown_setting")]
        public GlobalCooldownSetting GlobalCooldownSetting { get; set; }
    }
}
