using System.Collections.Generic;
using Newtonsoft.Json;

namespace Twitch.Common.Models.Api
{
    /// <summary>The Helix eventsub/subscriptions reply: the subscriptions in data.</summary>
    public class EventSubResponse
    {
        [JsonProperty("data")]
        public List<EventSubSubscription> Data { get; set; }
    }
}
