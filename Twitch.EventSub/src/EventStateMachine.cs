/*
 * Holds the state of a WebSocket event client: the socket, a message channel, handler delegates
 * and a map from message names to types. The constructor scans every loaded assembly once for
 * types marked with MessageTypeAttribute. StartAsync returns at once if the socket is alive and
 * otherwise awaits ConnectAsync. Four public events use lock-free compare-exchange accessors over
 * private delegate fields. When the socket closes, the close handler completes the channel writer,
 * detaches from the socket, drops it and reports a close status, while socket errors are logged
 * and passed to RaiseError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Serilog;
using WebSocketSharp;
using WebSocket = WebSocketSharp.WebSocket;

/// <summary>
///     Twitch EventSub client for consuming events over a WebSocket.
/// </summary>
public partial class EventStateMachine
{
    /// <summary>
    ///     Twitch EventSub WebSocket URI.
    /// </summary>
#pragma warning disable 1591
    private const string EventSubUrl = "wss://eventsub-beta.wss.twitch.tv/ws";
#pragma warning restore 1591

    private bool isClosing;
    private WebSocket socket;
    protected ITwitchApi config;
    private CancellationTokenSource cancellationSource;
    private Task delayTask;
    private ISessionState session;
    private Channel<JsonMessage> messageChannel;
    /// <summary>
    /// Backing delegates for the Connected2 and Disconnected events; like closedHandler2 and
    /// errorHandler, they change only through the compare-exchange loops in the event accessors.
    /// </summary>
    private EventHandler connectedHandler;
    private EventHandler closedHandler;
    private EventHandler<WebSocketCloseStatus> closedHandler2;
    private EventHandler<Exception> errorHandler;
    /// <summary>
    /// Maps the Name of each type's MessageTypeAttribute to that type; filled once in the
    /// constructor and never replaced.
    /// </summary>
    private readonly Dictionary<string, Type> typeCache;
    private EventHandler<StartedEventArgs> messageHandler;
    private EventHandler<StoppedEventArgs> stoppedHandler;
    private EventHandler<PausedEventArgs> keepAliveHandler;
    private EventHandler<ResumedEventArgs> resumedHandler;
    private EventHandler<ConnectedEventArgs> connectedHandler2;
    private EventHandler<DisconnectedEventArgs> disconnectedHandler;
    private EventHandler<UpdatedEventArgs> notificationHandler;
    private EventHandler<SavedEventArgs> savedHandler;
    private EventHandler<LoadedEventArgs> loadedHandler;
    private EventHandler<ClosedEventArgs2> closedHandler3;
    private EventHandler<PayloadOne> firstHandler;
    private EventHandler<PayloadTwo> rateLimitHandler;
    private EventHandler<PayloadThree> latencyHandler;
    private EventHandler<PayloadFour> fourthHandler;
    private EventHandler<PayloadFive> fifthHandler;
    private EventHandler<PayloadSix> sixthHandler;
    private EventHandler<PayloadSeven> seventhHandler;
    private EventHandler<PayloadEight> eighthHandler;
    private EventHandler<PayloadNine> authHandler;
    private EventHandler<PayloadTen> tenthHandler;
    private EventHandler<PayloadEleven> channelHandler;
    private EventHandler<StateChangedArgs> stateChanged;
    private EventHandler<ErrorRaisedArgs> errorRaised;
    private EventHandler<DataReceivedArgs> dataReceived;
    private EventHandler<ConnectionClosedArgs> connectionClosed;
    private EventHandler<MessageSentArgs> messageSent;
    private EventHandler<ProgressChangedArgs> hypeTrainHandler;
    private EventHandler<SessionStartedArgs> sessionStarted;
    private EventHandler<SessionEndedArgs> cheerHandler;
    private EventHandler<TimedOutArgs> rewardHandler;
    private EventHandler<ResultReadyArgs> moderationHandler;
    private EventHandler<ItemRemovedArgs> chatHandler;
    private EventHandler<StatusEventArgs> statusChangedHandler;
    private EventHandler<DataEventArgs> bitsHandler;
    private EventHandler<ClosedEventArgs> clipHandler;
    private bool isConnecting;

    /// <summary>
    ///     Logger for the EventSub only.
    /// </summary>
    protected static ILogger Logger
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // Builds a new Serilog logger with one extra context property on every read, with
            // destructuring off, so the value is logged as a plain scalar.
            return Log.ForContext(Module.q<string>(-1854007332), Module.r<string>(-1522006605), false);
        }
    }

    /// <summary>
    ///     Returns <see langword="true" /> if the WebSocket connection has been established, otherwise
    ///     <see langword="false" />.
    /// </summary>
    public bool IsConnected
    {
        get
        {
            // Copying the field to a local means a concurrent close that sets socket to null
            // between the null check and IsAlive cannot cause a null dereference here.
            var _ = this.socket;
            return _ != null && _.IsAlive;
        }
    }

    public event EventHandler Connected2
    {
        add
        {
            // Lock-free subscribe: combine with the last seen value and swap only if the field
            // still holds it; otherwise retry with the value CompareExchange returned. If two
            // threads add at once, one swap fails, it loops with the other's result, and neither
            // handler is lost.
            EventHandler current = this.connectedHandler;
            EventHandler previous;
            do
            {
                previous = current;
                var combined = (EventHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref this.connectedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            // Same retry loop for removal; removing a handler that is not subscribed leaves the
            // list unchanged, and the loop still ends after one pass.
            EventHandler current = this.connectedHandler;
            EventHandler previous;
            do
            {
                previous = current;
                var reduced = (EventHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref this.connectedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    public event EventHandler Disconnected
    {
        add
        {
            // Same compare-exchange pattern as Connected2, applied to closedHandler.
            EventHandler current = this.closedHandler;
            EventHandler previous;
            do
            {
                previous = current;
                var combined = (EventHandler)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref this.closedHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler current = this.closedHandler;
            EventHandler previous;
            do
            {
                previous = current;
                var reduced = (EventHandler)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref this.closedHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    public event EventHandler<WebSocketCloseStatus> Closed2
    {
        add
        {
            // Same compare-exchange pattern, applied to closedHandler2, which carries the close
            // status.
            EventHandler<WebSocketCloseStatus> current = this.closedHandler2;
            EventHandler<WebSocketCloseStatus> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<WebSocketCloseStatus>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref this.closedHandler2, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<WebSocketCloseStatus> current = this.closedHandler2;
            EventHandler<WebSocketCloseStatus> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<WebSocketCloseStatus>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref this.closedHandler2, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    public event EventHandler<Exception> Faulted
    {
        add
        {
            // Same compare-exchange pattern, applied to errorHandler, which carries the exception.
            EventHandler<Exception> current = this.errorHandler;
            EventHandler<Exception> previous;
            do
            {
                previous = current;
                var combined = (EventHandler<Exception>)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref this.errorHandler, combined, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
        remove
        {
            EventHandler<Exception> current = this.errorHandler;
            EventHandler<Exception> previous;
            do
            {
                previous = current;
                var reduced = (EventHandler<Exception>)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref this.errorHandler, reduced, previous);
            }
            while (!ReferenceEquals(current, previous));
        }
    }

    /// <summary>
    /// Reconnect delay of 12 seconds.
    /// </summary>
    private TimeSpan reconnectDelay = TimeSpan.FromSeconds(12d);

    /// <summary>
    ///     CancellationTokenSource for stopping the reconnect timer.
    /// </summary>
    private CancellationTokenSource delayCancellation = new CancellationTokenSource();

    private readonly List<EventSubSubscription> subscriptions = new List<EventSubSubscription>();

    public EventStateMachine(ITwitchApi client) : base()
    {
        this.config = client;

        // Enumerates every type in every loaded assembly; only the type's own attribute counts,
        // because inherit is false, and only the first attribute found is used. Two types with the
        // same Name make ToDictionary throw ArgumentException, and an assembly whose types fail to
        // load makes GetTypes throw, so either fault stops construction.
        this.typeCache = (from _ in (from asm in AppDomain.CurrentDomain.GetAssemblies()
                                     from type in asm.GetTypes()
                                     select new { asm, type })
                          let att = _.type.GetCustomAttributes(typeof(MessageTypeAttribute), false)
                          where att.Length > 0
                          select new { type = _.type, att })
                         .ToDictionary(_ => ((MessageTypeAttribute)_.att[0]).Name, _ => _.type);
    }

    /// <summary>
    ///     Connect to the Twitch EventSub WebSocket server.
    /// </summary>
    public async Task<bool> StartAsync()
    {
        // Short-circuit: an alive socket yields true with no new connection; otherwise the result
        // is whatever ConnectAsync returns.
        return this.IsConnected
               ||
               await this.ConnectAsync();
    }

    /// <summary>
    /// Clean up the WebSocket before shutting down.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Disconnect()
    {
        // Nothing happens when no socket exists. Exceptions from Close or Dispose are swallowed,
        // and the socket field is not reset here.
        if (this.socket != null)
        {
            try
            {
                this.socket.Close(CloseStatusCode.Normal, Module.r<string>(-1507462488));

                ((IDisposable)this.socket)?.Dispose();
            }
            catch
            {
            }
        }
    }

    #region Events
    private void OnSocketOpened(
        object sender,
        EventArgs stateChangeEvent)
    {
    }

    /// <summary>
    ///     Handles the closing of the WebSocket.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSocketClosed(
        object sender,
        CloseEventArgs eventSubscription)
    {
        // Calling Complete() here ensures that consumers of the events
        // are notified when the client begins the shutdown process.
        this.messageChannel.Writer.Complete();

        // Detaches all four handlers before dropping the reference, so the discarded socket no
        // longer calls back into this instance. This step needs socket to still be set when the
        // close event arrives, and it needs messageChannel to have been created.
        this.socket.OnOpen -= this.OnSocketOpened;
        this.socket.OnClose -= this.OnSocketClosed;
        this.socket.OnError -= this.OnSocketError;
        this.socket.OnMessage -= this.OnMessage;
        this.socket = null;

        Logger.Debug(Module.s<string>(-424838190));
        // Only two statuses are reported: a clean close maps to NormalClosure and anything else to
        // InternalServerError, so the server's actual close code is not passed on. For example, a
        // server close that is not clean is reported as InternalServerError.
        this.RaiseClosing(
            eventSubscription.WasClean
                ? WebSocketCloseStatus.NormalClosure
                : WebSocketCloseStatus.InternalServerError);
    }

    /// <summary>
    ///     Handle errors that occur when polling the WebSocket for new notifications.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSocketError(
        object sender,
        ErrorEventArgs ex)
    {
        // The log text prefers the exception's message and falls back to the event's own Message
        // when Exception is null.
        Logger.
            Error(
                ex.Exception,
                Module.p<string>(1178364467)
                + (ex.Exception?.Message
                   ??
                   ex.Message)
                + Module.u<string>(1846051287)
            );

        // The exception passed on may be null when the error event carried only a message.
        this.RaiseError(ex.Exception);
    }
    #endregion
}
