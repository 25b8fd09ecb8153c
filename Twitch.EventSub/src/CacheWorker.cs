/*
 * Manages one WebSocket session and its many typed event-handler fields, which the public events
 * update without locks through AddHandler and RemoveHandler. The constructor scans the assembly
 * once to map message names to the types tagged with EventSubMessageAttribute. When the socket
 * closes, OnClosed completes the message channel, detaches the socket callbacks, cancels any
 * pending reconnect, clears the socket and reports the close status. OnError logs the failure and
 * forwards the exception, while ConnectAsync's result depends only on the client's token check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;
using WebSocketSharp;
using WebSocketCloseStatus = System.Net.WebSockets.WebSocketCloseStatus;

public partial class CacheWorker
{
    /// <summary>
    /// Each read calls Log.ForContext again, so the logger is built anew on every access and never
    /// cached.
    /// </summary>
    protected static ILogger Logger { [MethodImpl(MethodImplOptions.NoInlining)] get => Log.ForContext(Module.q<string>(181419653), Module.s<string>(99723160)); }

    private const string SocketUrl = "wss://eventsub.wss.twitch.tv/ws";

    private bool isStarting = false;

    private WebSocket socket = null;
    protected PageClient options;
    private CancellationTokenSource cancellationSource;
    private Task reconnectTask;
    private SessionInfo retryPolicy;
    /// <summary>
    /// OnClosed completes this channel's writer, so readers stop once they have drained any
    /// buffered items.
    /// </summary>
    private Channel<RequestContext> messageChannel;

    private EventHandler connectedHandler;
    private EventHandler disconnectedHandler;
    private EventHandler<WebSocketCloseStatus> closedHandler;
    private EventHandler<Exception> failedHandler;

    /// <summary>
    /// Filled once in the constructor and keyed by the MessageName of each tagged type's first
    /// EventSubMessageAttribute.
    /// </summary>
    private readonly Dictionary<string, Type> messageTypesByName;

    private EventHandler<ChannelUpdateArgs> sessionOpened;
    private EventHandler<ChannelFollowArgs> sessionClosed;
    private EventHandler<ChannelSubscribeArgs> messageReceived;
    private EventHandler<ChannelSubscriptionEndArgs> messageSent;
    private EventHandler<ModerationEventArgs> errorRaised;
    private EventHandler<ChannelSubscriptionMessageArgs> statusChanged;
    private EventHandler<ChannelCheerArgs> progressChanged;
    private EventHandler<ChannelRaidArgs> timedOut;
    private EventHandler<ChannelBanArgs> configChanged;
    private EventHandler<ChannelUnbanArgs> shuttingDown;
    private EventHandler<ChannelModeratorArgs> valueChanged;
    private EventHandler<ChannelPointRedeemArgs> closed;
    private EventHandler<ChannelPollBeginArgs> opened;
    private EventHandler<ChannelPollEndArgs> saved;
    private EventHandler<ChannelPredictionBeginArgs> loaded;
    private EventHandler<ChannelPredictionEndArgs> started;
    private EventHandler<ChannelHypeTrainBeginArgs> stopped;
    private EventHandler<ChannelHypeTrainEndArgs> reset;
    private EventHandler<FailedArgs> failed;
    private EventHandler<CompletedArgs> completed;
    private EventHandler<EventPayload1> openedHandlers;
    private EventHandler<EventPayload2> closedHandlers;
    private EventHandler<ChatMessageArgs> updatedHandlers;
    private EventHandler<ChatNotificationArgs> refreshedHandlers;
    private EventHandler<ChatClearArgs> startedHandlers;
    private EventHandler<ChatMessageDeleteArgs> stoppedHandlers;
    private EventHandler<ChatUserClearArgs> failedHandlers;
    private EventHandler<EventPayload8> completedHandlers;
    private EventHandler<ChannelShoutoutArgs> connectedHandlers;
    private EventHandler<AdBreakBeginArgs> disconnectedHandlers;
    private EventHandler<GoalBeginArgs> startedHandler;
    private EventHandler<EventPayload3> stoppedHandler;
    private EventHandler<ChannelFollowV2Args> dataReceivedHandler;
    private EventHandler<ChannelCharityDonationArgs> errorRaisedHandler;
    private EventHandler<ChannelCharityProgressArgs> connectedHandler2;
    private EventHandler<EventPayload4> disconnectedHandler2;
    private EventHandler<ExtensionTransactionArgs> pausedHandler;
    private EventHandler<ChannelUpdateV2Args> resumedHandler;
    private EventHandler<ChannelVipAddArgs> flushedHandler;
    private EventHandler<ChannelVipRemoveArgs> resetHandler;
    private EventHandler<EventPayload5> stateChangedHandler;
    private EventHandler<ChannelUnbanRequestArgs> messageReceivedHandler;

    private bool isDisposed;

    /// <summary>
    /// False both before a socket exists and after OnClosed sets the socket back to null.
    /// </summary>
    public bool IsConnected => socket != null && socket.ReadyState == WebSocketState.Open;

    /// <summary>
    /// Each public event goes through AddHandler and RemoveHandler, so concurrent subscribers
    /// cannot overwrite each other's handlers.
    /// </summary>
    public event EventHandler Connected3
    {
        add { AddHandler(ref connectedHandler, value); }
        remove { RemoveHandler(ref connectedHandler, value); }
    }

    public event EventHandler Disconnected2
    {
        add { AddHandler(ref disconnectedHandler, value); }
        remove { RemoveHandler(ref disconnectedHandler, value); }
    }

    public event EventHandler<WebSocketCloseStatus> Closed2
    {
        add { AddHandler(ref closedHandler, value); }
        remove { RemoveHandler(ref closedHandler, value); }
    }

    public event EventHandler<Exception> ErrorOccurred
    {
        add { AddHandler(ref failedHandler, value); }
        remove { RemoveHandler(ref failedHandler, value); }
    }

    private TimeSpan reconnectDelay = TimeSpan.FromSeconds(15);
    private CancellationTokenSource cancellation = new CancellationTokenSource();
    private readonly List<NodeBase> subscriptionRequests = new List<NodeBase>();

    public CacheWorker(PageClient client)
    {
        options = client;
        // GetCustomAttributes is called with inherit set to true, so subclasses of a tagged type
        // also match. If two types share a MessageName, ToDictionary throws ArgumentException and
        // the constructor fails.
        messageTypesByName = typeof(CacheWorker).Assembly.GetTypes()
            .Select(t => new { Type = t, Attributes = t.GetCustomAttributes(typeof(EventSubMessageAttribute), true) })
            .Where(x => x.Attributes.Length > 0)
            .ToDictionary(x => ((EventSubMessageAttribute)x.Attributes[0]).MessageName, x => x.Type);
    }

    /// <summary>
    /// The loop combines the handler with the field value it last read and stores the result only
    /// if the field still holds that value. If another thread changed the field in between,
    /// CompareExchange returns the newer delegate and the loop retries with it. When the field
    /// starts as null, Delegate.Combine simply returns the new handler.
    /// </summary>
    private static void AddHandler<T>(ref T field, T value) where T : class
    {
        T current = field;
        T previous;
        do
        {
            previous = current;
            var combined = (T)(object)Delegate.Combine((Delegate)(object)previous, (Delegate)(object)value);
            current = Interlocked.CompareExchange(ref field, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Uses the same retry loop as AddHandler. Delegate.Remove removes the last matching
    /// occurrence, leaves the field unchanged if the handler is absent, and yields null when the
    /// last handler is removed.
    /// </summary>
    private static void RemoveHandler<T>(ref T field, T value) where T : class
    {
        T current = field;
        T previous;
        do
        {
            previous = current;
            var remaining = (T)(object)Delegate.Remove((Delegate)(object)previous, (Delegate)(object)value);
            current = Interlocked.CompareExchange(ref field, remaining, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Returns false when options.IsTokenValid reports an invalid token, and true otherwise.
    /// </summary>
    public async Task<bool> ConnectAsync()
    {
        var isTokenValid = await options.IsTokenValid();
        if (!isTokenValid)
        {
            return false;
        }

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CloseSocket()
    {
        // Returns early when there is no socket, for example after OnClosed has cleared it.
        if (socket == null)
        {
            return;
        }

        // Any exception from closing or disposing the socket is swallowed, so the caller never
        // sees a failure.
        try
        {
            socket.Close(CloseStatusCode.Normal, "");
            var current = socket;
            if (current != null)
            {
                ((IDisposable)current).Dispose();
            }
        }
        catch {
            // ignored
        }
    }

    private void OnOpened(object sender, EventArgs e)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnClosed(object sender, CloseEventArgs e)
    {
        // Completing the channel first lets readers finish. The null-conditional covers a channel
        // that was never created.
        messageChannel?.Writer.Complete();

        // Each detach sits in its own try block, so one failure does not stop the others from
        // running.
        try
        { socket.OnMessage -= OnMessage; }
        catch { /* ignored */ }

        try
        { socket.OnError -= OnError; }
        catch { /* ignored */ }

        // Cancels only when a reconnect task exists.
        if (reconnectTask != null)
            cancellation.Cancel();

        try
        { socket.OnOpen -= OnOpened; }
        catch { /* ignored */ }

        try
        { socket.OnClose -= OnClosed; }
        catch { /* ignored */ }

        Logger.Debug(Module.q<string>(-498549898));

        // After this, IsConnected is false and CloseSocket does nothing.
        socket = null;

        // A clean close maps to NormalClosure, and any other close maps to InternalServerError.
        RaiseClosed(e.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnError(object sender, ErrorEventArgs e)
    {
        // Logs the exception's message, or e.Message when the exception is null.
        Logger.Error(e.Exception, Module.o<string>(432959059) + (e.Exception?.Message ?? e.Message) + Module.p<string>(1760155645));
        // The exception passed on may be null.
        RaiseFailed(e.Exception);
    }
}
