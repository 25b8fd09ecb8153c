using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Twitch.Common.Models.Api;

namespace Twitch.ClientApi.Models
{
    /// <summary>The Helix charity/campaigns reply; Convert gives the running campaign, or null.</summary>
    public class TwitchApiCharityDataResponse
    {
        [JsonProperty("data")]
        public List<CharityData> Data { get; set; }

        public CharityData Convert() => Data?.FirstOrDefault();
    }
}
