/*
 * Notification payload that deserializes the subscription into SubscriptionInfo and keeps the
 * event body as a raw JObject.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NotificationPayload : MessagePayload
{
	private SubscriptionInfo _subscription;

	private JObject _event;

	[JsonProperty("subscription")]
	public SubscriptionInfo Subscription
	{
		get
		{
			return _subscription;
		}
		set
		{
			_subscription = value;
		}
	}

	/// <summary>
	/// Left untyped so any event shape deserializes; callers read its fields by name.
	/// </summary>
	[JsonProperty("event")]
	public JObject Event
	{
		get
		{
			return _event;
		}
		set
		{
			_event = value;
		}
	}
}
