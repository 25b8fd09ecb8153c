/*
 * Handles one received EventSub JSON message: it wraps the raw JSON, branches on the runtime type
 * of its payload, and maintains connection state or raises a typed event. Welcome payloads set
 * Broadcaster from the session and the keepalive timeout. Keepalive and notification payloads
 * restart the keepalive timer. Notifications pass two checks before RaiseNotificationEvent turns
 * the deserialized object into exactly one matching .NET event, or two in one case. Timing is
 * logged at the start and end of handling.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;

public partial class EventSubListener
{
    #region Message Processing
    private void ProcessMessage(JsonMessage message)
    {
        // Measures handling time for the whole message, including any event handlers, which run
        // synchronously inside this call.
        var stopwatch = Stopwatch.StartNew();
        // Latency runs from when the message was stamped on receipt to now, so it covers queueing
        // before processing.
        var latency = DateTime.UtcNow - message.ReceivedAt;
        var eventSubMessage = new EventSubMessage(message.Json);

        logger.Debug(String.Format("", latency.TotalMilliseconds, message.Json.ToString(Formatting.None)));

        var payload = eventSubMessage.Payload;

        if (payload is WelcomePayload welcome)
        {
            // Later notifications are checked against this session's Id, so a notification only
            // gets through after a welcome has set it.
            Broadcaster = welcome.Session;

            OnWelcome();

            if (welcome.Session.KeepaliveTimeoutSeconds.HasValue)
            {
                // Adds a five second margin to the server's keepalive interval; for example, 10
                // seconds becomes a 15 second timeout. When the session gives no value, the
                // previous timeout is kept.
                keepaliveTimeout = TimeSpan.FromSeconds(welcome.Session.KeepaliveTimeoutSeconds.Value + 5);
            }

            // Runs after the timeout update, so the timer restart sees the new value.
            ResetKeepaliveTimer();
        }
        else if (payload is KeepalivePayload)
        {
            ResetKeepaliveTimer();
        }
        else if (payload is ReconnectPayload)
        {
            // A reconnect payload does not restart the keepalive timer here.
            Reconnect();
        }
        else if (payload is RevocationPayload revocation)
        {
            Console.WriteLine("" + revocation.Subscription.Type + "" + revocation.Subscription.Status + "");
        }
        else if (payload is NotificationPayload notification)
        {
            // Any notification counts as proof the connection is alive, so the timer restarts
            // before the filtering below, even for notifications that are then dropped.
            ResetKeepaliveTimer();

            // Drops notifications whose transport session id differs, ignoring case, from the
            // current session's Id, so events from another session are not raised.
            if (!String.Equals(Broadcaster.Id, notification.Subscription.Transport.SessionId, StringComparison.OrdinalIgnoreCase))
            {
                logger.Warning(String.Format("", notification.Subscription.Type));
            }
            else if (!eventTypes.TryGetValue(notification.Subscription.Type, out var eventType))
            {
                logger.Warning(String.Format("", notification.Subscription.Type));
            }
            else
            {
                // Newtonsoft's ToObject deserializes the event JSON into the mapped type before it
                // is dispatched by runtime type.
                RaiseNotificationEvent(notification.Event.ToObject(eventType));
            }
        }
        else
        {
            // Reached for any payload type not matched above.
            logger.Warning(String.Format("", eventSubMessage.Metadata.MessageType));
        }

        stopwatch.Stop();

        // Not reached if a handler throws, because the exception propagates out of this method.
        logger.Debug(String.Format("", stopwatch.Elapsed.TotalMilliseconds));
    }

    private void RaiseNotificationEvent(object data)
    {
        // Matches on runtime type and the first matching case wins. A null object or a type not
        // listed matches no case, so no event is raised.
        switch (data)
        {
            case EventData01 data01:
                // The null-conditional invoke skips raising when there are no subscribers. The
                // same pattern holds for every event below.
                EventData01Received?.Invoke(this, new EventData01Args(data01));
                break;
            case EventData02 data02:
                EventData02Received?.Invoke(this, new EventData02Args(data02));
                break;
            // These five types end the switch without raising any event.
            case EventData03 _:
            case EventData04 _:
            case EventData05 _:
            case EventData06 _:
            case EventData07 _:
                break;
            case EventData08 data08:
                EventData08Received?.Invoke(this, new EventData08Args(data08));
                break;
            case EventData09 data09:
                EventData09Received?.Invoke(this, new EventData09Args(data09));
                break;
            case EventData10 data10:
                EventData10Received?.Invoke(this, new EventData10Args(data10));
                break;
            case EventData11 data11:
                EventData11Received?.Invoke(this, new EventData11Args(data11));
                break;
            case EventData12 data12:
                EventData12Received?.Invoke(this, new EventData12Args(data12));
                break;
            case EventData13 data13:
                EventData13Received?.Invoke(this, new EventData13Args(data13));
                break;
            case EventData14 data14:
                EventData14Received?.Invoke(this, new EventData14Args(data14));
                break;
            case EventData15 data15:
                EventData15Received?.Invoke(this, new EventData15Args(data15));
                break;
            case EventData16 data16:
                EventData16Received?.Invoke(this, new EventData16Args(data16));
                break;
            case EventData17 data17:
                EventData17Received?.Invoke(this, new EventData17Args(data17));
                break;
            case EventData18 data18:
                EventData18Received?.Invoke(this, new EventData18Args(data18));
                break;
            case EventData19 data19:
                EventData19Received?.Invoke(this, new EventData19Args(data19));
                break;
            case EventData20 data20:
                // The Type string selects one of three events; a value matching none of the
                // branches raises nothing.
                var kind = data20.Type;
                if (String.Equals(kind, ""))
                {
                    EventData20FirstReceived?.Invoke(this, new EventData20FirstArgs(data20));
                }
                else if (String.Equals(kind, ""))
                {
                    EventData20SecondReceived?.Invoke(this, new EventData20SecondArgs(data20));
                }
                else if (String.Equals(kind, ""))
                {
                    EventData20ThirdReceived?.Invoke(this, new EventData20ThirdArgs(data20));
                }
                break;
            case EventData21 data21:
                EventData21Received?.Invoke(this, new EventData21Args(data21));
                break;
            case EventData22 data22:
                EventData22Received?.Invoke(this, new EventData22Args(data22));
                break;
            case EventData23 data23:
                EventData23Received?.Invoke(this, new EventData23Args(data23));
                break;
            case EventData24 data24:
                EventData24Received?.Invoke(this, new EventData24Args(data24));
                break;
            case EventData25 data25:
                EventData25Received?.Invoke(this, new EventData25Args(data25));
                break;
            case EventData26 data26:
                EventData26Received?.Invoke(this, new EventData26Args(data26));
                break;
            case EventData27 data27:
                EventData27Received?.Invoke(this, new EventData27Args(data27));
                break;
            case EventData28 data28:
                EventData28Received?.Invoke(this, new EventData28Args(data28));
                break;
            case EventData29 data29:
                EventData29Received?.Invoke(this, new EventData29Args(data29));
                break;
            case EventData30 data30:
                EventData30Received?.Invoke(this, new EventData30Args(data30));
                // When the current amount reaches or passes the target, a second event is raised
                // from the same data. For example, 100 of 100 raises both events, while 99 of 100
                // raises only the first.
                if (data30.CurrentAmount >= data30.TargetAmount)
                {
                    EventData31Received?.Invoke(this, new EventData31Args(data30));
                }
                break;
            case EventData31 data31:
                EventData31Received?.Invoke(this, new EventData31Args(data31));
                break;
            case EventData32 data32:
                EventData32Received?.Invoke(this, new EventData32Args(data32));
                break;
            case EventData33 data33:
                EventData33Received?.Invoke(this, new EventData33Args(data33));
                break;
            case EventData34 data34:
                EventData34Received?.Invoke(this, new EventData34Args(data34));
                break;
            case EventData35 data35:
                EventData35Received?.Invoke(this, new EventData35Args(data35));
                break;
            case EventData36 data36:
                EventData36Received?.Invoke(this, new EventData36Args(data36));
                break;
            case EventData37 data37:
                EventData37Received?.Invoke(this, new EventData37Args(data37));
                break;
            case EventData38 data38:
                EventData38Received?.Invoke(this, new EventData38Args(data38));
                break;
            case EventData39 data39:
                EventData39Received?.Invoke(this, new EventData39Args(data39));
                break;
            case EventData40 data40:
                EventData40Received?.Invoke(this, new EventData40Args(data40));
                break;
            case EventData41 data41:
                EventData41Received?.Invoke(this, new EventData41Args(data41));
                break;
            case EventData42 data42:
                EventData42Received?.Invoke(this, new EventData42Args(data42));
                break;
            case EventData43 data43:
                EventData43Received?.Invoke(this, new EventData43Args(data43));
                break;
            case EventData44 data44:
                EventData44Received?.Invoke(this, new EventData44Args(data44));
                break;
        }
    }
    #endregion
}
