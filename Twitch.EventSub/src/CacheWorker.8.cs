/*
 * Opens and runs a WebSocketSharp client connection and exposes its lifecycle through events.
 * ConnectAsync builds a fresh cancellation source, an unbounded single-reader channel of
 * RequestContext items, and the socket with its four handlers. It then starts the socket's connect
 * and a long-running ProcessMessageQueue task that reads that channel. The StateChanged and
 * MessageReceived subscriptions are updated lock-free. ScheduleReconnect arms a cancellable delay
 * whose completion calls MarkFailed. Most remaining members are one-line static wrappers over
 * Serilog, Newtonsoft.Json, reflection, Stopwatch, task and socket calls.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocketSharp.Net;
using ILogger = Serilog.ILogger;
using WebSocket = WebSocketSharp.WebSocket;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

public partial class CacheWorker
{
    /// <summary>
    /// Pairs a queued JSON payload with the time it was wrapped, so a consumer can tell how long an
    /// item waited in Inbox.
    /// </summary>
    internal struct RequestContext
    {
        public DateTime Timestamp;
        public JObject Payload;

        public RequestContext(JObject payload)
        {
            // The time is read once here, when the payload is wrapped, not when the queue reader
            // takes it.
            Timestamp = GetTimestamp();
            Payload = payload;
        }

        internal static DateTime GetTimestamp()
        {
            return Clock.GetCurrentTime();
        }
    }

    /// <summary>
    /// Each accessor reads the delegate, builds the new invocation list and publishes it with
    /// CompareExchange. If another thread replaced the field in between, the returned value differs
    /// from expected and the loop retries from it. For example, two concurrent adds both end up in
    /// the list instead of one overwriting the other.
    /// </summary>
    public event EventHandler<StateChangedEventArgs> StateChanged
    {
        add
        {
            EventHandler<StateChangedEventArgs> observed = stateChangedHandler;
            EventHandler<StateChangedEventArgs> expected;
            do
            {
                expected = observed;
                EventHandler<StateChangedEventArgs> updated = (EventHandler<StateChangedEventArgs>)CombineDelegates(expected, value);
                observed = Interlocked.CompareExchange(ref stateChangedHandler, updated, expected);
            }
            while (!ReferenceEquals(observed, expected));
        }
        remove
        {
            EventHandler<StateChangedEventArgs> observed = stateChangedHandler;
            EventHandler<StateChangedEventArgs> expected;
            do
            {
                expected = observed;
                EventHandler<StateChangedEventArgs> updated = (EventHandler<StateChangedEventArgs>)RemoveDelegate(expected, value);
                observed = Interlocked.CompareExchange(ref stateChangedHandler, updated, expected);
            }
            while (!ReferenceEquals(observed, expected));
        }
    }

    /// <summary>
    /// Same compare-and-swap retry loop as StateChanged, applied to the message handler field.
    /// </summary>
    public event EventHandler<MessageReceivedEventArgs> MessageReceived
    {
        add
        {
            EventHandler<MessageReceivedEventArgs> observed = messageReceivedHandler;
            EventHandler<MessageReceivedEventArgs> expected;
            do
            {
                expected = observed;
                EventHandler<MessageReceivedEventArgs> updated = (EventHandler<MessageReceivedEventArgs>)CombineDelegates(expected, value);
                observed = Interlocked.CompareExchange(ref messageReceivedHandler, updated, expected);
            }
            while (!ReferenceEquals(observed, expected));
        }
        remove
        {
            EventHandler<MessageReceivedEventArgs> observed = messageReceivedHandler;
            EventHandler<MessageReceivedEventArgs> expected;
            do
            {
                expected = observed;
                EventHandler<MessageReceivedEventArgs> updated = (EventHandler<MessageReceivedEventArgs>)RemoveDelegate(expected, value);
                observed = Interlocked.CompareExchange(ref messageReceivedHandler, updated, expected);
            }
            while (!ReferenceEquals(observed, expected));
        }
    }

    public async Task<bool> ConnectAsync()
    {
        // In retry mode the call reports success without touching the current socket or channel.
        if (IsRetry)
        {
            return true;
        }
        // A second call while already running returns false and leaves the existing connection
        // alone.
        if (keepRunning)
        {
            return false;
        }
        keepRunning = true;
        Logger.Debug(Module.s<string>(-1283165581));
        // A new source per start, so a token cancelled by an earlier run does not stop this run's
        // work.
        runCancellation = new CancellationTokenSource();
        UnboundedChannelOptions options = new UnboundedChannelOptions();
        // SingleReader lets the channel optimise for one consumer; ProcessMessageQueue, started
        // below, is the reader meant to use it.
        options.SingleReader = true;
        Inbox = Channel.CreateUnbounded<RequestContext>(options);
        webSocket = new WebSocket(Module.p<string>(346235406), Array.Empty<string>());
        // Restricts the TLS handshake to TLS 1.2.
        webSocket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
        webSocket.OnOpen += webSocket_OnOpen;
        webSocket.OnClose += webSocket_OnClose;
        webSocket.OnError += webSocket_OnError;
        webSocket.OnMessage += webSocket_OnMessage;
        // WebSocketSharp's ConnectAsync returns without waiting; the outcome arrives through the
        // OnOpen or OnError handlers attached above.
        webSocket.ConnectAsync();
        // LongRunning asks the scheduler for a dedicated thread. The returned task is not awaited,
        // so this method returns true before any message is read.
        Task.Factory.StartNew<Task>(ProcessMessageQueue, TaskCreationOptions.LongRunning);
        return true;
    }

    /// <summary>
    /// Only the most recent schedule can fire: any earlier delay is cancelled before a new one is
    /// created.
    /// </summary>
    private void ScheduleReconnect()
    {
        if (reconnectTask != null)
        {
            // Cancelling the previous delay makes it finish as Canceled, and the NotOnCanceled
            // continuation then skips OnReconnectTick for it.
            CancelSource(cancellation);
        }
        cancellation = CreateCancellationSource();
        reconnectTask = CreateDelayTask(reconnectDelay, GetCancellationToken(cancellation));
        // When reconnectDelay elapses without cancellation, OnReconnectTick runs on a thread-pool
        // thread.
        ContinueWithTask(reconnectTask, OnReconnectTick, TaskContinuationOptions.NotOnCanceled);
    }

    /// <summary>
    /// With no subscriber the null-conditional call does nothing; handlers run synchronously on the
    /// caller's thread.
    /// </summary>
    public void RaiseConnected()
    {
        connectedHandler?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseClosed(WebSocketCloseStatus status)
    {
        closedHandler?.Invoke(this, status);
    }

    public void RaiseDisconnected()
    {
        disconnectedHandler?.Invoke(this, EventArgs.Empty);
    }

    private void RaiseFailed(Exception exception)
    {
        failedHandler?.Invoke(this, exception);
    }

    /// <summary>
    /// Reached only when the reconnect delay completed without being cancelled.
    /// </summary>
    private void OnReconnectTick(Task task)
    {
        MarkFailed();
    }

    /// <summary>
    /// Returns a Serilog logger that attaches the named property to every event it writes;
    /// destructureObjects captures the value's structure instead of its ToString text.
    /// </summary>
    internal static ILogger CreateLogContext(string propertyName, object value, bool destructureObjects)
    {
        return Log.ForContext(propertyName, value, destructureObjects);
    }

    internal static bool IsSocketAlive(WebSocket socket)
    {
        return socket.IsAlive;
    }

    internal static Delegate CombineDelegates(Delegate first, Delegate second)
    {
        return Delegate.Combine(first, second);
    }

    internal static Delegate RemoveDelegate(Delegate source, Delegate value)
    {
        return Delegate.Remove(source, value);
    }

    internal static CancellationTokenSource CreateCancellationSource()
    {
        return new CancellationTokenSource();
    }

    internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
    {
        return Type.GetTypeFromHandle(handle);
    }

    internal static Assembly GetAssembly(Type type)
    {
        return type.Assembly;
    }

    /// <summary>
    /// GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot be loaded.
    /// </summary>
    internal static Type[] GetAssemblyTypes(Assembly assembly)
    {
        return assembly.GetTypes();
    }

    internal static void CloseSocket(WebSocket socket, CloseStatusCode code, string reason)
    {
        socket.Close(code, reason);
    }

    internal static void DisposeResource(IDisposable resource)
    {
        resource.Dispose();
    }

    internal static void CancelSource(CancellationTokenSource source)
    {
        source.Cancel();
    }

    internal static void RemoveOpenHandler(WebSocket socket, EventHandler handler)
    {
        socket.OnOpen -= handler;
    }

    internal static void RemoveCloseHandler(WebSocket socket, EventHandler<CloseEventArgs> handler)
    {
        socket.OnClose -= handler;
    }

    internal static void RemoveErrorHandler(WebSocket socket, EventHandler<ErrorEventArgs> handler)
    {
        socket.OnError -= handler;
    }

    internal static void RemoveMessageHandler(WebSocket socket, EventHandler<MessageEventArgs> handler)
    {
        socket.OnMessage -= handler;
    }

    internal static void LogDebug(ILogger logger, string message)
    {
        logger.Debug(message);
    }

    internal static bool WasCleanClose(CloseEventArgs args)
    {
        return args.WasClean;
    }

    internal static Exception GetErrorException(ErrorEventArgs args)
    {
        return args.Exception;
    }

    internal static string GetExceptionMessage(Exception exception)
    {
        return exception.Message;
    }

    internal static string GetErrorMessage(ErrorEventArgs args)
    {
        return args.Message;
    }

    internal static string ConcatThreeStrings(string first, string second, string third)
    {
        return first + second + third;
    }

    internal static void LogError(ILogger logger, Exception exception, string message)
    {
        logger.Error(exception, message);
    }

    internal static bool IsTextMessage(MessageEventArgs args)
    {
        return args.IsText;
    }

    internal static string GetMessageData(MessageEventArgs args)
    {
        return args.Data;
    }

    internal static bool IsBinaryMessage(MessageEventArgs args)
    {
        return args.IsBinary;
    }

    internal static Encoding GetUtf8Encoding()
    {
        return Encoding.UTF8;
    }

    internal static byte[] GetRawData(MessageEventArgs args)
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
    /// Throws JsonReaderException on malformed text; a caller must catch it to keep one bad frame
    /// from stopping processing.
    /// </summary>
    internal static JToken ParseJToken(string json)
    {
        return JToken.Parse(json);
    }

    internal static Stopwatch StartStopwatch()
    {
        return Stopwatch.StartNew();
    }

    /// <summary>
    /// Reads the same Clock source as RequestContext.GetTimestamp, so both values are on one time
    /// base.
    /// </summary>
    internal static DateTime GetCurrentUtcTime()
    {
        return Clock.GetCurrentTime();
    }

    internal static void LogVerbose(ILogger logger, string message)
    {
        logger.Verbose(message);
    }

    internal static string ToJsonString(JToken token, Formatting formatting, JsonConverter[] converters)
    {
        return token.ToString(formatting, converters);
    }

    /// <summary>
    /// Throws FormatException if the format string refers to an index above 1.
    /// </summary>
    internal static string FormatTwoArguments(string format, object first, object second)
    {
        return string.Format(format, first, second);
    }

    /// <summary>
    /// Null elements count as empty strings, e.g. {"a", null, "b"} gives "ab".
    /// </summary>
    internal static string ConcatStringArray(string[] values)
    {
        return string.Concat(values);
    }

    internal static void LogErrorMessage(string message)
    {
        Log.Error(message);
    }

    /// <summary>
    /// The static string.Equals accepts nulls: two nulls are equal, and a null never equals a
    /// non-null.
    /// </summary>
    internal static bool EqualsWithComparison(string first, string second, StringComparison comparison)
    {
        return string.Equals(first, second, comparison);
    }

    internal static object ConvertToObject(JToken token, Type type)
    {
        return token.ToObject(type);
    }

    /// <summary>
    /// The == operator compares ordinally and case-sensitively, so "A" and "a" differ.
    /// </summary>
    internal static bool StringsEqual(string first, string second)
    {
        return first == second;
    }

    internal static string ConcatPair(string first, string second)
    {
        return first + second;
    }

    internal static void StopStopwatch(Stopwatch stopwatch)
    {
        stopwatch.Stop();
    }

    internal static TimeSpan GetElapsed(Stopwatch stopwatch)
    {
        return stopwatch.Elapsed;
    }

    internal static string FormatOneArgument(string format, object argument)
    {
        return string.Format(format, argument);
    }

    internal static CancellationToken GetCancellationToken(CancellationTokenSource source)
    {
        return source.Token;
    }

    /// <summary>
    /// If the token is already cancelled, the returned task is cancelled at once; a negative delay
    /// other than minus one millisecond throws ArgumentOutOfRangeException.
    /// </summary>
    internal static Task CreateDelayTask(TimeSpan delay, CancellationToken token)
    {
        return Task.Delay(delay, token);
    }

    /// <summary>
    /// The continuation task is returned, but ScheduleReconnect ignores it; only the options decide
    /// whether the callback runs.
    /// </summary>
    internal static Task ContinueWithTask(Task task, Action<Task> continuation, TaskContinuationOptions options)
    {
        return task.ContinueWith(continuation, options);
    }
}
