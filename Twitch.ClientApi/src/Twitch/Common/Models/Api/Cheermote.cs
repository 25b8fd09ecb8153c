using System.Collections.Generic;
using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>A cheermote from the Helix bits/cheermotes list.</summary>
    public class Cheermote
    {
        [JsonProperty("prefix")]
        public string Prefix { get; set; }

        [JsonProperty("tiers")]
        public List<CheermoteTier> Tiers { get; set; } = new List<CheermoteTier>();
    }
}
