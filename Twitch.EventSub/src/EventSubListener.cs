/*
 * Keeps one WebSocketSharp connection to the EventSub websocket endpoint and turns its callbacks
 * into the listener's public events. ConnectAsync drops any earlier socket and opens a new one. It
 * hooks OnError, OnClose and OnMessageReceived, waits for the connection, then starts
 * ProcessEventsAsync on the thread pool under a fresh connectionCts. The socket field is shared
 * between ConnectAsync, Disconnect and OnClose. OnClose completes the message channel, cancels
 * cancellationSource, unhooks the handlers and clears the socket before raising Closed. The
 * constructor fills typeCache once, keyed by the first attribute name of each attributed type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Common;
using Common.Extensions;
using Common.Twitch;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Twitch.Api;
using WebSocketSharp;

using WebSocket = WebSocketSharp.WebSocket;

public partial class EventSubListener
{
    private const string EventSubUrl = "wss://eventsub.wss.twitch.tv/ws";

    private bool isRunning;
    private WebSocket socket;
    protected TwitchApiClient ApiClient;

    private CancellationTokenSource connectionCts;
    private Task receiveTask;

    /// <summary>
    /// Replaced with a new SessionInfo on every ConnectAsync, so session data from an earlier
    /// connection is not carried over.
    /// </summary>
    private SessionInfo options;
    
    /// <summary>
    /// May still be null when OnClose runs, hence the null-conditional completion there.
    /// </summary>
    private Channel<JsonMessage> messageChannel;

    /// <summary>
    /// Private backing delegates for the custom event accessors below; the accessors only combine
    /// or remove handlers on these fields.
    /// </summary>
    private EventHandler opened;
    private EventHandler connected;
    private EventHandler<WebSocketCloseStatus> closeStatusHandler;
    private EventHandler<Exception> failureHandler;
    
    public event EventHandler Opened2
    {
        add { opened += value; }
        remove { opened -= value; }
    }

    public event EventHandler Connected
    {
        add { connected += value; }
        remove { connected -= value; }
    }

    public event EventHandler<WebSocketCloseStatus> Closed
    {
        add { closeStatusHandler += value; }
        remove { closeStatusHandler -= value; }
    }

    public event EventHandler<Exception> ExceptionOccured
    {
        add { failureHandler += value; }
        remove { failureHandler -= value; }
    }
    
    /// <summary>
    /// False both before the first connect and after OnClose has set socket to null.
    /// </summary>
    public bool IsConnected => socket?.IsAlive == true;
    
    /// <summary>
    /// Maps the websocket message names to System.Type..
    /// </summary>
    private readonly Dictionary<string, Type> typeCache;

    private EventHandler<ChannelUpdatePayload> channelUpdateHandler;
    private EventHandler<ChannelFollowPayload> channelFollowHandler;
    private EventHandler<ChannelSubscribePayload> channelSubscribeHandler;
    private EventHandler<ChannelCheerPayload> channelCheerHandler;
    private EventHandler<ChannelRaidPayload> channelRaidHandler;
    private EventHandler<ChannelPointsRedeemPayload> channelPointsRedeemHandler;
    private EventHandler<ChannelPollBeginPayload> channelPollBeginHandler;
    private EventHandler<ChannelPollProgressPayload> channelPollProgressHandler;
    private EventHandler<ChannelPollEndPayload> channelPollEndHandler;
    private EventHandler<CancelledArgs> cancelledHandler;
    private EventHandler<ChannelPredictionProgressPayload> channelPredictionProgressHandler;
    private EventHandler<ChannelPredictionLockPayload> channelPredictionLockHandler;
    private EventHandler<ChannelPredictionEndPayload> channelPredictionEndHandler;
    private EventHandler<FourthEventArgs> fourthHandler;
    private EventHandler<FifthEventArgs> fifthHandler;
    private EventHandler<ChannelHypeTrainBeginPayload> channelHypeTrainBeginHandler;
    private EventHandler<ChannelHypeTrainProgressPayload> channelHypeTrainProgressHandler;
    private EventHandler<ChannelHypeTrainEndPayload> channelHypeTrainEndHandler;
    private EventHandler<ChannelGoalBeginPayload> channelGoalBeginHandler;
    private EventHandler<ChannelGoalProgressPayload> channelGoalProgressHandler;
    private EventHandler<ChangedArgs> changedHandler;
    private EventHandler<ChannelAdBreakBeginPayload> channelAdBreakBeginHandler;
    private EventHandler<ChannelChatMessagePayload> channelChatMessageHandler;
    private EventHandler<ChannelChatClearPayload> channelChatClearHandler;
    private EventHandler<ChannelChatNotificationPayload> channelChatNotificationHandler;
    private EventHandler<ChannelBanPayload> channelBanHandler;
    private EventHandler<ChannelUnbanPayload> channelUnbanHandler;
    private EventHandler<ChannelModeratorAddPayload> channelModeratorAddHandler;
    private EventHandler<ChannelModeratorRemovePayload> channelModeratorRemoveHandler;
    private EventHandler<ChannelVipAddPayload> channelVipAddHandler;
    private EventHandler<ChannelVipRemovePayload> channelVipRemoveHandler;
    private EventHandler<ChannelSubscriptionGiftPayload> channelSubscriptionGiftHandler;
    private EventHandler<ChannelSubscriptionMessagePayload> channelSubscriptionMessageHandler;
    private EventHandler<ChannelShieldModeBeginPayload> channelShieldModeBeginHandler;
    private EventHandler<ChannelShieldModeEndPayload> channelShieldModeEndHandler;
    private EventHandler<ChannelShoutoutCreatePayload> channelShoutoutCreateHandler;
    private EventHandler<ChannelShoutoutReceivePayload> channelShoutoutReceiveHandler;
    private EventHandler<ChannelCharityDonatePayload> channelCharityDonateHandler;
    private EventHandler<ChannelCharityProgressPayload> channelCharityProgressHandler;
    private EventHandler<CancelledArgs2> cancelledHandler2;
    private EventHandler<FailedArgs> failedHandler;

    private bool isDisposed;

    protected static Serilog.ILogger Log =>
        Serilog.Log.ForContext(Serilog.Core.Constants.SourceContextPropertyName, nameof(EventSubListener), false);

    /// <summary>
    /// Defaults to 15 seconds.
    /// </summary>
    private TimeSpan keepAliveTimeout = TimeSpan.FromSeconds(15d);
    /// <summary>
    /// Created once with the listener and cancelled by OnClose, unlike connectionCts, which
    /// ConnectAsync replaces on each connect.
    /// </summary>
    private CancellationTokenSource cancellationSource = new CancellationTokenSource();
    private readonly List<SubscriptionBase> subscriptions2 = new List<SubscriptionBase>();

    public EventSubListener(TwitchApiClient apiClient)
    {
        ApiClient = apiClient;
        // ToDictionary throws ArgumentException if two scanned types report the same first
        // attribute name, so a duplicate name makes the constructor itself fail.
        typeCache = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(AttributeTypeScanner.Instance.GetTypesFromAssembly, AttributeTypeScanner.Instance.CreatePair)
            .Select(AttributeTypeScanner.Instance.CreateAttributed)
            .Where(AttributeTypeScanner.Instance.HasAttributes)
            .ToDictionary(AttributeTypeScanner.Instance.GetFirstAttributeName, AttributeTypeScanner.Instance.GetAttributedType);
    }

    public async Task<bool> ConnectAsync()
    {
        // Skips reconnecting if the current socket is still alive, returning true without touching
        // any state.
        if (IsConnected) return true;

        // Tears down any previous socket before a new one is assigned to the shared field.
        await CloseSocketAsync();

        isRunning = false;
        options = new SessionInfo();

        var ws = new WebSocket(EventSubUrl);
        socket = ws;

        ws.OnError += OnError;
        ws.OnClose += OnClose;
        ws.OnMessage += OnMessageReceived;

        ws.Connect();
        // Waits at most 20000 ms. The receive task is started even if the socket never comes up,
        // and the final IsConnected check reports false in that case.
        ws.WaitConnected(timeOut: 20000);

        // Signals the previous connection's token before it is disposed and replaced, so its user
        // sees cancellation rather than a disposed source.
        connectionCts?.Cancel();
        connectionCts?.Dispose();
        connectionCts = new CancellationTokenSource();

        // The Func<Task> overload makes receiveTask follow the whole async loop, not just its
        // first synchronous part.
        receiveTask = Task.Run(new Func<Task>(ProcessEventsAsync));

        return IsConnected;
    }

    public void Disconnect()
    {
        // Does nothing when there is no socket, e.g. before ConnectAsync or after OnClose cleared
        // it.
        if (socket == null) return;

        try
        {
            // Closes with a Normal status code and a fixed reason string; any exception from Close
            // or Dispose is swallowed by the catch below.
            socket.Close(CloseStatusCode.Normal, reason: "Close called by library user");

            ((IDisposable)socket)?.Dispose();
        }
        catch { /* do not care */ }
    }
    
    private void OnOpen(object a, EventArgs b) { }

    private void OnClose(object a, CloseEventArgs b)
    {
        // Completing the writer tells readers of the channel that no further messages will arrive.
        messageChannel?.Writer.Complete();
        receiveTask = null;

        cancellationSource.Cancel();

        socket.OnOpen -= OnOpen;
        socket.OnClose -= OnClose;
        socket.OnMessage -= OnMessageReceived;
        socket.OnError -= OnError;

        // Clearing the field makes IsConnected false and turns a later Disconnect into a no-op.
        socket = null;

        Log.Debug("[event-sub] connection error");

        // A close without a clean handshake, such as a dropped network link, is reported as
        // InternalServerError; only a clean close gives NormalClosure.
        RaiseCloseStatus(b.WasClean ? WebSocketCloseStatus.NormalClosure : WebSocketCloseStatus.InternalServerError);
    }

    private void OnError(object a, WebSocketSharp.ErrorEventArgs b)
    {
        // b.Exception may be null, so the log text falls back to the socket's own message.
        Log.Error(b.Exception, string.Concat("[event-sub] error occured in websocket (", b.Exception?.Message ?? b.Message, ")"));
        RaiseFailed(b.Exception);
    }
}
