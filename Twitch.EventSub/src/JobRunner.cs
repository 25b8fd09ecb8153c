/*
 * Keeps one WebSocketSharp connection to the Twitch EventSub endpoint and exposes its lifecycle as
 * .NET events. Subscribers attach through custom event accessors that update the backing delegates
 * without locks. The socket callbacks report closure and errors through RaiseClosed and
 * RaiseFailed. When the socket closes, OnSocketClosed tears down shared state in a fixed order: it
 * completes the message channel, cancels the cancellation source, detaches its own handlers and
 * clears the socket field, which IsConnected and Disconnect both read. A table built by reflection
 * maps attribute-derived names to message types in the assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using Twitch.Common;
using Twitch.Common.Interfaces;
using WebSocketSharp;
using WebSocket = WebSocketSharp.WebSocket;

public partial class JobRunner
{
    private const string EventSubUrl = "wss://eventsub.wss.twitch.tv/ws";
    private bool isStarted;
    /// <summary>
    /// Current connection, which OnSocketClosed sets to null; IsConnected, Disconnect and
    /// OnSocketClosed copy it to a local before testing it.
    /// </summary>
    private WebSocket socket;
    protected SyncClient host;

    private CancellationTokenSource cancellationSource;

    private Task connectTask;

    private ReconnectInfo? reconnectState;
    /// <summary>
    /// Writer is completed by OnSocketClosed when the socket closes.
    /// </summary>
    private Channel<ChannelMessage> messageChannel;
    protected static ILogger Logger
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // Builds a new contextual logger on each access and tags every entry with this
            // SourceContext value; the false argument tells Serilog not to destructure the value.
            return Log.ForContext("SourceContext", "Twitch.EventSub.Client", false);
        }
    }
    public bool IsConnected
    {
        get
        {
            // Read the field once, because OnSocketClosed may set it to null on another thread
            // between the null check and the IsAlive call.
            WebSocket? currentSocket = socket;
            if (currentSocket == null)
            {
                return false;
            }
            return currentSocket.IsAlive;
        }
    }
    public event EventHandler? Opened2
    {
        add
        {
            EventHandler? eventHandler = connectedHandler;
            EventHandler eventHandler2;
            // Lock-free update: CompareExchange stores the combined delegate only if the field
            // still holds the snapshot. If another thread changed the field in the meantime, the
            // returned value differs and the loop retries on that newer delegate. For example, two
            // concurrent adds both read null; one wins, and the other retries and combines onto
            // the winner's delegate.
            do
            {
                eventHandler2 = eventHandler;
                EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler>(ref connectedHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler? eventHandler = connectedHandler;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                // Delegate.Remove returns the list unchanged when value is absent and returns null
                // once the last handler is removed, so the field can become null again.
                EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler>(ref connectedHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    private EventHandler connectedHandler;

    /// <summary>
    /// Same compare-and-swap pattern as Opened2, backed by disconnectedHandler.
    /// </summary>
    public event EventHandler? Reconnected
    {
        add
        {
            EventHandler eventHandler = disconnectedHandler;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler eventHandler3 = (EventHandler)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler>(ref disconnectedHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler? eventHandler = disconnectedHandler;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler eventHandler3 = (EventHandler)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler>(ref disconnectedHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }
    private EventHandler disconnectedHandler;

    /// <summary>
    /// Same compare-and-swap pattern, backed by closeStatusHandler and carrying a
    /// WebSocketCloseStatus.
    /// </summary>
    public event EventHandler<WebSocketCloseStatus>? Disconnected
    {
        add
        {
            EventHandler<WebSocketCloseStatus> eventHandler = closeStatusHandler;
            EventHandler<WebSocketCloseStatus> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<WebSocketCloseStatus> eventHandler3 = (EventHandler<WebSocketCloseStatus>)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<WebSocketCloseStatus>>(ref closeStatusHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<WebSocketCloseStatus>? eventHandler = closeStatusHandler;
            EventHandler<WebSocketCloseStatus> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<WebSocketCloseStatus> eventHandler3 = (EventHandler<WebSocketCloseStatus>)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<WebSocketCloseStatus>>(ref closeStatusHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }
    private EventHandler<WebSocketCloseStatus> closeStatusHandler;

    private EventHandler<Exception> errorHandler;

    /// <summary>
    /// Same compare-and-swap pattern, backed by errorHandler.
    /// </summary>
    public event EventHandler<Exception>? ErrorOccurred
    {
        add
        {
            EventHandler<Exception>? eventHandler = errorHandler;
            EventHandler<Exception> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<Exception> eventHandler3 = (EventHandler<Exception>)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<Exception>>(ref errorHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<Exception>? eventHandler = errorHandler;
            EventHandler<Exception> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<Exception> eventHandler3 = (EventHandler<Exception>)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange<EventHandler<Exception>>(ref errorHandler, eventHandler3, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }
    private TimeSpan keepAliveTimeout = TimeSpan.FromSeconds(15.0);

    /// <summary>
    /// Created eagerly, so OnSocketClosed can cancel it even if no connection was ever made.
    /// </summary>
    private CancellationTokenSource? cancellation = new CancellationTokenSource();

    /// <summary>
    /// Scans every type in this assembly, pairs each type with its attributes, keeps the pairs that
    /// pass HasAttributes, and keys the result by GetFirstAttributeName with GetPairType as the
    /// value. Because this is an instance initializer, the scan runs on every construction.
    /// ToDictionary throws ArgumentException if two types produce the same name.
    /// </summary>
    private readonly Dictionary<string, Type> messageTypes = Enumerable.ToDictionary<TypeAttributePair<Type, object[]>, string, Type>(Enumerable.Where<TypeAttributePair<Type, object[]>>(Enumerable.Select<Type, TypeAttributePair<Type, object[]>>(typeof(JobRunner).Assembly.GetTypes(), AttributeLookup.Instance.CreatePair), AttributeLookup.Instance.HasAttributes), AttributeLookup.Instance.GetFirstAttributeName, AttributeLookup.Instance.GetPairType);
    private EventHandler<NotifiedArgs> notified;
    private EventHandler<RefreshedArgs2> refreshed;
    private EventHandler<ClearedEventArgs> cleared;
    private EventHandler<DispatchedArgs> dispatched;
    private EventHandler<FlushedArgs> flushed;
    private EventHandler<ReadyArgs> ready;
    private EventHandler<FaultedArgs> faulted;
    private EventHandler<ResumedArgs> resumed;
    private EventHandler<SuspendedArgs> suspended;
    private EventHandler<ReleasedArgs> released;
    private EventHandler<OpenedEventArgs> openedHandler;
    private EventHandler<ClosedEventArgs> closedHandler;
    private EventHandler<StartedEventArgs> startedHandler;
    private EventHandler<StoppedEventArgs> stoppedHandler;
    private EventHandler<PausedEventArgs> pausedHandler;
    private EventHandler<ResumedEventArgs> resumedHandler;
    private EventHandler<FailedEventArgs> failedHandler;
    private EventHandler<CompletedEventArgs> completedHandler;
    private EventHandler<UpdatedEventArgs> updatedHandler;
    private EventHandler<ResetEventArgs> resetHandler;
    private EventHandler<OpenedArgs> openedHandler2;
    private EventHandler<ClosedArgs> closedHandler2;
    private EventHandler<UpdatedArgs> updatedHandler2;
    private EventHandler<RefreshedArgs3> refreshedHandler;
    private EventHandler<StartedArgs> startedHandler2;
    private EventHandler<StoppedArgs> stoppedHandler2;
    private EventHandler<SavedArgs> savedHandler;
    private EventHandler<DeletedArgs> deletedHandler;
    private EventHandler<LoadedArgs> loadedHandler;
    private EventHandler<ClearedArgs> clearedHandler;
    private EventHandler<DataLoadedArgs> dataLoadedHandler;
    private EventHandler<StateChangedArgs> stateChangedHandler;
    private EventHandler<ErrorRaisedArgs> errorRaisedHandler;
    private EventHandler<ProgressUpdatedArgs> progressUpdatedHandler;
    private EventHandler<ItemAddedArgs> itemAddedHandler;
    private EventHandler<ItemRemovedArgs> itemRemovedHandler;
    private EventHandler<ValueChangedArgs> valueChangedHandler;
    private EventHandler<SessionClosedArgs> sessionClosedHandler;
    private EventHandler<RefreshedArgs> refreshedHandler2;
    private EventHandler<CompletedArgs> completedHandler2;
    private EventHandler<StateChangedArgs2> stateChangedHandler2;
    private EventHandler<DisconnectedArgs> disconnectedEventHandler;

    private readonly List<EntryBase> subscriptions;

    private bool disposed;

    /// <summary>
    /// Stores the client as host and starts with an empty subscription list; no connection is
    /// opened here.
    /// </summary>
    public JobRunner(SyncClient client)
    {
        host = client;
        subscriptions = new List<EntryBase>();
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Disconnect()
    {
        // Returns at once when there is no socket, for example after OnSocketClosed has cleared
        // it.
        WebSocket? currentSocket = socket;
        if (currentSocket == null)
        {
            return;
        }
        // Closes with a normal status code and a fixed reason, then disposes the socket. Any
        // exception from either step is swallowed, so Disconnect never throws to its caller.
        try
        {
            currentSocket.Close(CloseStatusCode.Normal, "Client closed connection");
            (socket as IDisposable)?.Dispose();
        }
        catch { }
    }
    private void OnSocketOpened(object? sender, EventArgs? e)
    {
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSocketClosed(object? sender, CloseEventArgs? e)
    {
        // Completing the writer lets readers of the channel drain what is left and then finish.
        Channel<ChannelMessage>? channel = messageChannel;
        if (channel != null)
        {
            channel.Writer.Complete();
        }
        // Signals any work observing this token to stop now that the connection is gone.
        CancellationTokenSource? currentCancellation = cancellation;
        if (currentCancellation != null)
        {
            currentCancellation.Cancel();
        }
        // Unhooks all four handlers, so the closed socket object can no longer call back into this
        // instance.
        WebSocket? currentSocket = socket;
        if (currentSocket != null)
        {
            currentSocket.OnOpen          -= new EventHandler(OnSocketOpened);
            currentSocket.OnClose         -= new EventHandler<CloseEventArgs>(OnSocketClosed);
            currentSocket.OnMessage       -= new EventHandler<MessageEventArgs>(OnSocketMessage);
            currentSocket.OnError         -= new EventHandler<ErrorEventArgs>(OnSocketError);
        }
        // From here on IsConnected returns false and Disconnect does nothing.
        socket = null;
        Logger.Debug("WebSocket closed");
        // A clean close maps to NormalClosure. Anything else, for example an abrupt drop where
        // WasClean is false, is reported as InternalServerError.
        RaiseClosed(e!.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSocketError(object? sender, ErrorEventArgs? e)
    {
        // Prefers the exception's message and falls back to the event's own text when Exception is
        // null; RaiseFailed still receives e.Exception, which may be null.
        Exception? exception = e!.Exception;
        string message = exception?.Message ?? e.Message;
        Logger.Error(exception, "A web socket error occurred: " + message);
        RaiseFailed(e.Exception);
    }
}
