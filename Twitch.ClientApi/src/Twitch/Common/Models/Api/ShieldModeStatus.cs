using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A channel's shield mode state (Helix moderation/shield_mode).</summary>
    public class ShieldModeStatus
    {
        [JsonProperty("is_active")]
        public bool IsActive { get; set; }
    }
}
