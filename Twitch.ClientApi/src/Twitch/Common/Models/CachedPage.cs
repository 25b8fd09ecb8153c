using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Twitch.Common.Models
{
    /// <summary>A Helix reply read as it comes: its data records and its pagination.</summary>
    public class CachedPage
    {
        [JsonProperty("data")]
        public List<JObject> Data { get; set; }

        [JsonProperty("pagination")]
        public JObject Pagination { get; set; }

        /// <summary>The channel read from a user record (Twitch.ClientApi's FetchItemAsync).</summary>
        public string Channel_Id { get; set; }

        public string DisplayName { get; set; }
    }
}
