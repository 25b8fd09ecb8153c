using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A cheermote tier's images for the dark and light themes.</summary>
    public class CheermoteImages
    {
        [JsonProperty("dark")]
        public CheermoteImageSet Dark { get; set; }

        [JsonProperty("light")]
        public CheermoteImageSet Light { get; set; }
    }
}
