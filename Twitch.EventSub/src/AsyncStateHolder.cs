/*
 * Holds the state of one WebSocket connection and turns the socket's callbacks into events for
 * subscribers. The four public events keep their delegates in private fields and update them
 * without locks through compare-and-swap loops. When the socket closes, OnSocketClosed completes
 * the message channel's writer, reports a close status, detaches its socket handlers and clears
 * the socket field. Disconnect asks the socket to close normally, then disposes it, and swallows
 * any exception from either step.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using WebSocketSharp;
using System.Threading.Channels;
using System.Runtime.CompilerServices;
using Serilog;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using System.Reflection;

public partial class AsyncStateHolder
{
    private bool isClosing;
    private const string WebSocketUrl = "wss://eventsub.wss.twitch.tv/ws";

    protected static ILogger Logger2 => 
        Log.ForContext(
            Module.p<string>(-704795335), 
            Module.r<string>(-2074838905)
        );

    /// <summary>
    /// Set to null by OnSocketClosed, which is what IsConnected and Disconnect check.
    /// </summary>
    private WebSocketSharp.WebSocket webSocket;
    protected ClientContext Context;
    private CancellationTokenSource readCancellation;
    private Task readTask;
    private SessionInfo session;
    /// <summary>
    /// Its writer is completed when the socket closes, which ends any reader waiting on the
    /// channel.
    /// </summary>
    private Channel<ChannelMessage> messageChannel;
    private EventHandler openedHandler;
    private EventHandler closedHandler;
    private EventHandler<WebSocketCloseStatus> closeStatusHandler;
    private EventHandler<Exception> errorHandler;

    public event EventHandler Connected
    {
        add
        {
            // Lock-free add: read the current delegate, build the combined one, and publish it
            // only if the field still holds the value that was read. If another thread changed the
            // field in between, CompareExchange returns the newer value and the loop retries with
            // it, so no concurrent subscription is lost.
            EventHandler current = openedHandler, previous;
            do
            {
                previous = current;
                current = Interlocked.CompareExchange(
                    ref openedHandler,
                    (EventHandler)Delegate.Combine(previous, value),
                    previous
                );
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            // Same retry loop as add, using Delegate.Remove. Removing a handler that was never
            // added leaves the delegate unchanged, so the exchange still succeeds.
            EventHandler current = openedHandler, previous;
            do
            {
                previous = current;
                current = Interlocked.CompareExchange(
                    ref openedHandler,
                    (EventHandler)Delegate.Remove(previous, value),
                    previous
                );
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Backed by closedHandler, with the same compare-and-swap pattern as Connected.
    /// </summary>
    public event EventHandler Disconnected
    {
        add
        {
            EventHandler current = closedHandler, previous;
            do
            {
                previous = current;
                current = Interlocked.CompareExchange(
                    ref closedHandler,
                    (EventHandler)Delegate.Combine(previous, value),
                    previous
                );
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler current = closedHandler, previous;
            do
            {
                previous = current;
                current = Interlocked.CompareExchange(
                    ref closedHandler,
                    (EventHandler)Delegate.Remove(previous, value),
                    previous
                );
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Carries a WebSocketCloseStatus; its delegates live in closeStatusHandler.
    /// </summary>
    public event EventHandler<WebSocketCloseStatus> Closed
    {
        add
        {
            EventHandler<WebSocketCloseStatus> current = closeStatusHandler, previous;
            do
            {
                previous = current;
                current = Interlocked.CompareExchange(
                    ref closeStatusHandler,
                    (EventHandler<WebSocketCloseStatus>)Delegate.Combine(previous, value),
                    previous
                );
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<WebSocketCloseStatus> current = closeStatusHandler, previous;
            do
            {
                previous = current;
                current = Interlocked.CompareExchange(
                    ref closeStatusHandler,
                    (EventHandler<WebSocketCloseStatus>)Delegate.Remove(previous, value),
                    previous
                );
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Carries the exception; its delegates live in errorHandler.
    /// </summary>
    public event EventHandler<Exception> Faulted
    {
        add
        {
            EventHandler<Exception> current = errorHandler, previous;
            do
            {
                previous = current;
                current = Interlocked.CompareExchange(
                    ref errorHandler,
                    (EventHandler<Exception>)Delegate.Combine(previous, value),
                    previous
                );
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<Exception> current = errorHandler, previous;
            do
            {
                previous = current;
                current = Interlocked.CompareExchange(
                    ref errorHandler,
                    (EventHandler<Exception>)Delegate.Remove(previous, value),
                    previous
                );
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    private EventHandler<ChangedEvent> changedHandler;
    private EventHandler<UpdatedEvent> updatedHandler;
    private EventHandler<LoadedEvent> loadedHandler;
    private EventHandler<SavedEvent> savedHandler;
    private EventHandler<OpeningEvent> openingHandler;
    private EventHandler<ClosingEvent> closingHandler;
    private EventHandler<FaultedEvent> faultedHandler;
    private EventHandler<CompletedEvent> completedHandler;
    private EventHandler<StartedEvent> startedHandler;
    private EventHandler<StoppedEvent> stoppedHandler;
    private EventHandler<OpenedArgs2> openedHandler2;
    private EventHandler<ClosedArgs3> closedHandler2;
    private EventHandler<PollBeginEvent> savedHandler2;
    private EventHandler<PollProgressEvent> loadedHandler2;
    private EventHandler<PollEndedEvent> changedHandler2;
    private EventHandler<ResetArgs> resetHandler;
    private EventHandler<PollClosedEvent> startedHandler2;
    private EventHandler<PredictionLockScheduledEvent> stoppedHandler2;
    private EventHandler<PredictionProgressEvent> renamedHandler;
    private EventHandler<PredictionLockedEvent> movedHandler;
    private EventHandler<PredictionEnd> resizedHandler;
    private EventHandler<ValueChangedArgs> valueChangedHandler;
    private EventHandler<StartedArgs> startedHandler3;
    private EventHandler<StoppedArgs> stoppedHandler3;
    private EventHandler<OpenedArgs> openedHandler3;
    private EventHandler<ClosedArgs> closedHandler3;
    private EventHandler<SavedArgs> savedHandler3;
    private EventHandler<LoadedArgs2> loadedHandler3;
    private EventHandler<FaultedArgs> faultedHandler2;
    private EventHandler<CompletedArgs> completedHandler2;
    private EventHandler<RefreshedArgs> refreshedHandler;
    private EventHandler<ModeratorSessionEvent> cancelledHandler;
    private EventHandler<LoadedArgs> loadedHandler4;
    private EventHandler<SavedArgs2> savedHandler4;
    private EventHandler<FailedArgs> failedHandler;
    private EventHandler<ClearedEvent> clearedHandler;
    private EventHandler<UpdatedArgs> updatedHandler2;
    private EventHandler<RemovedArgs> removedHandler;
    private EventHandler<AddedArgs> addedHandler;
    private EventHandler<OpenedArgs3> openedHandler4;
    private EventHandler<ClosedArgs2> closedHandler4;
    private EventHandler<RefreshedArgs2> refreshedHandler2;

    /// <summary>
    /// True only when a socket exists and reports itself alive. Once OnSocketClosed nulls the
    /// field, this is false without touching any socket.
    /// </summary>
    public bool IsConnected => webSocket?.
        IsAlive == true;
    
    /// <summary>
    /// Only stores the context. No socket or channel is created here, so both fields are null right
    /// after construction.
    /// </summary>
    public AsyncStateHolder(ClientContext context)
    {
        Context = context;
    }

    private TimeSpan pingInterval = TimeSpan.FromSeconds(
        12
    );
    private CancellationTokenSource pingCancellation = new();
    /// <summary>
    /// Built once per instance at construction. It scans every type in every assembly loaded at
    /// that moment, keeps those in one namespace, and maps each simple type name to its Type.
    /// ToDictionary throws if two kept types share a name, even across assemblies.
    /// </summary>
    private readonly Dictionary<string, Type> typesByName = 
        AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(x => x.GetTypes(), (x, y) => new {
                Assembly = x, Type = y
            })
            .Where(x => x.Type.Namespace == Module.p<string>(631812735))
            .ToDictionary(
                keySelector: x => x.Type.Name,
                elementSelector: x => x.Type
            );

    /// <summary>
    /// Does nothing when there is no socket. Otherwise it requests a normal close and then disposes
    /// the socket. Any exception from either step is swallowed, so callers get no signal that
    /// closing failed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] 
    public void Disconnect()
    {
        if (webSocket is not null)
            try
            {
                webSocket.Close(
                    code: CloseStatusCode.Normal,
                    reason: Module.p<string>(-1029855445)
                );

                // Disposes the socket once if OnSocketClosed has not already cleared the field;
                // Disconnect does not wait for the close handler to run.
                ((IDisposable)webSocket)?.Dispose();
            }
            catch { }
    }

    private bool isStarted;
    private readonly List<MessageBase> subscriptions = new();
    /// <summary>
    /// An empty open handler, kept as a named method so OnSocketClosed can detach it with -=.
    /// </summary>
    private void OnOpened(object sender, EventArgs e)
    { }

    /// <summary>
    /// Runs when the socket closes. Completing the writer first lets channel readers take what is
    /// still buffered and then finish. The close status is reported next. All four handlers are
    /// detached before the field is cleared, so this instance stops reacting to a socket it no
    /// longer references.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] 
    private void OnSocketClosed(
        object sender,
        CloseEventArgs e
    )
    {
        messageChannel.Writer.Complete();

        // A clean close maps to NormalClosure. Any unclean close, for example a dropped connection
        // with WasClean false, maps to InternalServerError, whatever code the peer sent.
        OnClosedWithStatus(e.WasClean
            ? WebSocketCloseStatus.NormalClosure
            : WebSocketCloseStatus.InternalServerError
        );

        Logger2.Information(
            Module.p<string>(-932337412)
        );

        webSocket.OnOpen -= OnOpened;

        webSocket.OnError -= OnSocketError;

        webSocket.OnClose -= OnSocketClosed;

        webSocket.OnMessage -= OnMessageReceived;

        // Clearing the field makes IsConnected false and lets Disconnect skip its close call.
        webSocket = null;
    }

    /// <summary>
    /// Logs the socket error and then passes the exception on to OnError.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] 
    private void OnSocketError(
        object sender,
        WebSocketSharp.ErrorEventArgs e
    ) {
        // Uses the exception's message when there is one, and falls back to the event's own
        // Message when Exception is null.
        Logger2.Error(
            e.Exception,
            Module.r<string>(1565970744)
                + (e.Exception?.Message ?? e.Message)
                + Module.u<string>(-747844962)
        );

        // e.Exception can be null here, the case the fallback above handles, so OnError may
        // receive null.
        OnError(e.Exception);
    }

}
