using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>One tier of a cheermote: the bits it starts at, its color and images.</summary>
    public class CheermoteTier
    {
        [JsonProperty("min_bits")]
        public int MinBits { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("images")]
        public CheermoteImages Images { get; set; }
    }
}
