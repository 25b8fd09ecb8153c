/*
 * Handles one queued EventSub message: it logs how long the message waited and what it contained,
 * then branches on the payload's runtime type. A welcome payload stores the session, subscribes,
 * sets the keepalive timeout and restarts the keepalive timer. Keepalive and notification payloads
 * restart the timer, and a reconnect payload goes to HandleReconnect. A notification is
 * deserialized into the CLR type mapped to its subscription type and raised as the matching typed
 * event. The handling time is logged last, and the method shares _session, _keepaliveTimeout and
 * the type map with the rest of the partial class.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Serilog;

public partial class AsyncTaskRunner
{
	/// <summary>
	/// NoInlining keeps the JIT from inlining this method into its callers. It returns nothing; its
	/// only results are field updates, calls into other members and raised events.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ExecuteWithTimingLog(QueuedMessage message)
	{
		// Times only the handling below, kept apart from the queue wait computed next.
		Stopwatch stopwatch = Stopwatch.StartNew();
		DateTime utcNow = DateTime.UtcNow;
		// Queue delay: a ReceivedAt 250 ms before utcNow gives a TotalMilliseconds of 250.
		TimeSpan timeSpan = utcNow - message.ReceivedAt;
		MessageEnvelope envelope = new MessageEnvelope(message.Message);
		// The full message is serialized on every call, even with debug logging off, because
		// string.Format runs before Logger.Debug gets the text.
		Logger.Debug(string.Format(Module.q<string>(-510593469), timeSpan.TotalMilliseconds, JsonConvert.SerializeObject(message.Message, Formatting.None)));
		MessagePayload payload = envelope.Payload;
		if (payload is WelcomePayload welcomePayload)
		{
			// The session is stored before SubscribeAll runs, so it is already set during that
			// call.
			_session = welcomePayload.Session;
			SubscribeAll();
			// Adds a 5-second grace period to the server's keepalive value, so 10 seconds becomes
			// 15; the field is written before the timer is reset.
			_keepaliveTimeout = TimeSpan.FromSeconds(welcomePayload.Session.KeepaliveTimeoutSeconds + 5);
			ResetKeepaliveTimer();
		}
		else if (payload is KeepalivePayload)
		{
			ResetKeepaliveTimer();
		}
		else if (payload is ReconnectPayload)
		{
			// This branch does not reset the keepalive timer, unlike the welcome, keepalive and
			// notification branches.
			HandleReconnect();
		}
		else if (payload is NotificationPayload notificationPayload)
		{
			// Any notification counts as proof the connection is alive, whether or not its type is
			// known.
			ResetKeepaliveTimer();
			Type type;
			// An unmapped subscription type is logged as an error and dropped, and no event is
			// raised for it.
			if (!_eventTypesBySubscriptionType.TryGetValue(notificationPayload.Subscription.Type, out type))
			{
				Logger.Error(string.Format(Module.s<string>(-719279442), notificationPayload.Subscription.Type));
			}
			else
			{
				// The event is turned back into JSON text and parsed into the mapped type. A type
				// that matches none of the cases below falls through the switch with no event and
				// no log.
				object obj = JsonConvert.DeserializeObject(notificationPayload.Event.ToString(), type);
				// Each case raises its event only when a handler is attached, because of the
				// null-conditional Invoke.
				switch (obj)
				{
					case NotificationEvent01 data01:
						NotificationEvent01Received?.Invoke(this, new NotificationEvent01EventArgs(data01));
						break;
					case NotificationEvent02 data02:
						NotificationEvent02Received?.Invoke(this, new NotificationEvent02EventArgs(data02));
						break;
					case NotificationEvent03 data03:
						NotificationEvent03Received?.Invoke(this, new NotificationEvent03EventArgs(data03));
						break;
					case NotificationEvent04 data04:
						NotificationEvent04Received?.Invoke(this, new NotificationEvent04EventArgs(data04));
						break;
					case NotificationEvent05 data05:
						NotificationEvent05Received?.Invoke(this, new NotificationEvent05EventArgs(data05));
						break;
					case NotificationEvent06 data06:
						NotificationEvent06Received?.Invoke(this, new NotificationEvent06EventArgs(data06));
						break;
					case NotificationEvent07 data07:
						NotificationEvent07Received?.Invoke(this, new NotificationEvent07EventArgs(data07));
						break;
					case NotificationEvent08 data08:
						NotificationEvent08Received?.Invoke(this, new NotificationEvent08EventArgs(data08));
						break;
					case NotificationEvent09 data09:
						NotificationEvent09Received?.Invoke(this, new NotificationEvent09EventArgs(data09));
						break;
					case NotificationEvent10 data10:
						NotificationEvent10Received?.Invoke(this, new NotificationEvent10EventArgs(data10));
						break;
					case NotificationEvent11 data11:
						// Status is compared by ordinal string equality against three values. Any
						// other status, null included, raises nothing.
						string status = data11.Status;
						if (status == Module.p<string>(-1245088725))
						{
							NotificationEvent11FirstStatusReceived?.Invoke(this, new NotificationEvent11FirstStatusEventArgs(data11));
						}
						else if (status == Module.u<string>(-1532516553))
						{
							NotificationEvent11SecondStatusReceived?.Invoke(this, new NotificationEvent11SecondStatusEventArgs(data11));
						}
						else if (status == Module.q<string>(-1501299626))
						{
							NotificationEvent11ThirdStatusReceived?.Invoke(this, new NotificationEvent11ThirdStatusEventArgs(data11));
						}
						break;
					case NotificationEvent12 data12:
						NotificationEvent12Received?.Invoke(this, new NotificationEvent12EventArgs(data12));
						break;
					case NotificationEvent13 data13:
						NotificationEvent13Received?.Invoke(this, new NotificationEvent13EventArgs(data13));
						break;
					case NotificationEvent14 data14:
						NotificationEvent14Received?.Invoke(this, new NotificationEvent14EventArgs(data14));
						break;
					case NotificationEvent15 data15:
						NotificationEvent15Received?.Invoke(this, new NotificationEvent15EventArgs(data15));
						break;
					case NotificationEvent16 data16:
						NotificationEvent16Received?.Invoke(this, new NotificationEvent16EventArgs(data16));
						break;
					case NotificationEvent17 data17:
						NotificationEvent17Received?.Invoke(this, new NotificationEvent17EventArgs(data17));
						break;
					case NotificationEvent18 data18:
						NotificationEvent18Received?.Invoke(this, new NotificationEvent18EventArgs(data18));
						break;
					case NotificationEvent19 data19:
						NotificationEvent19Received?.Invoke(this, new NotificationEvent19EventArgs(data19));
						break;
					case NotificationEvent20 data20:
						NotificationEvent20Received?.Invoke(this, new NotificationEvent20EventArgs(data20));
						break;
					case NotificationEvent21 data21:
						NotificationEvent21Received?.Invoke(this, new NotificationEvent21EventArgs(data21));
						break;
					case NotificationEvent22 data22:
						NotificationEvent22Received?.Invoke(this, new NotificationEvent22EventArgs(data22));
						break;
					case NotificationEvent23 data23:
						NotificationEvent23Received?.Invoke(this, new NotificationEvent23EventArgs(data23));
						break;
					case NotificationEvent24 data24:
						NotificationEvent24Received?.Invoke(this, new NotificationEvent24EventArgs(data24));
						break;
					case NotificationEvent25 data25:
						NotificationEvent25Received?.Invoke(this, new NotificationEvent25EventArgs(data25));
						break;
					case NotificationEvent26 data26:
						NotificationEvent26Received?.Invoke(this, new NotificationEvent26EventArgs(data26));
						break;
					case NotificationEvent27 data27:
						NotificationEvent27Received?.Invoke(this, new NotificationEvent27EventArgs(data27));
						break;
					case NotificationEvent28 data28:
						NotificationEvent28Received?.Invoke(this, new NotificationEvent28EventArgs(data28));
						break;
					case NotificationEvent29 data29:
						NotificationEvent29Received?.Invoke(this, new NotificationEvent29EventArgs(data29));
						break;
					case NotificationEvent30 data30:
						NotificationEvent30Received?.Invoke(this, new NotificationEvent30EventArgs(data30));
						break;
					case NotificationEvent31 data31:
						NotificationEvent31Received?.Invoke(this, new NotificationEvent31EventArgs(data31));
						break;
				}
			}
		}
		// No try/catch surrounds this method, so an exception from a handler or from
		// deserialization propagates and this timing log is skipped.
		stopwatch.Stop();
		Logger.Debug(string.Format(Module.q<string>(-1893142490), stopwatch.Elapsed.TotalMilliseconds));
	}
}
