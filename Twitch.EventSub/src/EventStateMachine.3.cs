/*
 * Handles one incoming JSON message: it times the work, logs how late the message arrived, and
 * wraps the JSON in an EventSubNotification. It then branches on the runtime type of the payload.
 * Three payload kinds only update session state, the keepalive timer or the connection. The fourth
 * kind turns its event JSON into the class registered for its subscription type and raises the
 * matching typed event. The duration of the whole pass, including every handler, is logged at the
 * end.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Module = _J5Lqn9YhGWcQikjQenIOtJulTmU;

public partial class EventStateMachine
{
    /// <summary>
    /// NoInlining keeps this method as its own frame in stack traces instead of letting the JIT
    /// fold it into callers.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RunStateMachine(JsonMessage message)
    {
        // The stopwatch starts before the notification is built, so the logged time covers
        // parsing, conversion and all event handlers run synchronously below.
        var stopwatch = Stopwatch.StartNew();
        var now = DateTime.UtcNow;
        // Latency is receive time minus the message's own timestamp; a message stamped 250 ms ago
        // gives 250 in the debug log.
        var latency = now - message.Timestamp;

        var notification = new EventSubNotification(message.Json);
        // Both format arguments, including the compact JSON serialization, are computed on every
        // message before Debug is called.
        _logger.Debug(string.Format(Module.q<string>(-2040696856), latency.TotalMilliseconds, JsonConvert.SerializeObject(message.Json, Formatting.None)));
        // Payload is held as object so the type tests below choose the branch; a null payload
        // matches none and only the timing log runs.
        object payload = notification.Payload;

        if (payload is RevocationPayload revocation)
        {
            // The session is stored before OnSessionWelcome runs, so any use of _session inside
            // that call sees the new value.
            _session = revocation.Session;
            OnSessionWelcome();
            // The timeout is the session's keepalive seconds plus a five-second margin, for
            // example 10 gives 15 seconds; it is assigned before the timer is reset.
            _keepaliveTimeout = TimeSpan.FromSeconds((double)(revocation.Session.KeepaliveTimeoutSeconds + 5));
            ResetKeepaliveTimer();
        }
        else if (payload is WelcomePayload)
        {
            // This payload kind only restarts the keepalive timer and touches no session fields.
            ResetKeepaliveTimer();
        }
        else if (payload is ReconnectPayload)
        {
            // This branch neither resets the keepalive timer nor logs beyond the timing line.
            Reconnect();
        }
        else if (payload is KeepalivePayload keepalive)
        {
            // The timer is restarted before the type lookup, so even a subscription type with no
            // registered class counts as activity.
            ResetKeepaliveTimer();

            Type eventType;
            // _eventTypes maps a subscription type string to the class its event JSON is converted
            // into; a missing entry logs a warning and raises nothing.
            if (!_eventTypes.TryGetValue(keepalive.Subscription.Type, out eventType))
            {
                _logger.Warning(string.Format(Module.r<string>(-300300777), keepalive.Subscription.Type));
            }
            else
            {
                // Newtonsoft conversion to the registered type; an exception thrown here ends the
                // method before the timing log is written.
                object eventData = keepalive.Event.ToObject(eventType);

                // Tests run in order and the first match wins, so if a listed class derives from
                // an earlier one, the earlier branch takes it; a type matching none raises
                // nothing.
                if (eventData is EventData01 eventData01)
                {
                    // The null-conditional Invoke makes a missing subscriber a no-op; each other
                    // branch follows the same pattern with its own event and args type.
                    EventData01Received?.Invoke(this, new EventData01EventArgs(eventData01));
                }
                else if (eventData is EventData02 eventData02)
                {
                    EventData02Received?.Invoke(this, new EventData02EventArgs(eventData02));
                }
                else if (eventData is EventData03 eventData03)
                {
                    EventData03Received?.Invoke(this, new EventData03EventArgs(eventData03));
                }
                else if (eventData is EventData04 eventData04)
                {
                    EventData04Received?.Invoke(this, new EventData04EventArgs(eventData04));
                }
                else if (eventData is EventData05 eventData05)
                {
                    EventData05Received?.Invoke(this, new EventData05EventArgs(eventData05));
                }
                else if (eventData is EventData06 eventData06)
                {
                    EventData06Received?.Invoke(this, new EventData06EventArgs(eventData06));
                }
                else if (eventData is EventData07 eventData07)
                {
                    EventData07Received?.Invoke(this, new EventData07EventArgs(eventData07));
                }
                else if (eventData is EventData08 eventData08)
                {
                    EventData08Received?.Invoke(this, new EventData08EventArgs(eventData08));
                }
                else if (eventData is EventData09 eventData09)
                {
                    EventData09Received?.Invoke(this, new EventData09EventArgs(eventData09));
                }
                else if (eventData is EventData10 eventData10)
                {
                    EventData10Received?.Invoke(this, new EventData10EventArgs(eventData10));
                }
                else if (eventData is EventData11 eventData11)
                {
                    EventData11Received?.Invoke(this, new EventData11EventArgs(eventData11));
                }
                else if (eventData is EventData12 eventData12)
                {
                    EventData12Received?.Invoke(this, new EventData12EventArgs(eventData12));
                }
                else if (eventData is EventData13 eventData13)
                {
                    // This event type raises one of three events chosen by its Status value.
                    var status = eventData13.Status;
                    // String == is ordinal and case-sensitive; a status equal to none of the three
                    // strings, or null, raises no event.
                    if (status == Module.r<string>(-983874276))
                    {
                        EventData13FirstReceived?.Invoke(this, new EventData13FirstEventArgs(eventData13));
                    }
                    else if (status == Module.r<string>(-460286064))
                    {
                        EventData13SecondReceived?.Invoke(this, new EventData13SecondEventArgs(eventData13));
                    }
                    else if (status == Module.q<string>(744827373))
                    {
                        EventData13ThirdReceived?.Invoke(this, new EventData13ThirdEventArgs(eventData13));
                    }
                }
                else if (eventData is EventData14 eventData14)
                {
                    EventData14Received?.Invoke(this, new EventData14EventArgs(eventData14));
                }
                else if (eventData is EventData15 eventData15)
                {
                    EventData15Received?.Invoke(this, new EventData15EventArgs(eventData15));
                }
                else if (eventData is EventData16 eventData16)
                {
                    EventData16Received?.Invoke(this, new EventData16EventArgs(eventData16));
                }
                else if (eventData is EventData17 eventData17)
                {
                    EventData17Received?.Invoke(this, new EventData17EventArgs(eventData17));
                }
                else if (eventData is EventData18 eventData18)
                {
                    EventData18Received?.Invoke(this, new EventData18EventArgs(eventData18));
                }
                else if (eventData is EventData19 eventData19)
                {
                    EventData19Received?.Invoke(this, new EventData19EventArgs(eventData19));
                }
                else if (eventData is EventData20 eventData20)
                {
                    EventData20Received?.Invoke(this, new EventData20EventArgs(eventData20));
                }
                else if (eventData is EventData21 eventData21)
                {
                    EventData21Received?.Invoke(this, new EventData21EventArgs(eventData21));
                }
                else if (eventData is EventData22 eventData22)
                {
                    EventData22Received?.Invoke(this, new EventData22EventArgs(eventData22));
                }
                else if (eventData is EventData23 eventData23)
                {
                    EventData23Received?.Invoke(this, new EventData23EventArgs(eventData23));
                }
                else if (eventData is EventData24 eventData24)
                {
                    EventData24Received?.Invoke(this, new EventData24EventArgs(eventData24));
                }
                else if (eventData is EventData25 eventData25)
                {
                    EventData25Received?.Invoke(this, new EventData25EventArgs(eventData25));
                }
                else if (eventData is EventData26 eventData26)
                {
                    EventData26Received?.Invoke(this, new EventData26EventArgs(eventData26));
                }
                else if (eventData is EventData27 eventData27)
                {
                    EventData27Received?.Invoke(this, new EventData27EventArgs(eventData27));
                }
                else if (eventData is EventData28 eventData28)
                {
                    EventData28Received?.Invoke(this, new EventData28EventArgs(eventData28));
                }
                else if (eventData is EventData29 eventData29)
                {
                    EventData29Received?.Invoke(this, new EventData29EventArgs(eventData29));
                }
                else if (eventData is EventData30 eventData30)
                {
                    EventData30Received?.Invoke(this, new EventData30EventArgs(eventData30));
                }
                else if (eventData is EventData31 eventData31)
                {
                    EventData31Received?.Invoke(this, new EventData31EventArgs(eventData31));
                }
                else if (eventData is EventData32 eventData32)
                {
                    EventData32Received?.Invoke(this, new EventData32EventArgs(eventData32));
                }
                else if (eventData is EventData33 eventData33)
                {
                    EventData33Received?.Invoke(this, new EventData33EventArgs(eventData33));
                }
            }
        }

        // Stopped only after every handler has returned, so slow subscribers show up in this
        // figure.
        stopwatch.Stop();
        _logger.Debug(string.Format(Module.r<string>(-591183117), stopwatch.Elapsed.TotalMilliseconds));
    }
}
