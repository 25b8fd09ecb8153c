using System.Collections.Generic;
using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A Helix page: Result is "data", Data is the "pagination" object (its "cursor").</summary>
    public class ApiResponse2<T>
    {
        [JsonProperty("pagination")]
        public Dictionary<string, string> Data { get; set; }

        [JsonProperty("data")]
        public T Result { get; set; }
    }
}
