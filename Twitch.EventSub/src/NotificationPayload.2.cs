/*
 * Holds a notification's payload: the subscription details are deserialized into SubscriptionInfo,
 * and the event body stays a raw JObject.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NotificationPayload : PayloadBase
{
    private SubscriptionInfo subscription;
    private JObject eventData;
    [JsonProperty("subscription")]
    public SubscriptionInfo Subscription
    {
        get
        {
            return subscription;
        }
        set
        {
            subscription = value;
        }
    }
    /// <summary>
    /// The event stays untyped, so callers must read or convert its fields themselves.
    /// </summary>
    [JsonProperty("event")]
    public JObject Event
    {
        get
        {
            return eventData;
        }
        set
        {
            eventData = value;
        }
    }
}
