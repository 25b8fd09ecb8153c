/*
 * Wraps a WebSocketSharp socket for an EventSub connection: each incoming frame is decoded to
 * text, parsed as a JSON object and queued on a channel as a LoadRequest for a reader elsewhere.
 * Close and error callbacks are logged and passed on to OnClosed and OnError. The socket field is
 * shared by Disconnect, IsConnected and HandleClosed. HandleClosed completes the channel writer,
 * detaches the four callbacks and clears the field, so the reader sees the stream end. Public
 * events use lock-free compare-exchange loops, so handlers can be added or removed from any
 * thread, and the constructor builds a lookup from string keys to message types by reflection.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using WebSocketSharp;
using ErrorEventArgs = WebSocketSharp.ErrorEventArgs;
using WebSocket = WebSocketSharp.WebSocket;

public partial class EventSubClient
{
    const string EventSubUrl = "wss://eventsub-beta.wss.twitch.tv/ws";
    private WebSocket socket;
    private TimeSpan ConnectTimeout = TimeSpan.FromSeconds(12);
    protected TwitchEventSubApi api;
    private CancellationTokenSource cancellation;
    /// <summary>
    /// Created when the object is built, unlike cancellation, which stays null until something
    /// assigns it.
    /// </summary>
    private CancellationTokenSource keepAliveCancellation = new CancellationTokenSource();
    private Task pingTask;
    private readonly List<SubscriptionRequest> subscriptions = new List<SubscriptionRequest>();
    private SessionInfo session;
    /// <summary>
    /// Queue between the socket callback thread and the consumer: HandleMessage writes to it and
    /// HandleClosed completes it. After completion TryWrite returns false, so frames that arrive
    /// late are dropped.
    /// </summary>
    private Channel<LoadRequest> messageChannel;
    private EventHandler openedHandler;
    private EventHandler readyHandler;
    private EventHandler<WebSocketCloseStatus> closeStatusHandler;
    private EventHandler<Exception> errorHandler;
    /// <summary>
    /// Maps the single string argument of each _H3vFGr7bJVJpR6PLPMfk4SHfDWQ attribute to its
    /// concrete type. The constructor fills it once.
    /// </summary>
    private readonly Dictionary<string, Type> messageTypes;
    private EventHandler<VisibilityChangedEventArgs> valueChangedHandler;
    private EventHandler<SaveCompletedEventArgs> itemAddedHandler;
    private EventHandler<ItemSelectedEventArgs> itemRemovedHandler;
    private EventHandler<ShutdownRequestedEventArgs> sessionStartedHandler;
    private EventHandler<ItemRemovedEventArgs> sessionEndedHandler;
    private EventHandler<_Ug23dinnfqw8TgNmKYisLhYdIBA> connectionOpenedHandler;
    private EventHandler<LayoutChangedEventArgs> connectionClosedHandler;
    private EventHandler<_874H1iPdapTAcEXfgOAmBdNwuuRA> messageReceivedHandler;
    private EventHandler<ErrorRaisedEventArgs> messageSentHandler;
    private EventHandler<SortChangedEventArgs> errorRaisedHandler;
    private EventHandler<_EnL3P2gsoOwF5FaCGY8cCanvd3u> openedHandler2;
    private EventHandler<RefreshRequestedEventArgs> closedHandler;
    private EventHandler<UserSignedOutEventArgs> savedHandler;
    private EventHandler<PageNavigatedEventArgs> deletedHandler;
    private EventHandler<StyleAppliedEventArgs> loadedHandler;
    private EventHandler<UserSignedInEventArgs> startedHandler;
    private EventHandler<StoppedEventArgs> stoppedHandler;
    private EventHandler<ChapterChangedEventArgs> changedHandler;
    private EventHandler<ThemeChangedEventArgs> refreshedHandler;
    private EventHandler<SectionChangedEventArgs> flushedHandler;
    private EventHandler<ImportFinishedEventArgs> changedHandler2;
    private EventHandler<CacheMissEventArgs> updatedHandler;
    private EventHandler<ConnectionOpenedEventArgs> loadedHandler2;
    private EventHandler<ContentUpdatedEventArgs> savedHandler2;
    private EventHandler<ExportStartedEventArgs> connectedHandler;
    private EventHandler<SyncStartedEventArgs> startedHandler2;
    private EventHandler<FocusChangedEventArgs> stoppedHandler2;
    private EventHandler<SyncFinishedEventArgs> failedHandler;
    private EventHandler<ConnectionClosedEventArgs> completedHandler;
    private EventHandler<DataLoadedEventArgs> closedHandler2;
    private EventHandler<FilterChangedEventArgs> notificationHandler;
    private EventHandler<ProgressEventArgs> disconnectHandler;
    private EventHandler<RenderCompletedEventArgs> sessionErrorHandler;

    public event EventHandler Opened2
    {
        add
        {
            // Optimistic retry: combine onto the value last read and swap it in only if the field
            // still holds that value. If two threads add at once, one exchange fails, returns the
            // newer list and the loop combines again, so neither handler is lost.
            EventHandler current = openedHandler;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref openedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            // Same loop for removal. Delegate.Remove returns the list unchanged when the handler
            // is absent, so the exchange still succeeds and the loop ends.
            EventHandler current = openedHandler;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler reduced = (EventHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref openedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Backed by readyHandler rather than openedHandler, using the same retry loop as Opened2.
    /// </summary>
    public event EventHandler Closed2
    {
        add
        {
            EventHandler current = readyHandler;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref readyHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler current = readyHandler;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler reduced = (EventHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref readyHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// The handler list is kept in closeStatusHandler. HandleClosed chooses the status value that
    /// OnClosed receives.
    /// </summary>
    public event EventHandler<WebSocketCloseStatus> ClosedWithStatus
    {
        add
        {
            EventHandler<WebSocketCloseStatus> current = closeStatusHandler;
            EventHandler<WebSocketCloseStatus> previous;
            do
            {
                previous = current;
                EventHandler<WebSocketCloseStatus> combined = (EventHandler<WebSocketCloseStatus>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref closeStatusHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<WebSocketCloseStatus> current = closeStatusHandler;
            EventHandler<WebSocketCloseStatus> previous;
            do
            {
                previous = current;
                EventHandler<WebSocketCloseStatus> reduced = (EventHandler<WebSocketCloseStatus>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref closeStatusHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// The handler list is kept in errorHandler. The Exception argument can be null when the socket
    /// reports an error without one.
    /// </summary>
    public event EventHandler<Exception> ErrorOccurred
    {
        add
        {
            EventHandler<Exception> current = errorHandler;
            EventHandler<Exception> previous;
            do
            {
                previous = current;
                EventHandler<Exception> combined = (EventHandler<Exception>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref errorHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<Exception> current = errorHandler;
            EventHandler<Exception> previous;
            do
            {
                previous = current;
                EventHandler<Exception> reduced = (EventHandler<Exception>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref errorHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Builds a new context logger on every access instead of caching one. NoInlining keeps the
    /// getter as its own stack frame.
    /// </summary>
    protected static ILogger Logger
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return Log.ForContext("<unreadable>", "<unreadable>", false);
        }
    }

    public bool IsConnected
    {
        get
        {
            // Copied to a local because HandleClosed can set the field to null on another thread
            // between the null check and the IsAlive read.
            WebSocket current = socket;
            if (current == null)
            {
                return false;
            }
            return current.IsAlive;
        }
    }

    public EventSubClient(TwitchEventSubApi api)
    {
        this.api = api;
        // Scans every type in every loaded assembly. It keeps non-abstract, closed subclasses of
        // _a4hpMKhhy5mDnxvVuo8zkD6AC4k727 whose attribute has exactly one constructor argument, so
        // index 0 exists. That argument, cast to string, becomes the key. If two classes carry the
        // same key, ToDictionary throws ArgumentException and construction fails.
        messageTypes = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(assembly => assembly.GetTypes(), (assembly, type) => new { Assembly = assembly, Type = type })
            .Select(pair => new { Pair = pair, Attributes = pair.Type.GetCustomAttributes(typeof(_H3vFGr7bJVJpR6PLPMfk4SHfDWQ), false) })
            .Where(item => item.Attributes.Length > 0
                && item.Pair.Type.IsSubclassOf(typeof(_a4hpMKhhy5mDnxvVuo8zkD6AC4k727))
                && !item.Pair.Type.IsAbstract
                && !item.Pair.Type.ContainsGenericParameters
                && item.Pair.Type.CustomAttributes.Any(attribute => attribute.AttributeType == typeof(_H3vFGr7bJVJpR6PLPMfk4SHfDWQ) && attribute.ConstructorArguments.Count == 1))
            .ToDictionary(item => (string)item.Pair.Type.CustomAttributes.First(attribute => attribute.AttributeType == typeof(_H3vFGr7bJVJpR6PLPMfk4SHfDWQ)).ConstructorArguments[0].Value, item => item.Pair.Type);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Disconnect()
    {
        // Does nothing when no socket exists. Close and Dispose failures are swallowed, so the
        // caller never sees an exception from them.
        if (socket != null)
        {
            try
            {
                socket.Close(CloseStatusCode.Normal, "<unreadable>");
                // The field is read again because HandleClosed sets it to null and may already
                // have run by this point.
                WebSocket current = socket;
                if (current != null)
                {
                    ((IDisposable)current).Dispose();
                }
            }
            catch
            {
            }
        }
    }

    private void HandleOpened(object sender, EventArgs e)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleClosed(object sender, CloseEventArgs e)
    {
        // Completing the writer first lets the reader finish draining and stop. Detaching the
        // callbacks afterwards means this instance gets no more events from the old socket.
        messageChannel.Writer.Complete();
        socket.OnOpen -= HandleOpened;
        socket.OnClose -= HandleClosed;
        socket.OnError -= HandleError;
        socket.OnMessage -= HandleMessage;
        // A null socket is what makes IsConnected report false and lets Disconnect skip the close.
        socket = null;
        Logger.Debug("<unreadable>");
        // A clean close maps to NormalClosure. Any other close, for example a dropped connection,
        // maps to InternalServerError.
        OnClosed(e.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HandleError(object sender, ErrorEventArgs e)
    {
        // The log text uses the exception's message when there is one and otherwise the socket's
        // own message. OnError still receives e.Exception, even when it is null.
        Logger.Error(e.Exception, string.Concat("<unreadable>", (e.Exception != null ? e.Exception.Message : null) ?? e.Message, "<unreadable>"));
        OnError(e.Exception);
    }

    private void HandleMessage(object sender, MessageEventArgs e)
    {
        // Text frames are used as they are, and binary frames are decoded as UTF-8.
        string text = string.Empty;
        if (e.IsText)
        {
            text = e.Data;
        }
        else if (e.IsBinary)
        {
            text = Encoding.UTF8.GetString(e.RawData);
        }
        // Input that is not valid JSON raises JsonReaderException and is skipped without logging.
        // One bad frame therefore puts nothing on the channel and raises no error event.
        try
        {
            JObject val = (JObject)JToken.Parse(text);
            messageChannel.Writer.TryWrite(new LoadRequest(val));
        }
        catch (JsonReaderException)
        {
        }
    }
}
