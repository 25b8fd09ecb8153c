/*
 * Manages one client's event subscriptions, its timeout timer and a set of thin static wrappers
 * around WebSocketSharp, Serilog, Newtonsoft.Json, Stopwatch and task helpers. Event accessors
 * update their delegate fields with lock-free compare-and-swap loops, so concurrent subscribe and
 * unsubscribe calls never overwrite each other. ScheduleReconnect keeps one pending delay task;
 * each call cancels the previous one, and when a delay runs out uncancelled, OnListenCompleted
 * calls Disconnect. The Raise methods invoke whichever delegate field they read, doing nothing
 * when it is null. PayloadEnvelope pairs a JSON payload with the clock reading taken when it is
 * wrapped.
 */
#nullable enable
using System;
using System.Diagnostics;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

public partial class EventSubClient
{
    /// <summary>
    ///     An event that gets fired when a channel point reward is removed.
    /// </summary>
    public event EventHandler<ChannelPointRemoveEventArgs>? ChannelPointRemoved
    {
        // Reads the field, builds the combined list, then installs it only if the field still
        // holds the value that was read. If another thread changed it in between, the loop retries
        // with the newer value, so no subscription is lost.
        add
        {
            var current = channelPointRemoveHandler;
            EventHandler<ChannelPointRemoveEventArgs>? previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ChannelPointRemoveEventArgs>?)CombineHandlers(previous, value);
                // CompareExchange returns the field's prior value. Equality with previous means
                // the write took effect and the loop ends.
                current = Interlocked.CompareExchange(ref channelPointRemoveHandler, combined, previous);
            } while (current != previous);
        }
        // Same retry loop, using Delegate.Remove. Removing a handler that is not subscribed leaves
        // the list unchanged, and removing the last one leaves the field null.
        remove
        {
            var current = channelPointRemoveHandler;
            EventHandler<ChannelPointRemoveEventArgs>? previous;
            do
            {
                previous = current;
                var removed = (EventHandler<ChannelPointRemoveEventArgs>?)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref channelPointRemoveHandler, removed, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    ///     An event that gets fired when a session reconnect is attempted.
    /// </summary>
    public event EventHandler<SessionEventArgs>? ReconnectAttempted
    {
        // Same compare-and-swap loop as the accessors above, applied to the field named in the
        // CompareExchange call below.
        add
        {
            var current = channelPointUpdateHandler;
            EventHandler<SessionEventArgs>? previous;
            do
            {
                previous = current;
                var combined = (EventHandler<SessionEventArgs>?)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref channelPointUpdateHandler, combined, previous);
            } while (current != previous);
        }
        // Retry loop mirroring the add accessor, removing value from the same field.
        remove
        {
            var current = channelPointUpdateHandler;
            EventHandler<SessionEventArgs>? previous;
            do
            {
                previous = current;
                var removed = (EventHandler<SessionEventArgs>?)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref channelPointUpdateHandler, removed, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    ///     An event that gets fired when a chat notification is received.
    /// </summary>
    public event EventHandler<ChatNotificationEventArgs>? NotificationReceived
    {
        // Lock-free add on chatNotificationHandler, retried until no concurrent writer intervened.
        add
        {
            var current = chatNotificationHandler;
            EventHandler<ChatNotificationEventArgs>? previous;
            do
            {
                previous = current;
                var combined = (EventHandler<ChatNotificationEventArgs>?)CombineHandlers(previous, value);
                current = Interlocked.CompareExchange(ref chatNotificationHandler, combined, previous);
            } while (current != previous);
        }
        // Lock-free remove on chatNotificationHandler with the same retry rule.
        remove
        {
            var current = chatNotificationHandler;
            EventHandler<ChatNotificationEventArgs>? previous;
            do
            {
                previous = current;
                var removed = (EventHandler<ChatNotificationEventArgs>?)RemoveHandler(previous, value);
                current = Interlocked.CompareExchange(ref chatNotificationHandler, removed, previous);
            } while (current != previous);
        }
    }

    /// <summary>
    ///     Restarts the timeout watchdog; the connection is dropped when it runs out.
    /// </summary>
    private void ScheduleReconnect()
    {
        // On the first call no delay exists yet, so there is nothing to cancel. Later calls cancel
        // the pending delay so its continuation never runs.
        if (listenTask != null)
            CancelSource(cancellationSource3);

        // A fresh source is needed each time because a cancelled CancellationTokenSource cannot be
        // reset.
        cancellationSource3 = CreateCancellationSource();
        listenTask = CreateDelay(connectTimeout, GetCancellationToken(cancellationSource3));
        // The continuation runs only if the full connectTimeout passes with no newer call.
        // Example: with a 10 s timeout and calls at 0 s and 4 s, the first delay is cancelled and
        // Disconnect runs at 14 s.
        ContinueWithTask(listenTask, OnListenCompleted, TaskContinuationOptions.NotOnCanceled);
    }

    /// <summary>
    /// The null-conditional operator reads the field once, so an unsubscribe racing with this call
    /// cannot null it between the check and the invoke.
    /// </summary>
    public void RaiseOpened()
    {
        openedHandler?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Passes the close status code through as the event argument.
    /// </summary>
    private void RaiseClosed(WebSocketCloseStatus status)
    {
        closedHandler2?.Invoke(this, status);
    }

    public void RaiseConnected()
    {
        closedHandler?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Hands the exception straight to subscribers and does nothing if there are none.
    /// </summary>
    private void RaiseFaulted(Exception exception)
    {
        errorHandler?.Invoke(this, exception);
    }

    /// <summary>
    /// Ignores the finished task and always disconnects.
    /// </summary>
    private void OnListenCompleted(Task task)
    {
        Disconnect();
    }

    /// <summary>
    /// When destructureObjects is true, Serilog logs value's properties as structured data rather
    /// than its ToString output.
    /// </summary>
    internal static ILogger CreateContextLogger(string propertyName, object value, bool destructureObjects)
    {
        return Log.ForContext(propertyName, value, destructureObjects);
    }

    internal static bool IsSocketAlive(WebSocketSharp.WebSocket webSocket)
    {
        return webSocket.IsAlive;
    }

    /// <summary>
    /// Delegate.Combine returns the non-null argument when the other is null, and null when both
    /// are.
    /// </summary>
    internal static Delegate? CombineHandlers(Delegate? first, Delegate? second)
    {
        return Delegate.Combine(first, second);
    }

    /// <summary>
    /// Removes the last occurrence of value's invocation list from source. The result is null when
    /// nothing remains.
    /// </summary>
    internal static Delegate? RemoveHandler(Delegate? source, Delegate? value)
    {
        return Delegate.Remove(source, value);
    }

    internal static CancellationTokenSource CreateCancellationSource()
    {
        return new CancellationTokenSource();
    }

    internal static AppDomain GetCurrentAppDomain()
    {
        return AppDomain.CurrentDomain;
    }

    /// <summary>
    /// Returns a snapshot of the assemblies loaded into the domain at the time of the call.
    /// </summary>
    internal static Assembly[] GetLoadedAssemblies(AppDomain domain)
    {
        return domain.GetAssemblies();
    }

    internal static void CloseSocket(WebSocketSharp.WebSocket webSocket, WebSocketSharp.CloseStatusCode code, string reason)
    {
        webSocket.Close(code, reason);
    }

    internal static void DisposeResource(IDisposable disposable)
    {
        disposable.Dispose();
    }

    internal static void UnsubscribeOpened(WebSocketSharp.WebSocket webSocket, EventHandler handler)
    {
        webSocket.OnOpen -= handler;
    }

    internal static void UnsubscribeClosed(WebSocketSharp.WebSocket webSocket, EventHandler<WebSocketSharp.CloseEventArgs> handler)
    {
        webSocket.OnClose -= handler;
    }

    internal static void UnsubscribeError(WebSocketSharp.WebSocket webSocket, EventHandler<WebSocketSharp.ErrorEventArgs> handler)
    {
        webSocket.OnError -= handler;
    }

    internal static void UnsubscribeMessage(WebSocketSharp.WebSocket webSocket, EventHandler<WebSocketSharp.MessageEventArgs> handler)
    {
        webSocket.OnMessage -= handler;
    }

    internal static void LogDebug2(ILogger logger, string message)
    {
        logger.Debug(message);
    }

    /// <summary>
    /// True only when the close handshake completed normally.
    /// </summary>
    internal static bool WasCleanClose(WebSocketSharp.CloseEventArgs args)
    {
        return args.WasClean;
    }

    internal static Exception GetErrorException(WebSocketSharp.ErrorEventArgs args)
    {
        return args.Exception;
    }

    internal static string GetExceptionMessage(Exception exception)
    {
        return exception.Message;
    }

    internal static string GetErrorMessage(WebSocketSharp.ErrorEventArgs args)
    {
        return args.Message;
    }

    /// <summary>
    /// Plain concatenation; null arguments become empty text.
    /// </summary>
    internal static string JoinStrings(string first, string second, string third)
    {
        return first + second + third;
    }

    internal static void LogError(ILogger logger, Exception exception, string message)
    {
        logger.Error(exception, message);
    }

    /// <summary>
    /// IsText and IsBinary tell the caller whether to read Data or decode RawData.
    /// </summary>
    internal static bool IsTextMessage(WebSocketSharp.MessageEventArgs args)
    {
        return args.IsText;
    }

    internal static string GetMessageText(WebSocketSharp.MessageEventArgs args)
    {
        return args.Data;
    }

    internal static bool IsBinaryMessage(WebSocketSharp.MessageEventArgs args)
    {
        return args.IsBinary;
    }

    internal static Encoding GetUtf8Encoding()
    {
        return Encoding.UTF8;
    }

    internal static byte[] GetRawData(WebSocketSharp.MessageEventArgs args)
    {
        return args.RawData;
    }

    /// <summary>
    /// Encoding.UTF8 replaces invalid byte sequences with U+FFFD instead of throwing.
    /// </summary>
    internal static string DecodeBytes(Encoding encoding, byte[] bytes)
    {
        return encoding.GetString(bytes);
    }

    /// <summary>
    /// Throws JsonReaderException on malformed text; callers must handle it.
    /// </summary>
    internal static JToken ParseJson(string json)
    {
        return JToken.Parse(json);
    }

    internal static Stopwatch StartStopwatch()
    {
        return Stopwatch.StartNew();
    }

    /// <summary>
    /// Uses the same clock as PayloadEnvelope timestamps.
    /// </summary>
    internal static DateTime GetCurrentTime()
    {
        return SystemClock.GetNow();
    }

    internal static string FormatJson(JToken token, Formatting formatting, JsonConverter[] converters)
    {
        return token.ToString(formatting, converters);
    }

    internal static string FormatText(string format, object first, object second)
    {
        return string.Format(format, first, second);
    }

    internal static void LogVerbose(ILogger logger, string message)
    {
        logger.Verbose(message);
    }

    /// <summary>
    /// Deserializes into a type chosen at run time, so the caller must cast the result.
    /// </summary>
    internal static object? ConvertToType(JToken token, Type type)
    {
        return token.ToObject(type);
    }

    /// <summary>
    /// Ordinal comparison; two null strings compare equal.
    /// </summary>
    internal static bool IsSameString(string first, string second)
    {
        return first == second;
    }

    internal static string ConcatStrings(string first, string second)
    {
        return first + second;
    }

    internal static void StopStopwatch(Stopwatch stopwatch)
    {
        stopwatch.Stop();
    }

    /// <summary>
    /// Elapsed stays readable and frozen after Stop.
    /// </summary>
    internal static TimeSpan GetElapsed(Stopwatch stopwatch)
    {
        return stopwatch.Elapsed;
    }

    internal static string FormatMessage(string format, object argument)
    {
        return string.Format(format, argument);
    }

    internal static void CancelSource(CancellationTokenSource source)
    {
        source.Cancel();
    }

    internal static CancellationToken GetCancellationToken(CancellationTokenSource source)
    {
        return source.Token;
    }

    /// <summary>
    /// If the token is cancelled before the delay ends, the returned task finishes in the Canceled
    /// state instead of completing normally.
    /// </summary>
    internal static Task CreateDelay(TimeSpan delay, CancellationToken cancellationToken)
    {
        return Task.Delay(delay, cancellationToken);
    }

    /// <summary>
    /// Returns the continuation task. With NotOnCanceled, that task is itself cancelled when the
    /// antecedent is cancelled.
    /// </summary>
    internal static Task ContinueWithTask(Task task, Action<Task> continuation, TaskContinuationOptions options)
    {
        return task.ContinueWith(continuation, options);
    }

    /// <summary>
    ///     A received payload together with the time it arrived.
    /// </summary>
    internal struct PayloadEnvelope
    {
        /// <summary>
        /// Set at construction, so it records when the payload was wrapped, not when it was sent.
        /// </summary>
        public DateTime Timestamp;
        public JObject Payload;

        /// <summary>
        /// Both fields must be assigned because this is a struct constructor.
        /// </summary>
        public PayloadEnvelope(JObject payload)
        {
            Timestamp = GetTimestamp();
            Payload = payload;
        }

        internal static DateTime GetTimestamp()
        {
            return SystemClock.GetNow();
        }
    }
}
