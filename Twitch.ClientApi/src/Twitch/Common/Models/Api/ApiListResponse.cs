using System.Collections.Generic;
using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A Helix page: the records under "data" and the "pagination" object (its "cursor").</summary>
    public class ApiListResponse<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }

        [JsonProperty("pagination")]
        public Dictionary<string, string> Pagination { get; set; }

        [JsonProperty("total")]
        public int? Total { get; set; }
    }
}
