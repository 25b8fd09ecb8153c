using Newtonsoft.Json.Linq;

/// <summary>
/// Event is kept as a raw JObject because its shape depends on the subscription type.
/// </summary>
public class NotificationPayload : MessagePayload
{
    /// <summary>
    /// The information about the subscription.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("subscription")]
    public SubscriptionInfo Subscription { get; set; }

    /// <summary>
    /// The event's data.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("event")]
    public JObject Event { get; set; }
}
