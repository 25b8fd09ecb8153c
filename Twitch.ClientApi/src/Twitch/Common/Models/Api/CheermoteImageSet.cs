using System.Collections.Generic;
using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A theme's cheermote images by scale ("1", "1.5", "2", ...).</summary>
    public class CheermoteImageSet
    {
        [JsonProperty("animated")]
        public Dictionary<string, string> Animated { get; set; }

        [JsonProperty("static")]
        public Dictionary<string, string> Static { get; set; }
    }
}
