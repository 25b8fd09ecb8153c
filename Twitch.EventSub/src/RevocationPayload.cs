/// <summary>
/// Payload kind naming the subscription that was revoked.
/// </summary>
public class RevocationPayload : MessagePayload
{
    /// <summary>
    /// The information about the revoked subscription.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("subscription")]
    public SubscriptionInfo Subscription { get; set; }
}
