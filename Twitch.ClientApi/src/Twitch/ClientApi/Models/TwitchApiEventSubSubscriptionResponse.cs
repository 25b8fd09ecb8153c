using System.Collections.Generic;
using Newtonsoft.Json;
using Twitch.Common.Models.Api;

namespace Twitch.ClientApi.Models
{
    /// <summary>The Helix eventsub/subscriptions reply.</summary>
    public class TwitchApiEventSubSubscriptionResponse
    {
        [JsonProperty("data")]
        public List<EventSubSubscription> Data { get; set; }

        public EventSubResponse Convert() => new EventSubResponse { Data = Data };
    }
}
