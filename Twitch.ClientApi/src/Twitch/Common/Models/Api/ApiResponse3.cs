using System.Collections.Generic;
using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>The Helix envelope: the records under "data".</summary>
    public class ApiResponse3<T>
    {
        [JsonProperty("data")]
        public List<T> Data { get; set; } = new List<T>();
    }
}
