using System.Collections.Generic;
using Newtonsoft.Json;

namespace Twitch.Common.Models
{
    /// <summary>The Helix users reply: {"data": [users]}.</summary>
    public class GetUsersResponse
    {
        [JsonProperty("data")]
        public List<TwitchUser> Data { get; set; }
    }
}
