using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Twitch.ClientApi.Models
{
    /// <summary>The Helix raids reply; Convert gives its one entry, or null.</summary>
    public class TwitchApiRaidResponse
    {
        [JsonProperty("data")]
        public List<RaidResponse> Data { get; set; }

        public RaidResponse Convert() => Data?.FirstOrDefault();
    }
}
