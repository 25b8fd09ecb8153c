using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Twitch.Common.Models.Api;

namespace Twitch.ClientApi.Models
{
    /// <summary>The Helix shield_mode reply; Convert gives its one status, or null.</summary>
    public class TwitchApiShieldModeStatusResponse
    {
        [JsonProperty("data")]
        public List<ShieldModeStatus> Data { get; set; }

        public ShieldModeStatus Convert() => Data?.FirstOrDefault();
    }
}
